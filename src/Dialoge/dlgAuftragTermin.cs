/*
 * Collects an order's address, its appointment or both in a fixed-size dialog. The caller sets the
 * public fields before showing it: Load reads them into the controls and enables only the parts
 * that terminArt asks for. FormClosing writes the answers back into the same fields, and only when
 * the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa.Dialoge
{
	/// <summary>
	/// Address and appointment of an order: terminArt decides which of the two are asked for
	/// (Adresse and Kunde the address, Termin the appointment, Adresse_Termin both); strAuftrag is
	/// the order's area name in the title. The answers are strAdresse and strTermin, empty when not
	/// asked for.
	/// </summary>
	public class dlgAuftragTermin : Form
	{
		public string strAuftrag = "";
		public TerminArt terminArt = TerminArt.Adresse;
		public string strAdresse = "";
		public string strTermin = "";

		private TextBox tbAdresse;
		private DateTimePicker dtTermin;

		public dlgAuftragTermin()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			Font = new Font("Microsoft Sans Serif", 14F);
			ClientSize = new Size(520, 330);

			tbAdresse = new TextBox() { Location = new Point(12, 40), Size = new Size(496, 150), Multiline = true, AcceptsReturn = true };
			dtTermin = new DateTimePicker() { Location = new Point(12, 230), Width = 496, Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm" };
			Controls.Add(new Label() { Text = "Adresse:", Location = new Point(12, 10), AutoSize = true });
			Controls.Add(tbAdresse);
			Controls.Add(new Label() { Text = "Termin:", Location = new Point(12, 200), AutoSize = true });
			Controls.Add(dtTermin);
			Button butOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(248, 270), Size = new Size(125, 50) };
			Button butAbbruch = new Button() { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(383, 270), Size = new Size(125, 50) };
			Controls.Add(butOK);
			Controls.Add(butAbbruch);
			// There is no AcceptButton and the address box accepts Return, so Enter starts a new
			// address line and OK must be clicked.
			CancelButton = butAbbruch;
			Load += dlgAuftragTermin_Load;
			FormClosing += dlgAuftragTermin_FormClosing;
		}

		/// <summary>
		/// Every kind except Termin asks for the address, so Kunde counts as an address kind here.
		/// </summary>
		private bool bAdresse { get { return terminArt != TerminArt.Termin; } }
		private bool bTermin { get { return terminArt == TerminArt.Termin || terminArt == TerminArt.Adresse_Termin; } }

		private void dlgAuftragTermin_Load(object sender, EventArgs e)
		{
			// With an empty strAuftrag and terminArt Termin, Trim leaves the title "Termin".
			Text = (strAuftrag + " " + Enum.GetName(typeof(TerminArt), terminArt)).Trim();
			tbAdresse.Enabled = bAdresse;
			tbAdresse.Text = strAdresse;
			dtTermin.Enabled = bTermin;
			DateTime dt;
			// An empty or unparsable strTermin starts the picker at the current time.
			dtTermin.Value = DateTime.TryParse(strTermin, out dt) ? dt : DateTime.Now;
		}

		private void dlgAuftragTermin_FormClosing(object sender, FormClosingEventArgs e)
		{
			// On cancel all fields keep the values the caller set, so strAdresse is not cleared.
			if (DialogResult != DialogResult.OK)
				return;
			strAdresse = bAdresse ? tbAdresse.Text.Trim() : "";
			// The appointment is written in the same format the picker shows.
			strTermin = bTermin ? dtTermin.Value.ToString("dd.MM.yyyy HH:mm") : "";
		}
	}
}
