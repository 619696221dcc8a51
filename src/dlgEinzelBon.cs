/*
 * Lets the cashier view one stored receipt or report, print it again or pass it on for voiding.
 * IsAbrechnung decides the title, whether Storno shows, how BonText renders the list and which
 * print path butDruck_Click takes. Load reads bonListe, bStornoErlaubt and the handler once, so
 * the caller sets them before showing the dialog.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Shows one receipt or report (bonListe) as the printer would print it, prints it again (a
    /// receipt as a copy headed strBelegKopie) and, where bStornoErlaubt and a handler is
    /// attached, hands the receipt on for voiding (StornoBelegHandler).
    /// </summary>
    public partial class dlgEinzelBon : Form
    {
        /// <summary>Info line that heads a reprinted receipt.</summary>
        public static string strBelegKopie = "Belegkopie";

        /// <summary>
        /// Only its Value is used, as the user number in the activity log; 0 is logged when no user
        /// is set.
        /// </summary>
        public StammBediener kel;
        public bool bStornoErlaubt;
        public BonListe bonListe;
        public event EventHandler<StornoEventArgs> StornoBelegHandler;

        BonDruck bonDruck;
        FileBon bonDaten;

        TextBox edBon;
        Button butDruck;
        Button butStorno;
        Button butFertig;

        public dlgEinzelBon(BonDruck _bonDruck, FileBon _bonDaten)
        {
            bonDruck = _bonDruck;
            bonDaten = _bonDaten;
            InitializeComponent();
        }

        /// <summary>
        /// butFertig is the cancel button and also carries DialogResult.OK, so both Fertig and the
        /// Escape key close with OK; only a void closes with Yes.
        /// </summary>
        private void InitializeComponent()
        {
            this.edBon = new TextBox();
            this.butDruck = new Button();
            this.butStorno = new Button();
            this.butFertig = new Button();
            this.SuspendLayout();
            this.edBon.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.edBon.BackColor = Color.White;
            this.edBon.Font = new Font(FontFamily.GenericMonospace, 11F);
            this.edBon.Name = "edBon";
            this.edBon.Location = new Point(12, 12);
            this.edBon.Multiline = true;
            this.edBon.ReadOnly = true;
            this.edBon.ScrollBars = ScrollBars.Both;
            this.edBon.Size = new Size(680, 520);
            this.edBon.WordWrap = false;
            this.butDruck.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.butDruck.Name = "butDruck";
            this.butDruck.Location = new Point(12, 544);
            this.butDruck.Size = new Size(140, 44);
            this.butDruck.Text = "Drucken";
            this.butDruck.Click += new EventHandler(this.butDruck_Click);
            this.butStorno.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.butStorno.BackColor = Color.LightCoral;
            this.butStorno.Name = "butStorno";
            this.butStorno.Location = new Point(172, 544);
            this.butStorno.Size = new Size(140, 44);
            this.butStorno.Text = "Storno";
            this.butStorno.UseVisualStyleBackColor = false;
            this.butStorno.Click += new EventHandler(this.butStorno_Click);
            this.butFertig.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.butFertig.BackColor = Color.LightGreen;
            this.butFertig.DialogResult = DialogResult.OK;
            this.butFertig.Name = "butFertig";
            this.butFertig.Location = new Point(552, 544);
            this.butFertig.Size = new Size(140, 44);
            this.butFertig.Text = "Fertig";
            this.butFertig.UseVisualStyleBackColor = false;
            this.CancelButton = this.butFertig;
            this.ClientSize = new Size(704, 600);
            this.Controls.Add(this.edBon);
            this.Controls.Add(this.butDruck);
            this.Controls.Add(this.butStorno);
            this.Controls.Add(this.butFertig);
            this.Font = new Font("Microsoft Sans Serif", 12F);
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "dlgEinzelBon";
            this.Text = "Beleg";
            this.Load += new EventHandler(this.dlgEinzelBon_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A report carries department, sum or tax lines; everything else is a receipt.
        /// </summary>
        bool IsAbrechnung
        {
            get
            {
                return bonListe.Find(b => b.bonArtAbr || b.ZeileArt == Bon.Zeile.SpaZeile || b.ZeileArt == Bon.Zeile.SpaSum
                    || b.ZeileArt == Bon.Zeile.SpaSteuer || b.ZeileArt == Bon.Zeile.SpaKassa || b.ZeileArt == Bon.Zeile.AbrSum) != null;
            }
        }

        private void dlgEinzelBon_Load(object sender, EventArgs e)
        {
            // Voiding needs permission, an attached listener and a receipt; a report never offers
            // it.
            butStorno.Visible = bStornoErlaubt && StornoBelegHandler != null && !IsAbrechnung;
            // With no lines the title stays "Beleg" and the text box stays empty.
            if (bonListe == null || bonListe.Count == 0)
                return;
            Text = IsAbrechnung ? "Abrechnung" : "Beleg " + bonListe[0].strBelegNum;
            edBon.Text = BonText();
            edBon.Select(0, 0);
        }

        /// <summary>
        /// The text the printer file would get for this list (BonDruck in file mode, on the lock
        /// printer's settings), made with a BonDruck of its own so the print thread is not
        /// disturbed. Without a printer the lines' texts are listed.
        /// </summary>
        string BonText()
        {
            // Printer numbers are stored 1-based, hence the minus one. The lock printer is tried
            // first, and the report printer is used only when that lookup gives null.
            StammDrucker dru = Globals.StammDaten.getStammDrucker(Globals.StammDaten.SchlossDrucker - 1, false)
                ?? Globals.StammDaten.getStammDrucker(Globals.StammDaten.AbrechnungDrucker - 1, false);
            StringBuilder sb = new StringBuilder();
            if (dru != null)
            {
                BonDruck druck = new BonDruck();
                // Reports go through the department generator and receipts through the receipt
                // generator; the buffer is disposed once its bytes are read.
                using (BonBuffer buf = IsAbrechnung ? druck.GenerateRawSparte(bonListe, dru, true) : druck.GenerateRawBon(bonListe, dru, -1, true))
                {
                    foreach (char c in Encoding.UTF8.GetString(buf.Bytes))
                    {
                        // The raw bytes also hold printer control codes. A newline becomes the
                        // text box's CRLF, and any other character below a space is dropped.
                        if (c == '\n')
                            sb.Append("\r\n");
                        else if (c >= ' ')
                            sb.Append(c);
                    }
                }
                return sb.ToString();
            }
            // The text is left-aligned in 40 columns and the amount right-aligned in 12; when the
            // amount is 0, the text stands alone.
            foreach (Bon b in bonListe)
                sb.AppendLine(b.BetragGesamt != 0 ? string.Format("{0,-40}{1,12}", b.Text, helper.Ziff2Komm(b.BetragGesamt, ',')) : b.Text);
            return sb.ToString();
        }

        private void butDruck_Click(object sender, EventArgs e)
        {
            if (bonListe == null || bonListe.Count == 0)
                return;
            Globals.AktivLog.Write("", "", "EinzelBon Drucken", Text, kel?.Value ?? 0);
            if (IsAbrechnung)
            {
                bonDruck.DruckListeSpa(bonListe.Bons, false);
                return;
            }
            BonListe listTmp = new BonListe(bonListe.Bons);
            // The check ignores case, so a receipt that already carries the copy heading does not
            // get a second one.
            if (bonListe.Find(b => string.Equals(b.Text, strBelegKopie, StringComparison.InvariantCultureIgnoreCase)) == null)
            {
                // The heading is a copy of the first line, so it keeps that line's receipt data;
                // its four _RC flags are cleared and it becomes an info line.
                Bon bonTmp = new Bon(listTmp[0]);
                bonTmp.TBEI_RC = false;
                bonTmp.TPLU_RC = false;
                bonTmp.TSPA_RC = false;
                bonTmp.TENDER_RC = false;
                bonTmp.ZeileArt = Bon.Zeile.Info;
                bonTmp.Text = strBelegKopie;
                listTmp.Insert(0, bonTmp);
            }
            listTmp.PL_NURSCHL = true;
            listTmp.PL_BON = true;
            bonDruck.DruckBon(listTmp, true);
        }

        private void butStorno_Click(object sender, EventArgs e)
        {
            if (MyMessageBox.Show(this, "Beleg " + bonListe[0].strBelegNum + " stornieren?", MessageBoxButtons.OKCancel) != DialogResult.OK)
                return;
            Globals.AktivLog.Write("", "", "EinzelBon Storno", Text, kel?.Value ?? 0);
            StornoBelegHandler?.Invoke(this, new StornoEventArgs() { bonListe = bonListe });
            // Yes tells the caller that the receipt was handed on for voiding, unlike the OK of
            // Fertig.
            DialogResult = DialogResult.Yes;
            Close();
        }
    }
}
