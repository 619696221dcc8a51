/*
 * Lets the user pick one name from lstWahl, which the caller fills before showing the dialog. Load
 * copies the list into the box and preselects a row. OK or a double click puts the selected name
 * into sel and closes with OK, while Abbruch leaves sel unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// Choice of a machine (layout) name from lstWahl; after OK the chosen name is in sel.
	/// </summary>
	public class dlgMachineName : Form
	{
		public List<string> lstWahl = new List<string>();
		public string sel;
		ListBox lstNamen;

		public dlgMachineName()
		{
			Text = "Auswahl";
			Font = new Font("Arial", 12F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(320, 350);

			lstNamen = new ListBox() { Location = new Point(10, 10), Size = new Size(300, 280), IntegralHeight = false };
			lstNamen.DoubleClick += (s, e) => butOK_Click(s, e);
			Button butOK = new Button() { Text = "OK", Size = new Size(80, 40), Location = new Point(135, 300) };
			butOK.Click += butOK_Click;
			Button butAbbruch = new Button() { Text = "Abbruch", DialogResult = DialogResult.Cancel, Size = new Size(90, 40), Location = new Point(220, 300) };
			Controls.AddRange(new Control[] { lstNamen, butOK, butAbbruch });
			AcceptButton = butOK;
			CancelButton = butAbbruch;
			Load += dlgMachineName_Load;
		}

		void dlgMachineName_Load(object sender, EventArgs e)
		{
			lstNamen.Items.Clear();
			lstNamen.Items.AddRange(lstWahl.ToArray());
			// The layout being edited, or else this PC, is preselected.
			int n = lstWahl.FindIndex(s => s.Equals(Globals.MachineNameTaste, StringComparison.InvariantCultureIgnoreCase));
			// Both lookups ignore case; when neither name is in the list, the first row is taken.
			if (n < 0)
				n = lstWahl.FindIndex(s => s.Equals(Globals.MachinePC, StringComparison.InvariantCultureIgnoreCase));
			// An empty list gets no selection, and OK then leaves the dialog open.
			if (lstNamen.Items.Count > 0)
				lstNamen.SelectedIndex = (n < 0) ? 0 : n;
		}

		void butOK_Click(object sender, EventArgs e)
		{
			if (lstNamen.SelectedIndex < 0) return;
			sel = (string)lstNamen.SelectedItem;
			DialogResult = DialogResult.OK;
		}
	}
}
