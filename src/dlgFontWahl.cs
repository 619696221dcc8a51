/*
 * Lists the eight font slots, with each row drawn in the font of its own slot, and returns the
 * picked slot in nFont. The caller sets nFont before showing the dialog. Load selects that slot,
 * and OK or a double click stores the selection and closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
	/// <summary>
	/// Choice of one of the eight font slots, each shown in its own font; nFont is the slot
	/// (0-based) on entry and after OK.
	/// </summary>
	public class dlgFontWahl : Form
	{
		public int nFont;
		ListBox lstFonts;

		public dlgFontWahl()
		{
			Text = "Schrift";
			Font = new Font("Arial", 12F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(420, 400);

			lstFonts = new ListBox() { Location = new Point(10, 10), Size = new Size(400, 330), DrawMode = DrawMode.OwnerDrawVariable, IntegralHeight = false };
			for (int i = 0; i < 8; i++)
				lstFonts.Items.Add((i + 1).ToString() + ". Schrift");
			// Each row is 6 pixels taller than its font, which DrawItem splits as 3 above the text
			// and 3 below.
			lstFonts.MeasureItem += (s, e) => e.ItemHeight = Globals.StammDaten.getStammFont(e.Index, Globals.bMobile).Height + 6;
			lstFonts.DrawItem += lstFonts_DrawItem;
			lstFonts.DoubleClick += (s, e) => butOK_Click(s, e);

			Button butOK = new Button() { Text = "OK", Size = new Size(80, 40), Location = new Point(235, 350) };
			butOK.Click += butOK_Click;
			Button butAbbruch = new Button() { Text = "Abbruch", DialogResult = DialogResult.Cancel, Size = new Size(90, 40), Location = new Point(320, 350) };
			Controls.AddRange(new Control[] { lstFonts, butOK, butAbbruch });
			AcceptButton = butOK;
			CancelButton = butAbbruch;
			// An nFont outside 0 to 7 falls back to the first slot.
			Load += (s, e) => lstFonts.SelectedIndex = (nFont >= 0 && nFont < lstFonts.Items.Count) ? nFont : 0;
		}

		void lstFonts_DrawItem(object sender, DrawItemEventArgs e)
		{
			// DrawItem can fire with index -1, which has no slot to draw.
			if (e.Index < 0) return;
			e.DrawBackground();
			Font ft = Globals.StammDaten.getStammFont(e.Index, Globals.bMobile);
			Brush br = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? SystemBrushes.HighlightText : SystemBrushes.WindowText;
			e.Graphics.DrawString((string)lstFonts.Items[e.Index], ft, br, e.Bounds.Left + 10, e.Bounds.Top + 3);
		}

		void butOK_Click(object sender, EventArgs e)
		{
			// OK has no DialogResult of its own, so the dialog only closes when a row is selected.
			if (lstFonts.SelectedIndex < 0) return;
			nFont = lstFonts.SelectedIndex;
			DialogResult = DialogResult.OK;
		}
	}
}
