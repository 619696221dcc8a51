using System;

namespace SESAMKEY
{
	/// <summary>
	/// One licence flag of the key file, indexed by SesEna.
	/// </summary>
	public class SESAMEna
	{
		public bool bEna;
		public bool IsExpired;
		public int nMode;

		public bool IsEnabled { get { return bEna && !IsExpired; } }

		public override string ToString()
		{
			return string.Format("Ena:{0} Abgelaufen:{1} Mode:{2}", bEna, IsExpired, nMode);
		}
	}

	/// <summary>
	/// Reader of the licence key file. No key file format is known here, so Load accepts no file:
	/// every flag stays off and the till runs in demo mode.
	/// </summary>
	public class SESAMKey
	{
		public SESAMEna[] m_Ena = new SESAMEna[(int)SesEna.Ende];
		public string[] m_szLine = new string[0];
		public string m_szKennwort1 = "";

		public SESAMKey()
		{
			for (int i = 0; i < m_Ena.Length; i++)
				m_Ena[i] = new SESAMEna();
		}

		/// <summary>
		/// Returns false for every file; the flags keep their off state.
		/// </summary>
		public bool Load(string strFile)
		{
			return false;
		}
	}
}
