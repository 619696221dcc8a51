/*
 * Lets the user pick one client key file from files, which the caller fills, together with
 * selFile, before showing the dialog. Load lists the files and marks one. OK or a double click
 * closes with OK, and FormClosing then copies the marked file into selFile, or refuses to close
 * when no file is marked. TopMost keeps the dialog above other windows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Choice of the client (Mandant) when the master data path holds several key files: files is
    /// the list found, selFile the preselected path on entry and the chosen file on OK.
    /// </summary>
    public class dlgMandantWahl : Form
    {
        public List<string> files = new List<string>();
        public string selFile = "";

        private ListBox lbFiles;

        public dlgMandantWahl()
        {
            Text = "Mandant wählen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            TopMost = true;
            Font = new Font("Microsoft Sans Serif", 14F);
            ClientSize = new Size(640, 400);

            lbFiles = new ListBox() { Location = new Point(12, 12), Size = new Size(616, 310), IntegralHeight = false };
            // OK carries DialogResult.OK itself, so the check for a selection has to happen in
            // FormClosing.
            Button butOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(368, 335), Size = new Size(125, 55) };
            Button butAbbruch = new Button() { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(503, 335), Size = new Size(125, 55) };
            Controls.Add(lbFiles);
            Controls.Add(butOK);
            Controls.Add(butAbbruch);
            AcceptButton = butOK;
            CancelButton = butAbbruch;
            lbFiles.DoubleClick += (s, e) => { if (lbFiles.SelectedIndex >= 0) { DialogResult = DialogResult.OK; } };
            Load += dlgMandantWahl_Load;
            FormClosing += dlgMandantWahl_FormClosing;
        }

        private void dlgMandantWahl_Load(object sender, EventArgs e)
        {
            lbFiles.Items.Clear();
            files.ForEach(f => lbFiles.Items.Add(f));
            // The file in the preselected folder (or the preselected file itself) is marked.
            int nSel = files.FindIndex(f => string.Compare(f, selFile, true) == 0);
            if (nSel < 0 && !string.IsNullOrEmpty(selFile))
                nSel = files.FindIndex(f => string.Compare(Path.GetDirectoryName(f).TrimEnd(Path.DirectorySeparatorChar), selFile.TrimEnd(Path.DirectorySeparatorChar), true) == 0);
            // Without a match the first file is selected; an empty list leaves nothing selected.
            lbFiles.SelectedIndex = nSel >= 0 ? nSel : (files.Count > 0 ? 0 : -1);
        }

        private void dlgMandantWahl_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel, or any other result, leaves selFile as it was.
            if (DialogResult != DialogResult.OK)
                return;
            if (lbFiles.SelectedIndex < 0)
            {
                // OK without a marked file keeps the dialog open.
                e.Cancel = true;
                return;
            }
            selFile = (string)lbFiles.SelectedItem;
        }
    }
}
