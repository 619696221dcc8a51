using System.Collections.Generic;

namespace Kassa
{
	/// <summary>
	/// Tag of a TLV element: one byte, or more when the low five bits of the first byte are all set
	/// (further bytes follow while bit 7 is set). strTag is the tag in hex, e.g. "1F07".
	/// </summary>
	class TLV_Tag
	{
		public List<byte> bytes = new List<byte>();

		public string strTag
		{
			get
			{
				string s = "";
				bytes.ForEach(b => s += b.ToString("X2"));
				return s;
			}
		}
	}

	/// <summary>
	/// One element of a TLV container (the 0x06 block of a terminal answer): tag, BER length and
	/// data. Constructed tags keep their content in data; ZVT_Data.parseTLV reads it again.
	/// </summary>
	class TLV_Data
	{
		public TLV_Tag tag = new TLV_Tag();
		public List<byte> data = new List<byte>();

		/// <summary>
		/// Character set of the texts in this element, as the terminal sent it (tag 14).
		/// </summary>
		public byte CharSet { get; set; }

		public TLV_Data()
		{
			CharSet = 0xFF;
		}

		/// <summary>
		/// Reads one element from buffer at offset and returns the bytes it used. The length is BER:
		/// below 0x80 the length itself, 0x81 one length byte, 0x82 two bytes big-endian. An element
		/// cut off by the end of the buffer takes the rest of it.
		/// </summary>
		public int parse(byte[] buffer, int offset)
		{
			int n = offset;
			if (buffer == null || n >= buffer.Length)
				return 1;

			byte b = buffer[n++];
			tag.bytes.Add(b);
			if ((b & 0x1F) == 0x1F)
			{
				while (n < buffer.Length)
				{
					b = buffer[n++];
					tag.bytes.Add(b);
					if ((b & 0x80) == 0)
						break;
				}
			}

			if (n >= buffer.Length)
				return n - offset;

			int nLen = buffer[n++];
			if (nLen == 0x81)
			{
				nLen = n < buffer.Length ? buffer[n++] : 0;
			}
			else if (nLen == 0x82)
			{
				nLen = n + 1 < buffer.Length ? (buffer[n] << 8) + buffer[n + 1] : 0;
				n += 2;
			}

			for (int i = 0; i < nLen && n < buffer.Length; i++)
				data.Add(buffer[n++]);

			return n - offset;
		}

		/// <summary>
		/// First data byte, or bDefault when the element has no data.
		/// </summary>
		public byte getByte(byte bDefault)
		{
			return data.Count > 0 ? data[0] : bDefault;
		}
	}
}
