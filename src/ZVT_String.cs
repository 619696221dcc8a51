using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

//iso-8859-1	Western
//iso-8859-2	Central European
//iso-8859-3	South European
//iso-8859-4	North European
//iso-8859-5	Cyrillic
//iso-8859-6	Arabic
//iso-8859-7	Greek
//iso-8859-8	Hebrew, visual ordering
//iso-8859-8-i	Hebrew, logical ordering
//iso-8859-9	Turkish
//iso-8859-10	Nordic
//iso-8859-11	Thai
//iso-8859-13	Baltic Rim
//iso-8859-14	Celtic
//iso-8859-15	Western
//iso-8859-16	South-Eastern European
namespace Kassa
{
    /// <summary>
    /// Turns terminal text bytes into a string using the character set code the terminal sent.
    /// </summary>
    class ZVT_String
    {
        public Encoding encoding;
        public ZVT_String(Byte enc = 0xff)
        {
            try
            {
                if (enc == 0)               //ascii string
                    encoding = System.Text.Encoding.ASCII;                    
                else if(enc>=1 && enc <= 16)            // select A - P
                    encoding = System.Text.Encoding.GetEncoding(String.Format("ISO-8859-{0}", enc));
                else if(enc == 0xfe)
                    encoding = System.Text.Encoding.UTF8;
                else                        //DevKit special
                    encoding = System.Text.Encoding.GetEncoding(437);
            }
            catch(Exception)
            {
                // If the encoding cannot be found, the system ANSI code page is used, so
                // construction never throws.
                encoding = System.Text.Encoding.Default;
            }
        }

        public string getString(List<byte> bytes)
        {
            return getString(bytes.ToArray());
        }

        public string getString(byte[] bytes)
        {
            var b = encoding.GetString(bytes.ToArray());
            string _ret = "";
            for(int i=0; i<b.Length; i++)
            {
                // Control characters are replaced with spaces, which keeps terminal line breaks
                // out of the displayed text.
                _ret += b[i] < ' ' ? ' ' : b[i];
            }

            return _ret;
        }
    }
}
