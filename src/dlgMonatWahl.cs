using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Choice of the report period in the reports panel: the month journals (yyyy_MM_&lt;FileNameEnd&gt;)
    /// in strSearchDir, newest first. Several neighbouring months (a quarter) can be chosen; NameWahl
    /// then holds every month from the first to the last one chosen, oldest first.
    /// </summary>
    public partial class dlgMonatWahl : Form
    {
        public string strSearchDir;
        public IEnumerable<string> NameWahl = new List<string>();

        static readonly string[] strMonat = { "Jänner", "Februar", "März", "April", "Mai", "Juni", "Juli", "August", "September", "Oktober", "November", "Dezember" };

        ListBox lstMonate;
        Button butOK;
        Button butAbbruch;
        List<string> files = new List<string>();

        public dlgMonatWahl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lstMonate = new ListBox();
            this.butOK = new Button();
            this.butAbbruch = new Button();
            this.SuspendLayout();
            this.lstMonate.Font = new Font("Microsoft Sans Serif", 14.25F);
            this.lstMonate.Name = "lstMonate";
            this.lstMonate.Location = new Point(12, 12);
            this.lstMonate.Size = new Size(300, 364);
            this.lstMonate.SelectionMode = SelectionMode.MultiExtended;
            this.lstMonate.DoubleClick += new EventHandler(this.butOK_Click);
            this.butOK.BackColor = Color.LightGreen;
            this.butOK.Name = "butOK";
            this.butOK.Location = new Point(12, 388);
            this.butOK.Size = new Size(140, 44);
            this.butOK.Text = "OK";
            this.butOK.UseVisualStyleBackColor = false;
            this.butOK.Click += new EventHandler(this.butOK_Click);
            this.butAbbruch.DialogResult = DialogResult.Cancel;
            this.butAbbruch.Name = "butAbbruch";
            this.butAbbruch.Location = new Point(172, 388);
            this.butAbbruch.Size = new Size(140, 44);
            this.butAbbruch.Text = "Abbruch";
            this.AcceptButton = this.butOK;
            this.CancelButton = this.butAbbruch;
            this.ClientSize = new Size(324, 444);
            this.Controls.Add(this.lstMonate);
            this.Controls.Add(this.butOK);
            this.Controls.Add(this.butAbbruch);
            this.Font = new Font("Microsoft Sans Serif", 12F);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "dlgMonatWahl";
            this.Text = "Zeitraum wählen";
            this.Load += new EventHandler(this.dlgMonatWahl_Load);
            this.ResumeLayout(false);
        }

        private void dlgMonatWahl_Load(object sender, EventArgs e)
        {
            files.Clear();
            lstMonate.Items.Clear();
            if (!Directory.Exists(strSearchDir))
                return;
            string strEnd = Globals.BonDaten.FileNameEnd;
            // The length check keeps only names of exactly "yyyy_MM_" plus the ending. Since year
            // and month are zero-padded, a descending string sort puts the newest month first.
            files = Directory.GetFiles(strSearchDir, "????_??_" + strEnd, SearchOption.TopDirectoryOnly)
                .Where(f => Path.GetFileName(f).Length == strEnd.Length + 8)
                .OrderByDescending(f => Path.GetFileName(f), StringComparer.InvariantCulture).ToList();
            // Every file adds exactly one row, so a row index is also an index into files.
            foreach (string f in files)
            {
                string[] sss = Path.GetFileName(f).Split('_');
                int nMonat;
                // A name whose month part is not 1 to 12 is listed by its file name.
                if (int.TryParse(sss[1], out nMonat) && nMonat >= 1 && nMonat <= 12)
                    lstMonate.Items.Add(strMonat[nMonat - 1] + " " + sss[0]);
                else
                    lstMonate.Items.Add(Path.GetFileName(f));
            }
            if (lstMonate.Items.Count > 0)
                lstMonate.SelectedIndex = 0;
        }

        private void butOK_Click(object sender, EventArgs e)
        {
            if (lstMonate.SelectedIndices.Count == 0)
                return;
            // Only the first and last selected rows count, and the months between are taken even
            // if they were not selected. Choosing rows 0 and 2 gives three files.
            int von = lstMonate.SelectedIndices[0];
            int bis = lstMonate.SelectedIndices[lstMonate.SelectedIndices.Count - 1];
            // The list is newest first, so the range is re-sorted oldest first.
            NameWahl = files.GetRange(von, bis - von + 1).OrderBy(f => Path.GetFileName(f), StringComparer.InvariantCulture).ToList();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
