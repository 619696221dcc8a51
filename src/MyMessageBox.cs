/*
 * Replaces MessageBox.Show with a form built in code: Show creates a MsgForm, shows it modally and
 * returns its result. MsgForm lays out the text above a right-aligned row of buttons, and
 * AddButtons decides which buttons answer Enter and Esc. The host sets both log delegates; while
 * they are null, nothing is logged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Message box of the till: large buttons for the touch screen, button texts that can be
    /// replaced (strBut1 for OK/Ja, strBut2 for Nein/Abbrechen), and every message with its
    /// answer written to the activity log.
    /// </summary>
    public static class MyMessageBox
    {
        /// <summary>
        /// Called with a format string and its arguments, for bFehler messages and for failures
        /// while showing the box.
        /// </summary>
        public static LogFormat logDelegate;
        public static LogAktiv logAktivDelegate;

        public static DialogResult Show(string strText)
        {
            return Show(null, strText);
        }

        /// <summary>
        /// bFehler also writes the message to the error log.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string strText, MessageBoxButtons buttons = MessageBoxButtons.OK, bool bFehler = false, string strBut1 = null, string strBut2 = null)
        {
            // Stays Cancel when building or showing the form throws; the exception is logged and
            // not passed on.
            DialogResult result = DialogResult.Cancel;
            try
            {
                if (bFehler)
                    logDelegate?.Invoke("MyMessageBox: {0}", strText);
                using (MsgForm dlg = new MsgForm(strText, buttons, strBut1, strBut2))
                {
                    // Without an owner, ShowDialog takes the currently active window as owner.
                    result = owner == null ? dlg.ShowDialog() : dlg.ShowDialog(owner);
                }
            }
            catch (Exception ex)
            {
                logDelegate?.Invoke("MyMessageBox: {0} - {1}\n{2}", strText, ex.Message, ex.StackTrace);
            }
            // Runs after success and failure alike; line breaks become spaces so the message fits
            // one log entry.
            logAktivDelegate?.Invoke("Main", "", "MessageBox", Enum.GetName(typeof(DialogResult), result), null, "", null, "", strText.Replace("\n", " "), "", "", "");
            return result;
        }

        private class MsgForm : Form
        {
            public MsgForm(string strText, MessageBoxButtons buttons, string strBut1, string strBut2)
            {
                Text = Application.ProductName;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                StartPosition = FormStartPosition.CenterScreen;
                MinimizeBox = false;
                MaximizeBox = false;
                ShowInTaskbar = false;
                // TopMost keeps the box above a full-screen main window, and GrowAndShrink sizes
                // the form to its text and buttons.
                TopMost = true;
                Font = new Font("Microsoft Sans Serif", 14F);
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                Padding = new Padding(10);

                TableLayoutPanel table = new TableLayoutPanel() { AutoSize = true, ColumnCount = 1, Dock = DockStyle.Fill };
                // Height 0 leaves the height unlimited, so long text wraps at 700 pixels and grows
                // downward.
                Label lbText = new Label() { Text = strText, AutoSize = true, MaximumSize = new Size(700, 0), Margin = new Padding(10, 10, 10, 20) };
                // Right-to-left flow puts the first added button at the right edge, and AddButtons
                // relies on this to keep reading order.
                FlowLayoutPanel flButtons = new FlowLayoutPanel() { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Anchor = AnchorStyles.Right };
                table.Controls.Add(lbText);
                table.Controls.Add(flButtons);
                Controls.Add(table);

                // strBut1 and strBut2 replace only the first two texts; a third button keeps its
                // fixed text. Any other value, OK included, gives a single OK button.
                switch (buttons)
                {
                    case MessageBoxButtons.OKCancel:
                        AddButtons(flButtons, strBut1 ?? "OK", DialogResult.OK, strBut2 ?? "Abbrechen", DialogResult.Cancel);
                        break;
                    case MessageBoxButtons.YesNo:
                        AddButtons(flButtons, strBut1 ?? "Ja", DialogResult.Yes, strBut2 ?? "Nein", DialogResult.No);
                        break;
                    case MessageBoxButtons.YesNoCancel:
                        AddButtons(flButtons, strBut1 ?? "Ja", DialogResult.Yes, strBut2 ?? "Nein", DialogResult.No, "Abbrechen", DialogResult.Cancel);
                        break;
                    case MessageBoxButtons.RetryCancel:
                        AddButtons(flButtons, strBut1 ?? "Wiederholen", DialogResult.Retry, strBut2 ?? "Abbrechen", DialogResult.Cancel);
                        break;
                    case MessageBoxButtons.AbortRetryIgnore:
                        AddButtons(flButtons, strBut1 ?? "Abbrechen", DialogResult.Abort, strBut2 ?? "Wiederholen", DialogResult.Retry, "Ignorieren", DialogResult.Ignore);
                        break;
                    default:
                        AddButtons(flButtons, strBut1 ?? "OK", DialogResult.OK);
                        break;
                }
            }

            /// <summary>
            /// Pairs of text and result, in reading order; the first button is the default and the
            /// last one answers Esc.
            /// </summary>
            void AddButtons(FlowLayoutPanel fl, params object[] textResult)
            {
                Button last = null;
                // Pairs are walked from the last to the first. For YesNoCancel, i = 4 adds
                // Abbrechen at the right and makes it CancelButton, i = 2 adds Nein, and i = 0
                // adds Ja at the left, which ends as AcceptButton. With one pair, the same button
                // answers both Enter and Esc.
                for (int i = textResult.Length - 2; i >= 0; i -= 2)
                {
                    Button but = new Button() { Text = (string)textResult[i], DialogResult = (DialogResult)textResult[i + 1], MinimumSize = new Size(130, 60), AutoSize = true };
                    fl.Controls.Add(but);
                    if (last == null)
                        CancelButton = but;
                    last = but;
                }
                AcceptButton = last;
            }
        }
    }
}
