using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Kassa
{
	/// <summary>
	/// Amounts per tax kind (MwstTyp: Normal, Erm1, Erm2, Null, Besonders), in cents: the amount of
	/// a sale line, and the sums per tax kind of a receipt or tax list.
	/// </summary>
	public class BetragArr
	{
		long[] m_Betrag = new long[Enum.GetValues(typeof(MwstTyp)).Length];

		public BetragArr()
		{
		}

		public BetragArr(BetragArr other)
		{
			if (other != null)
				Array.Copy(other.m_Betrag, m_Betrag, m_Betrag.Length);
		}

		[IndexerName("Betrag")]
		public long this[MwstTyp t] { get { return m_Betrag[(int)t]; } }

		/// <summary>
		/// Sets the amount of one tax kind.
		/// </summary>
		public void Item(MwstTyp t, long v)
		{
			m_Betrag[(int)t] = v;
		}

		public void Add(MwstTyp t, long v)
		{
			m_Betrag[(int)t] += v;
		}

		public void Add(BetragArr other)
		{
			if (other == null) return;
			for (int i = 0; i < m_Betrag.Length; i++)
				m_Betrag[i] += other.m_Betrag[i];
		}

		public void Clear()
		{
			Array.Clear(m_Betrag, 0, m_Betrag.Length);
		}

		public void Negiere()
		{
			for (int i = 0; i < m_Betrag.Length; i++)
				m_Betrag[i] = -m_Betrag[i];
		}

		public long Sum { get { return m_Betrag.Sum(); } }

		/// <summary>
		/// "a;b;c;d;e" in MwstTyp order, as stored in the journal.
		/// </summary>
		public override string ToString()
		{
			return string.Join(";", m_Betrag);
		}

		public static BetragArr Parse(string s)
		{
			BetragArr ret = new BetragArr();
			if (string.IsNullOrEmpty(s)) return ret;
			string[] t = s.Split(';');
			for (int i = 0; i < t.Length && i < ret.m_Betrag.Length; i++)
				long.TryParse(t[i], out ret.m_Betrag[i]);
			return ret;
		}
	}
}
