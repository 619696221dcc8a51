/*
 * Base of the messages read from a Schank line. The filter methods accept everything and Decode
 * yields nothing, so only overrides narrow or decode. Numeric fields are fixed-width slices at
 * nStartPos plus an offset, e.g. line "xx0042" with nStartPos 2 gives parse(0,4) = 42. A slice
 * running past the end or not parsing returns the default. A line containing '<' counts as
 * received, even if it also holds '>'. The event argument classes carry a PLU with its kind and
 * count, and a Schank number with a check flag that starts false.
 */
using System;
using System.Collections.Generic;

namespace Kassa
{
	public class SchankMsg
	{
		public string line;
		public int nStartPos;

		public virtual bool IsMsg() { return true; }
		public virtual bool IsPlu(int nNr) { return true; }
		public virtual bool IsKel(int nKel) { return true; }
		public virtual bool IsTisch(int nTisch) { return true; }
		public virtual List<String> Decode()
		{
			return new List<String>();
		}

		virtual public int Length
		{
			get { return line.Length; }
		}
		public int parse(int nStart, int nLen, int nDefault = 0)
		{
			int rc = nDefault;
			if (line.Length >= nStartPos + nStart + nLen)
			{
				if (!int.TryParse(line.Substring(nStartPos + nStart, nLen), out rc))
					rc = nDefault;
			}
			return rc;
		}
		public long parseLong(int nStart, int nLen)
		{
			long rc = 0;
			if (line.Length >= nStartPos + nStart + nLen)
				long.TryParse(line.Substring(nStartPos + nStart, nLen), out rc);
			return rc;
		}

		public bool Empfang
		{
			get { return line.Contains("<"); }
		}
		public bool Gesendet
		{
			get { return line.Contains(">"); }
		}
		public string strRichtung
		{
			get { return "Richtung: " + (Empfang ? "< empfangen" : Gesendet ? "> gesendet" : ""); }
		}
	}

	public class HavePluEventArgs : EventArgs
	{
		public int nPlu;
		public ArtikelArt artikelArt;
		public int nStk;

		public HavePluEventArgs(int _Plu, ArtikelArt _Art, int _Stk)
		{
			nPlu = _Plu;
			artikelArt = _Art;
			nStk = _Stk;
		}
	}

	public class TestCreditEventArgs : EventArgs
	{
        public bool CrdChecked;
        public int nSchank;

        public TestCreditEventArgs(int _nSchank)
		{
			CrdChecked = false;
			nSchank = _nSchank;
		}
	}
}
