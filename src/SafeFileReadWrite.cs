/*
 * Wraps file access so that another process briefly holding a file does not fail the call. Open
 * retries File.Open on a sharing violation every 100 ms, pumping UI messages in between, until 15
 * seconds pass (20 for UNC paths). Any other error stops it at once, and it returns null after
 * logging. For Append it first creates a missing folder and file. Read, ReadLastLine and both
 * Write methods open through it and return empty, null or nothing when it fails.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;

namespace Kassa
{

	public class SafeReadWrite {
		public static LogFormat logDelegate;
		/// <summary>
		/// Forwards to logDelegate; without one, messages are dropped.
		/// </summary>
		private static void Log(string strFormat, params object[] args) {
			if(logDelegate != null)

        		logDelegate(strFormat, args);
		}
		// use open inside try{...} catch(Exception e){...} 
		public static Stream Open(string strFileName, FileMode mode, FileAccess access, FileShare share) {

			int nDelt = 100;

			if (strFileName == null || strFileName.Length==0) return null;
			int hRes = 0;
			String strMsg = "";
			String strCompany = "";
			Stream oStream=null;
			int nTimeout = 15;
			DateTime dtEnd;
			bool bTimeout = true;
			// Two leading separators mark a UNC path, which gets 20 instead of 15 seconds.
			if(strFileName.StartsWith(new string(Path.DirectorySeparatorChar,2)))
				nTimeout = 20;

			// Folder and file are created in a separate phase with their own deadline. Sharing
			// violations retry, while other errors are logged and thrown, not returned as null.
			if(mode == FileMode.Append && !File.Exists(strFileName)) {
				dtEnd = DateTime.UtcNow.AddSeconds(nTimeout);
				while (DateTime.UtcNow < dtEnd)
				{
					string strDir = System.IO.Path.GetDirectoryName(strFileName);
					try {
						if (!Directory.Exists(strDir))
						{
							Log("SafeReadWrite.Open: (" + strFileName + ") Verzeichnis '" + strDir + "' erstellen");
							System.IO.Directory.CreateDirectory(strDir);
						}
					}
					catch (Exception ex) {
						hRes = System.Runtime.InteropServices.Marshal.GetHRForException(ex);
						if (hRes == -2147024864  && DateTime.UtcNow < dtEnd)
						{
							Application.DoEvents();
							Thread.Sleep(nDelt);
							continue;
						}
						Log("SafeReadWrite.Open({0}): - Create Dir ({1}) HRES = {2} {3} {4}", strFileName, strDir, hRes,
							ex.GetType().ToString(), ex.Message);
						throw new Exception("SafeReadWrite.Open - Create Dir: Path("+ strFileName + ")", ex);
					}
					try{
						if (!File.Exists(strFileName))
						{
							Log("SafeReadWrite.Open: (" + strFileName + ") Datei erstellen");
							File.Create(strFileName).Close();
						}
					}
					catch (Exception ex) {
						hRes = System.Runtime.InteropServices.Marshal.GetHRForException(ex);
						if (hRes == -2147024864 && DateTime.UtcNow < dtEnd)
						{
							Application.DoEvents();
							Thread.Sleep(nDelt);
							continue;
						}
						Log("SafeReadWrite.Open({0}): - Create File ({1}) HRES= {2} {3} {4}", strFileName, strFileName, hRes,
							ex.GetType().ToString(), ex.Message);
						throw new Exception("SafeReadWrite.Open - Create File ("+strFileName + ")", ex);
					}
					break;
				}
			}

			// A fresh deadline starts for opening, so a slow create phase does not eat into it.
			dtEnd = DateTime.UtcNow.AddSeconds(nTimeout);
			bTimeout = false;
			int nDele = 0;
			while (DateTime.UtcNow < dtEnd)
			{
				try
				{
					oStream = File.Open(strFileName, mode, access, share);
				}
				catch (Exception e)
				{
					if (oStream != null) {
						oStream.Dispose();
						oStream = null;
					}
					hRes = System.Runtime.InteropServices.Marshal.GetHRForException(e);
					strMsg = e.Message;
					strCompany = e.GetType().ToString();
					string strTrace = e.StackTrace;
					// Only a sharing violation is retried; any other error sets bTimeout and
					// leaves the loop at once.
					if (hRes != -2147024864) // sharing violation	4.0  x80070020
					{
						bTimeout = true;
						break;
					}
					Application.DoEvents();
					System.Threading.Thread.Sleep(nDelt);
					nDele++;
					// Logs once per full second of waiting: with 100 ms steps that is after tries
					// 10, 20, 30 (1000, 2000, 3000 ms).
					if (nDele * nDelt >= 1000 && (nDele * nDelt) % 1000 == 0)
					{
						Log(String.Format("SafeReadWrite.Open: ({0}) Sleep({1} ms) Max: {2} ms; access = {3}", strFileName, nDele * nDelt,
						nTimeout * 1000, Enum.GetName(typeof(FileAccess), access)));
					}
					continue;
				}
				break;
			}

			// && binds tighter than ||, so this is (no stream and an error seen) or deadline
			// passed. Once the deadline has passed, even a stream just opened is disposed and null
			// returned.
			if (oStream==null && strMsg.Length > 0 || DateTime.UtcNow > dtEnd)
			{
				if (oStream != null)
				{
					oStream.Dispose();
				}
				oStream = null;
				if (DateTime.UtcNow > dtEnd)
				{
					Log("SafeReadWrite.Open: ("+strFileName+") Timeout Ueberschritten");
                }
				// bTimeout is true here only when a non-sharing error ended the loop, so the text
				// "Exception vor Timeout" marks that case.
				Log("SafeReadWrite.Open: (" + strFileName + ")\n" + (bTimeout ? "Exception vor Timeout\n" : "") + " ("+hRes.ToString("x")+") "+ strCompany + " - " + strMsg +
					(DateTime.UtcNow > dtEnd ? " Timeout Ueberschritten" : ""));
			}
			return oStream;
		}

		public static List<string> ReadLines(StreamReader reader, int nEnde = 0)
		{
			List<string> rc = new List<string>();
			// With nEnde only the last nEnde bytes are read. The first non-empty line after the
			// seek is skipped, since it may start mid-line; e.g. nEnde 100 on a 1000-byte stream
			// seeks to 900. Empty lines are always dropped.
			if (nEnde != 0 && reader.BaseStream.Length > nEnde)
				reader.BaseStream.Seek(reader.BaseStream.Length-nEnde, SeekOrigin.Begin);
			string strLine = string.Empty;
			bool bSkip = nEnde != 0;
			while ((strLine = reader.ReadLine()) != null) {
		        if (strLine.Length > 0)
				{
					if (!bSkip)
						rc.Add(strLine);
					else
						bSkip = false;
				}
			}
			return rc;
		}

		public static List<string> Read(string FileName, Encoding encoding)
		{
			List<string> rc = new List<string>();
			if (FileName == null || FileName.Length == 0)
				return rc;
			if (!File.Exists(FileName))
				return rc;
			// Returns an empty list for an empty name, a missing file, or a file that could not be
			// opened in time.
			Stream s= Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (s == null) return rc;
			StreamReader Reader = new StreamReader(s, encoding);

			rc=ReadLines(Reader, 0);
			Reader.Close();
			s.Close();
			return rc;
		}

		public static string ReadLastLine(string FileName) // returns the last line. If size =0 returns null.
		{
			Stream fs = Open(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			if (fs == null) return null;
			if (fs.Length == 0L)
			{
				fs.Close();
				return null;
			}
			// Returns a line only when the file ends in CR or LF. It walks back to the previous LF
			// and decodes the rest as UTF-8 without CR/LF; with no earlier LF the whole file is
			// taken. For example, "a\nbc\n" yields "bc", while a file not ending in a line break
			// yields null.
			fs.Position = fs.Length-1;
			int p;
			switch (p=fs.ReadByte())
			{
                case 13:
				case 10:
					fs.Position--;
					while (fs.Position > 0)
					{
						fs.Position--;
						p = fs.ReadByte();
						if (p < 0)
						{
							throw new IOException("Error reading from file at " + FileName);
						}
						if (p == 10) break;
						fs.Position--;
					}
					byte[] buffer = new BinaryReader(fs).ReadBytes((int)(fs.Length-fs.Position));
					fs.Close();
					return Encoding.UTF8.GetString(buffer).Trim(new char[]{'\n','\r'});
			}
			fs.Close();
			return null;
		}

		public static void Write(string FileName, List<string> wr, FileShare share=FileShare.None, Encoding encoding = null)
		{
			// FileMode.Create replaces the file's content; the default encoding is UTF-8 without a
			// byte order mark.
			Stream sr = Open(FileName, FileMode.Create, FileAccess.Write, share); // share
			if (sr == null) return;
			StreamWriter oSWr = new StreamWriter(sr, encoding ?? new UTF8Encoding(false));
			for (int num1 = 0; num1 < (wr.Count-0); num1++)
				oSWr.WriteLine(wr[num1]);
			oSWr.Close();
			sr.Close();
		}

		public static void Write(string FileName, string wr, FileShare share=FileShare.None, Encoding encoding = null)
		{
			// Appends one line, creating folder and file first if needed.
			Stream sr = Open(FileName, FileMode.Append, FileAccess.Write, share); // share
			if (sr == null) return;
			StreamWriter oSWr = new StreamWriter(sr, encoding ?? Encoding.UTF8);
			oSWr.WriteLine(wr);
			oSWr.Close();
			sr.Close();
		}
	}
}
