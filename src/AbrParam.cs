namespace Kassa
{
	/// <summary>
	/// Options of one run of TagMonatAbre.Abrechnen.
	/// </summary>
	public class AbrParam
	{
		/// <summary>
		/// Settings of the closing (Abr_* flags) when it is the TagAbschluss or MonAbschluss record;
		/// another record (AbrUKHinweisTag/-Monat) brings the notice shown before the closing.
		/// </summary>
		public StammSystem Sys;
		/// <summary>Run by a user: messages and questions are shown.</summary>
		public bool bDialog;
		/// <summary>The closing is printed even when its settings (Abr_Druck) do not ask for it.</summary>
		public bool bAbrDru;
		/// <summary>&gt; 0: report or closing of this operator only; &lt; 0: the whole till, run by operator -nKellner.</summary>
		public int nKellner;

		public AbrParam(bool _bDialog)
		{
			bDialog = _bDialog;
			bAbrDru = _bDialog;
		}

		public AbrParam(StammSystem _Sys) : this(_Sys, false)
		{
		}

		public AbrParam(StammSystem _Sys, bool _bDialog) : this(_bDialog)
		{
			Sys = _Sys;
		}
	}
}
