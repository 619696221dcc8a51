namespace Kassa
{
	/// <summary>
	/// A line of the split list: the line itself with the quantity staying on the left (Stk1) and
	/// the quantity moved to the right (Stk2).
	/// </summary>
	public class Splitbon : Bon
	{
		public int Stk1;
		public int Stk2;

		public Splitbon()
		{
		}

		/// <summary>
		/// Everything starts on the left side.
		/// </summary>
		public Splitbon(Bon b) : base(b)
		{
			Stk1 = b.Stk;
			Stk2 = 0;
		}

		/// <summary>
		/// The split line as receipt line; copies of it (new Bon(Bon)) are plain lines.
		/// </summary>
		public Bon Bon { get { return this; } }

		/// <summary>
		/// Amount of stk pieces at unit price ep, net or gross.
		/// </summary>
		public long BetragStk(int stk, int ep, bool netto)
		{
			if (!IsArtikel) return 0;
			long b = Mal(ep, stk);
			return netto ? Netto(b) : Brutto(b);
		}

		public override string toJSON()
		{
			return "{" + JS("Stk1", Stk1) + JS("Stk2", Stk2) + JSONFelder().TrimEnd(',') + "}";
		}
	}
}
