/*
 * Parses the ATR bytes held in one reader-state snapshot. strAttribute renders them as hex. getTag
 * relies on getOffHistorical, which counts the interface bytes announced in the high nibbles to
 * find where the historical bytes start, and then walks the tags there. Nothing is cached, so each
 * call parses state again.
 */
using SCard;
using System;

namespace Kassa.SmartCard
{
	internal class ATR
	{
		SCard_ReaderState state;

		public ATR(SCard_ReaderState _state)
		{
			state = _state;
		}

		public string strAttribute()
		{
			string erg = "";
			// Uses m_cbAtr clamped to the buffer length, and the whole buffer when m_cbAtr is 0.
			// For example, an m_cbAtr of 40 with a 32-byte buffer prints 32 bytes.
			uint len = state.m_cbAtr > 0 ? (state.m_cbAtr <= state.m_rgbAtr.Length ? state.m_cbAtr : (uint)state.m_rgbAtr.Length) : (uint)state.m_rgbAtr.Length;

			for (int i = 0; i < len; i++)
				erg += state.m_rgbAtr[i].ToString("X2");

			return erg;
		}

		/// <summary>
		/// Counts the set bits in the upper nibble, which is the number of interface bytes that
		/// follow; for example, 0xD5 gives 3.
		/// </summary>
		private int nAnzHiBit(byte b)
		{
			int i = 0;

			if ((b & 16) != 0) i++;
			if ((b & 32) != 0) i++;
			if ((b & 64) != 0) i++;
			if ((b & 128) != 0) i++;

			return i;
		}

		private int getOffHistorical(out int nAnzHistorical)
		{
			int l1 = 0, l111 = 0;

			nAnzHistorical = 0;

			if (state.m_cbAtr < 1)
				return -1;

			if (state.m_rgbAtr[0] != 0x3b)// Byte muss 3b = TS_DIRECT sein
				return -1;

			if (state.m_cbAtr < 2)
				return -1;

			l1 = nAnzHiBit(state.m_rgbAtr[1]);

			// The low nibble of the second byte is the number of historical bytes.
			nAnzHistorical = state.m_rgbAtr[1] & 15;

			if (l1 + 2 >= state.m_cbAtr)
				return -1;

			if ((state.m_rgbAtr[1] & 128) != 0)
			{ // NEXT mussdafuer sein
			  // im naechsten BYte , untere Haelfte anz historical Bytes muessen gleich sein

			  // Byte muss 00 = Information Block sein , mind = BS und LC
				if ((state.m_rgbAtr[l1 + 1] & 15) != 1)
					return -1;

				l111 = nAnzHiBit(state.m_rgbAtr[l1 + 1]);

				if (l111 > 0 && ((state.m_rgbAtr[l1 + 1] & 128) != 0))
				{
					l111 += nAnzHiBit(state.m_rgbAtr[l1 + l111 + 1]);
				}
			}

			// Returns 2, for TS and T0, plus the counted interface bytes. For example, T0 = 0x05
			// has no high bits and yields offset 2.
			return l1 + l111 + 2;
		}

		public byte[] getTag(int nTag)
		{
			int iHistOffset, nAnzHistorical;
			int lll, inf, histEnd;

			iHistOffset = getOffHistorical(out nAnzHistorical);
			if (iHistOffset < 0 || nAnzHistorical == 0)
				return new byte[0];

			int chlen = 0;
			histEnd = (int)Math.Min((long)iHistOffset + nAnzHistorical, (long)state.m_cbAtr);

			// Only the category indicator 0x80 is parsed. Each following header byte holds the tag
			// in its high nibble and the data length in its low nibble.
			if (state.m_rgbAtr[iHistOffset] != 0x80)
				return new byte[0];

			iHistOffset++;
			// i ist 1.Offset des 1. Tags
			while (iHistOffset < histEnd)
			{
				inf = (state.m_rgbAtr[iHistOffset] & 0xF0) >> 4;
				chlen = (state.m_rgbAtr[iHistOffset] & 15);

				if (inf == nTag)
				{
					byte[] erg = new byte[chlen];

					for (lll = 0; lll < chlen; lll++)
						erg[lll] = state.m_rgbAtr[iHistOffset + 1 + lll];

					return erg;
				}

				// Moves past the header byte and its chlen data bytes to the next tag.
				iHistOffset += chlen + 1;
			}

			return new byte[0];
		}
	}
}
