using System;
using System.Windows.Forms;

namespace Kassa	{
	/// <summary>
	/// Operator page of panelProg. A waiter key presented at the lock either selects that
	/// operator or, while the Dallas field is being edited, fills in its key code (see
	/// MainForm.OnKelSchloss).
	/// </summary>
	public class panelProgBediener:panelProgStamm
	{
		public panelProgBediener():base("Bediener","Bediener")
		{
		}
		Feld DallasFeld()
		{
			return felder.Find(f=>f.member.Name=="Dallas");
		}
		/// <summary>
		/// True while the Dallas key code of the operator is being edited.
		/// </summary>
		public bool IsDallas()
		{
			Feld feld=DallasFeld();
			return feld!=null && feld.ctrl.ContainsFocus;
		}
		/// <summary>
		/// Puts the key code into the Dallas field of the shown operator; the field's change
		/// writes it into the record.
		/// </summary>
		public void SetDallas(string strDallas)
		{
			Feld feld=DallasFeld();
			if(feld==null)
				return;
			feld.ctrl.Text=strDallas;
		}
	}
}
