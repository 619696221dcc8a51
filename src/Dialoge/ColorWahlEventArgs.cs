/*
 * Carries a Color, two bool flags and an int index as EventArgs data; unset fields stay false, 0
 * and an empty Color.
 */
using Kassa.SESAM;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa.Dialoge
{
	public class ColorWahlEventArgs : EventArgs
	{
		public bool bBk;

		public bool bSeite;

		public int nSel;

		public ColorWahlEventArgs()
		{
		}

		public Color color { get; set; }
	}
}
