using System;

namespace Kassa
{
	/// <summary>
	/// Sales area of a bill: the bar of a waiter (Kel) or a table, customer, room, order or
	/// delivery note with its number, optional seat (Platz) and name. An area is identified by
	/// kind, number and waiter.
	/// </summary>
	public class Bereich
	{
		public BereichArt art = BereichArt.BAR;
		public string num = "";
		public string nam = "";
		public int Kel;
		public int Platz;

		public Bereich()
		{
		}

		public Bereich(Bereich b)
		{
			Copy(b);
		}

		public Bereich(BereichArt a, int n) : this(a, n, null)
		{
		}

		public Bereich(BereichArt a, string n) : this(a, n, null)
		{
		}

		/// <summary>
		/// Number 0 or below means no number.
		/// </summary>
		public Bereich(BereichArt a, int n, string name) : this(a, n > 0 ? n.ToString() : "", name)
		{
		}

		public Bereich(BereichArt a, string n, string name)
		{
			art = a;
			num = (n ?? "").Trim();
			nam = name ?? "";
		}

		/// <summary>
		/// The number as value; 0 for none or a number that is not numeric.
		/// </summary>
		public int nNum { get { int n; return int.TryParse(num, out n) ? n : 0; } }

		public bool IsBar { get { return art == BereichArt.BAR; } }
		public bool HasKel { get { return Kel > 0; } }
		/// <summary>
		/// No number and no waiter: the plain bar sale.
		/// </summary>
		public bool IsEmpty { get { return (string.IsNullOrEmpty(num) || num == "0") && Kel == 0; } }

		public string strArt { get { return Stamm.BereichName(art, false); } }

		/// <summary>
		/// The given name, else kind and number ("Tisch 12"), the seat after a slash; "" for the
		/// empty area.
		/// </summary>
		public string Name
		{
			get
			{
				string s = nam;
				if (string.IsNullOrEmpty(s))
				{
					if (!string.IsNullOrEmpty(num) && num != "0")
						s = (strArt + " " + num).Trim();
					else if (IsBar && Kel > 0)
						s = (strArt + " " + Kel).Trim();
					else
						s = "";
				}
				if (Platz > 0 && s.Length > 0)
					s += "/" + Platz;
				return s;
			}
		}

		public void Clear()
		{
			art = BereichArt.BAR;
			num = "";
			nam = "";
			Kel = 0;
			Platz = 0;
		}

		public void Copy(Bereich b)
		{
			if (b == null)
			{
				Clear();
				return;
			}
			art = b.art;
			num = b.num;
			nam = b.nam;
			Kel = b.Kel;
			Platz = b.Platz;
		}

		/// <summary>
		/// Takes over b; with keepPlatz a seat of its own stays.
		/// </summary>
		public void Set(Bereich b, bool keepPlatz)
		{
			int p = Platz;
			Copy(b);
			if (keepPlatz && p != 0)
				Platz = p;
		}

		/// <summary>
		/// Same kind, number and waiter; bPlatz also compares the seat.
		/// </summary>
		public bool Equals(Bereich b, bool bPlatz)
		{
			if (b == null) return false;
			if (art != b.art || Kel != b.Kel) return false;
			if ((num ?? "") != (b.num ?? "")) return false;
			if (bPlatz && Platz != b.Platz) return false;
			return true;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// An open area for the table plan: the area and its open amount.
	/// </summary>
	public class BereichBed
	{
		public Bereich bereich = new Bereich();
		public string strBetrag = "";
	}
}
