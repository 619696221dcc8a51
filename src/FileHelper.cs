using System;
using System.Text;

namespace Kassa {
/// <summary>
/// Reads and writes the little-endian fields of the SESAM binary records: byt is one byte, word
/// two, dword four; str is a fixed-width text field in code page 1252, padded with zero bytes.
/// pos moves on by the width of the field.
/// </summary>
public static class FileHelper {
    static Encoding enc = Encoding.GetEncoding(1252);

    public static int byt(byte[] raw, ref int pos) {
        return raw[pos++];
    }
    public static void byt(byte[] raw, byte b, ref int pos) {
        raw[pos++] = b;
    }
    public static int word(byte[] raw, ref int pos) {
        int w = raw[pos] | (raw[pos + 1] << 8);
        pos += 2;
        return w;
    }
    public static void word(byte[] raw, int w, ref int pos) {
        raw[pos] = (byte)(w & 0xFF);
        raw[pos + 1] = (byte)((w >> 8) & 0xFF);
        pos += 2;
    }
    public static int dword(byte[] raw, ref int pos) {
        int d = raw[pos] | (raw[pos + 1] << 8) | (raw[pos + 2] << 16) | (raw[pos + 3] << 24);
        pos += 4;
        return d;
    }
    public static void dword(byte[] raw, int d, ref int pos) {
        for(int i = 0; i < 4; i++)
            raw[pos + i] = (byte)((d >> (8 * i)) & 0xFF);
        pos += 4;
    }
    /// <summary>
    /// The text ends at the first zero byte or after len bytes.
    /// </summary>
    public static string str(byte[] raw, ref int pos, int len) {
        int n = 0;
        while(n < len && raw[pos + n] != 0) n++;
        string s = enc.GetString(raw, pos, n);
        pos += len;
        return s;
    }
    /// <summary>
    /// Longer texts are cut to len bytes; shorter ones are padded with zero bytes.
    /// </summary>
    public static void str(byte[] raw, string s, ref int pos, int len) {
        byte[] b = enc.GetBytes(s ?? "");
        for(int i = 0; i < len; i++)
            raw[pos + i] = i < b.Length ? b[i] : (byte)0;
        pos += len;
    }
}
}
