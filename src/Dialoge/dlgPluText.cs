using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa.Dialoge
{
	/// <summary>
	/// Entry of a free text for an article or info line (PLU_Text, preset and result). The till
	/// also uses it for a number typed on request (receipt number, document number).
	/// </summary>
	public class dlgPluText : Form
	{
		private TextBox tbText;

		public dlgPluText()
		{
			Text = "Text";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			Font = new Font("Microsoft Sans Serif", 14F);
			ClientSize = new Size(520, 140);

			tbText = new TextBox() { Location = new Point(12, 15), Width = 496 };
			Button butOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(248, 70), Size = new Size(125, 55) };
			Button butAbbruch = new Button() { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(383, 70), Size = new Size(125, 55) };
			Controls.Add(tbText);
			Controls.Add(butOK);
			Controls.Add(butAbbruch);
			AcceptButton = butOK;
			CancelButton = butAbbruch;
			Shown += (s, e) => { tbText.Focus(); tbText.SelectAll(); };
		}

		public string PLU_Text
		{
			get { return tbText.Text.Trim(); }
			set { tbText.Text = value ?? ""; }
		}
	}
}
