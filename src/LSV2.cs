/*
 * Parses a text line that holds an LSV2 message starting after an "STX " marker and possibly
 * ending at " ETX". FromLSV2 finds where the message text starts through StartPos and builds the
 * first subclass whose IsMsg accepts that text. StartPos keeps the last marker position in a
 * static field that every call shares, and Init clears it so the next line is searched from the
 * beginning.
 */
using System;
using System.IO.Ports;

namespace Kassa
{
  public class LSV2 : SchankMsg
  {
    public override Int32 Length
    {
      get
      {
        // The length runs from nStartPos to " ETX", or to the end of the line when the marker is
        // missing or sits at index 0. For example, a start of 7 with ETX at 20 gives 13.
        Int32 E = line.IndexOf(" ETX");
        Int32 l = line.Length;
        if (E > 0)
          l = E;
        return l - nStartPos;
      }
    }
    public LSV2()
    {
      line = "";
      nStartPos = 0;
    }
    public LSV2(string strLine, Boolean bCopy)
    {
      if (bCopy)
        line = String.Copy(strLine);
      else
        line = strLine;

      // This call also updates the shared lastStartPos, so building messages from several lines
      // affects later StartPos results.
      nStartPos = StartPos(strLine);
    }

    private static int lastStartPos = 0;

    public static void Init()
    {
      lastStartPos = 0;
    }

    public static int StartPos(string line)
    {
      // With a remembered position, a marker found again at that spot returns at once. A marker
      // found only later in the line returns 0. If nothing is found from there on, the whole line
      // is searched and any hit becomes the new remembered position. A marker at index 0 always
      // counts as not found. For example, "ab STX X" gives 3 + 4 = 7.
      if (lastStartPos > 0 && lastStartPos + 4 <= line.Length)
      {
        if (line[lastStartPos] == 'S' && line[lastStartPos + 1] == 'T' && line[lastStartPos + 2] == 'X' && line[lastStartPos + 3] == ' ') {
          return lastStartPos + 4;
        }
        int nt = line.IndexOf("STX ", lastStartPos);
        if (nt <= 0)
        {
          lastStartPos = nt = line.IndexOf("STX ");
        }
        if (nt != lastStartPos || nt <= 0)
        {
          return 0;
        }
      }
      else
      {
        lastStartPos = line.IndexOf("STX ");
      }

      if (lastStartPos > 0)
      {
        return lastStartPos + 4;
      }
      return 0;
    }

    public static LSV2 FromLSV2(string line, Boolean bCopy = true)
    {
      // A StartPos result of 0 makes the Substring below take the whole line.
      int start = LSV2.StartPos(line);
      if (start < 0)
        return null;

      string lsv2 = line.Substring(start);

      // The IsMsg tests run in this order and the first match wins, so text that two tests accept
      // becomes the earlier type. The constructor calls StartPos again and finds the marker at the
      // remembered position. If no type matches, the method returns null.
      if (LSV2_Bon.IsMsg(lsv2))
        return new LSV2_Bon(line, bCopy);

      if (LSV2_Tia.IsMsg(lsv2))
        return new LSV2_Tia(line, bCopy);

      if (LSV2_TiLoe.IsMsg(lsv2))
        return new LSV2_TiLoe(line, bCopy);
      
      if (LSV2_TiAbsch.IsMsg(lsv2))
        return new LSV2_TiAbsch(line, bCopy);
      
      if (LSV2_TiRevier.IsMsg(lsv2))
        return new LSV2_TiRevier(line, bCopy);

      if (LSV2_Plu.IsMsg(lsv2))
        return new LSV2_Plu(line, bCopy);

      if (LSV2_Kel.IsMsg(lsv2))
        return new LSV2_Kel(line, bCopy);

      if (LSV2_Bei.IsMsg(lsv2))
        return new LSV2_Bei(line, bCopy);
      
      if (LSV2_Ver.IsMsg(lsv2))
        return new LSV2_Ver(line, bCopy);
      
      if (LSV2_Loe.IsMsg(lsv2))
        return new LSV2_Loe(line, bCopy);

      return null;
    }
  }
}
