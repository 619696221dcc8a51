/*
 * Builds a fixed-size colour picker in code and sends every choice through Waehlen. A palette
 * click, or an OK in the system dialog behind "Mehr ...", hands the colour to Waehlen. Waehlen
 * stores it in the field picked by the radio buttons (only when b3Col), repaints the sample button
 * and raises Gewaehlt. A caller may set the public colour fields after construction, but the
 * sample shows them only after SetColorBut is called again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Kassa.Dialoge;

namespace Kassa
{
	/// <summary>
	/// Reports each colour picked while the dialog is open, for a preview.
	/// </summary>
	public delegate void ColorGewaehlt(ColorWahlEventArgs we);

	/// <summary>
	/// Colour choice from a palette (or the system colour dialog with "Mehr ..."). With bRound the
	/// dialog sets three colours of a key or button, background, text and border (b3Col), chosen
	/// by the radio buttons; otherwise only the background colour. Every pick is reported by
	/// Gewaehlt; the chosen colours are in selBackColor, selForeColor and selBorderColor.
	/// </summary>
	public class MyColorDialog : Form
	{
		public Color selBackColor = Color.White;
		public Color selForeColor = Color.Black;
		public Color selBorderColor = Color.Black;
		public bool b3Col;
		public event ColorGewaehlt Gewaehlt;

		RadioButton radioHintergrund;
		RadioButton radioSchrift;
		RadioButton radioRand;
		Button butMuster;

		/// <summary>
		/// The constructor lays out these 48 colours as 6 rows of 8 buttons.
		/// </summary>
		static readonly Color[] palette = {
			Color.White, Color.WhiteSmoke, Color.LightGray, Color.Silver, Color.Gray, Color.DimGray, Color.Black, Color.Cornsilk,
			Color.LightYellow, Color.Yellow, Color.Gold, Color.Orange, Color.DarkOrange, Color.Coral, Color.Tomato, Color.Red,
			Color.Pink, Color.HotPink, Color.DeepPink, Color.Crimson, Color.DarkRed, Color.Maroon, Color.Brown, Color.SaddleBrown,
			Color.LightGreen, Color.LimeGreen, Color.Green, Color.DarkGreen, Color.Olive, Color.YellowGreen, Color.Aquamarine, Color.Teal,
			Color.LightCyan, Color.Cyan, Color.LightSkyBlue, Color.DeepSkyBlue, Color.RoyalBlue, Color.Blue, Color.Navy, Color.MidnightBlue,
			Color.Lavender, Color.Plum, Color.Violet, Color.Orchid, Color.MediumPurple, Color.BlueViolet, Color.Purple, Color.Indigo };

		public MyColorDialog(bool bRound)
		{
			b3Col = bRound;
			Text = "Farbe";
			Font = new Font("Arial", 12F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(420, 390);

			// Without b3Col the radio buttons stay hidden and Hintergrund stays checked, so every
			// pick goes to the background.
			radioHintergrund = new RadioButton() { Text = "Hintergrund", Location = new Point(10, 10), AutoSize = true, Checked = true, Visible = b3Col };
			radioSchrift = new RadioButton() { Text = "Schrift", Location = new Point(150, 10), AutoSize = true, Visible = b3Col };
			radioRand = new RadioButton() { Text = "Rand", Location = new Point(250, 10), AutoSize = true, Visible = b3Col };
			Controls.AddRange(new Control[] { radioHintergrund, radioSchrift, radioRand });

			for (int i = 0; i < palette.Length; i++)
			{
				// Button i sits in column i % 8 and row i / 8, spaced 50 by 40. For i = 13 that is
				// column 5, row 1, so Location (260, 85). The last row starts at y = 245 and ends
				// above the sample button at y = 290.
				Button but = new Button() { BackColor = palette[i], FlatStyle = FlatStyle.Flat, Size = new Size(46, 36), Location = new Point(10 + (i % 8) * 50, 45 + (i / 8) * 40) };
				// The colour is read back from the clicked button's BackColor, so the lambda
				// captures no loop variable.
				but.Click += (s, e) => Waehlen(((Control)s).BackColor);
				Controls.Add(but);
			}

			butMuster = new Button() { Text = "Muster", FlatStyle = FlatStyle.Flat, Size = new Size(120, 50), Location = new Point(10, 290) };
			butMuster.FlatAppearance.BorderSize = 3;
			Button butMehr = new Button() { Text = "Mehr ...", Size = new Size(100, 50), Location = new Point(140, 290) };
			butMehr.Click += butMehr_Click;
			// OK and Abbruch only close the dialog with their result. Each pick was already
			// written to the fields and reported, and Abbruch does not undo them.
			Button butOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Size = new Size(80, 40), Location = new Point(240, 340) };
			Button butAbbruch = new Button() { Text = "Abbruch", DialogResult = DialogResult.Cancel, Size = new Size(90, 40), Location = new Point(325, 340) };
			Controls.AddRange(new Control[] { butMuster, butMehr, butOK, butAbbruch });
			AcceptButton = butOK;
			CancelButton = butAbbruch;
			SetColorBut();
		}

		/// <summary>
		/// Shows the chosen colours on the sample button.
		/// </summary>
		public void SetColorBut()
		{
			// Alpha is forced to 255 for background and border, so a colour with transparency
			// shows opaque on the sample; the text colour is used as given.
			butMuster.BackColor = Color.FromArgb(255, selBackColor);
			butMuster.ForeColor = selForeColor;
			butMuster.FlatAppearance.BorderColor = Color.FromArgb(255, selBorderColor);
		}

		void Waehlen(Color col)
		{
			// nSel: 0 background, 1 text, 2 border.
			int nSel = 0;
			if (b3Col && radioSchrift.Checked) nSel = 1;
			if (b3Col && radioRand.Checked) nSel = 2;
			if (nSel == 0) selBackColor = col;
			if (nSel == 1) selForeColor = col;
			if (nSel == 2) selBorderColor = col;
			SetColorBut();
			// bBk repeats nSel == 0 for handlers that only need to tell the background from the
			// rest.
			Gewaehlt?.Invoke(new ColorWahlEventArgs() { nSel = nSel, bBk = (nSel == 0), color = col });
		}

		void butMehr_Click(object sender, EventArgs e)
		{
			ColorDialog dlg = new ColorDialog() { FullOpen = true, AnyColor = true };
			// The system dialog opens on the colour currently held for the active target, chosen
			// the same way Waehlen chooses it.
			dlg.Color = radioSchrift.Checked && b3Col ? selForeColor : radioRand.Checked && b3Col ? selBorderColor : selBackColor;
			if (dlg.ShowDialog(this) == DialogResult.OK)
				Waehlen(dlg.Color);
		}
	}
}
