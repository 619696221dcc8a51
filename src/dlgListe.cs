/*
 * Opens a key page in a window of its own. Load reads the page from the master data, sizes a grid
 * to the page's columns and rows and fills it with one button for each existing, enabled key. Each
 * button carries its StammTaste in Tag, so Taste_Click can pass the key on to TasteHandler. The
 * caller sets nSeite, CloseOnSel and the handler before showing the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// A key page of the kind "Liste" as a dialog of its own: the page's keys (nSeite) stand in a
    /// grid, a key press is handed to TasteHandler and, with CloseOnSel, closes the dialog.
    /// </summary>
    public class dlgListe : Form
    {
        public int nSeite;
        public bool CloseOnSel;
        public event EventHandler<TasteEventArgs> TasteHandler;

        private TableLayoutPanel tlTasten;

        public dlgListe()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(800, 560);
            tlTasten = new TableLayoutPanel() { Dock = DockStyle.Fill, Padding = new Padding(4) };
            Controls.Add(tlTasten);
            Load += dlgListe_Load;
        }

        private void dlgListe_Load(object sender, EventArgs e)
        {
            StammSeite seite = Globals.StammDaten.getStammSeite(nSeite);
            if (seite == null)
                return;
            Text = seite.Text;
            BackColor = seite.BackColor;
            // A page size of 0 or less counts as 1, so the grid always has at least one row and
            // one column.
            int nX = seite.Size.Width <= 0 ? 1 : seite.Size.Width;
            int nY = seite.Size.Height <= 0 ? 1 : seite.Size.Height;
            tlTasten.ColumnCount = nX;
            tlTasten.RowCount = nY;
            // The percentages are equal, so the space is shared evenly; for example, 4 columns get
            // 25 % each.
            for (int i = 0; i < nX; i++)
                tlTasten.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / nX));
            for (int i = 0; i < nY; i++)
                tlTasten.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / nY));
            // Page keys are numbered 10 per row from the page's TastOff, as in the main window.
            for (int nRow = 0; nRow < nY && nRow < 12; nRow++)
            {
                // Only the first 12 rows and 10 columns get keys, so a larger page size leaves the
                // extra cells empty.
                for (int nColumn = 0; nColumn < nX && nColumn < 10; nColumn++)
                {
                    StammTaste taste = Globals.StammDaten.getStammTaste(nColumn, nRow, seite.Index, false);
                    // A missing, nonexistent or disabled key leaves its cell empty rather than
                    // showing a button.
                    if (taste == null || !taste.Exist || !taste.Enable)
                        continue;
                    // Taste_Text also reports whether the key can be pressed now; an inactive key
                    // is shown but disabled. The font is scaled to the main window's height, or to
                    // 900 when there is no main window.
                    string strText = Globals.StammDaten.Taste_Text(taste, false, out bool bAktiv, false);
                    Button but = new Button()
                    {
                        Dock = DockStyle.Fill,
                        Text = strText,
                        BackColor = taste.BackColor,
                        ForeColor = taste.ForeColor,
                        Font = Globals.StammDaten.getStammFont(taste.nFont, false, Globals.MainFormPtr?.Height ?? 900),
                        FlatStyle = FlatStyle.Flat,
                        Tag = taste,
                        Enabled = bAktiv,
                    };
                    but.FlatAppearance.BorderColor = taste.BorderColor;
                    but.Click += Taste_Click;
                    tlTasten.Controls.Add(but, nColumn, nRow);
                }
            }
        }

        private void Taste_Click(object sender, EventArgs e)
        {
            StammTaste taste = (StammTaste)((Button)sender).Tag;
            TasteHandler?.Invoke(this, new TasteEventArgs() { taste = taste });
            // The handler runs before the dialog closes, so it sees the dialog still open.
            if (CloseOnSel)
                Close();
        }
    }
}
