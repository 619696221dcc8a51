namespace Kassa
{
	/// <summary>
	/// One tagged field of a terminal answer (BMP). Depending on the tag the value is a single
	/// byte, a number (binary or BCD) or a text.
	/// </summary>
	class ZVT_elem
	{
		public byte typ;
		public byte byt;
		public uint num;
		public string str;

		public ZVT_elem(byte _typ, byte _byt)
		{
			typ = _typ;
			byt = _byt;
			num = _byt;
			str = "";
		}

		public ZVT_elem(byte _typ, uint _num)
		{
			typ = _typ;
			num = _num;
			str = "";
		}

		public ZVT_elem(byte _typ, string _str)
		{
			typ = _typ;
			str = _str ?? "";
		}
	}
}
