/*
 * Declares the callback signatures that let parts of the program hand each other setup, logging,
 * watcher and port-monitor notifications without holding direct references; all of them return
 * void, so the caller gets no result back. System.Drawing is imported for the Rectangle parameter
 * of SetupHaveButtonSize.
 */
using System.Drawing;

namespace Kassa
{
	public delegate void SetupHaveButton(Taste sel, bool bAddList, bool bNoSave);
	public delegate void SetupHaveButtonSize(Rectangle butSollRect, bool bSizeH_R, bool bSizeH_L, bool bSizeV_U, bool bSizeV_O, int nDeltaLeft, int nDeltaTop);
	public delegate void SetupHaveSeite(int nSeite);
	public delegate void SetupHaveDispList(bool Disp);
	public delegate void SetupSaveSeite(int nSeite);
	public delegate void SetupToProg();
	public delegate void SetupFertig(bool bEnde);
	public delegate void SetupInitButtonSize();
	public delegate void LogAktiv(string strPlatz, string VK, string Aktion, string Wert, object Bediener, string Bereich, object PLU, string Menge, string Text, string Disp, string pluName, string strEPRS);
	/// <summary>
	/// Variadic: callers pass a format string followed by any number of arguments, collected as
	/// params object[].
	/// </summary>
	public delegate void LogFormat(string strFormat, params object[] args);
	public delegate void LogSchank(string strPre, string strFormat, params object[] args);
	/// <summary>
	/// Same shape as LogFormat, but with a log.level first, so each message carries its level.
	/// </summary>
	public delegate void LogWrite(log.level l, string strFormat, params object[] args);
	public delegate void StartWatchers(string strStamm, string strBons, string strTbl, string strPLU);
	public delegate void StopWatchers();
	public delegate void PortMonitorShow(PortMonitorTyp typ, int nIndex);
}
