/*
 * Event data that carries a PortMonitorTyp, an index and a string for port monitor events.
 */
using System;

namespace Kassa
{
public class PortMonEventArgs : EventArgs
{
	public PortMonitorTyp typ;

	public int Index;

	public string str;

	public PortMonEventArgs(PortMonitorTyp _typ, int _Index, String _str) : 
			base()
	{
		this.typ = _typ;
		this.Index = _Index;
		this.str = _str;
	}
}

}
