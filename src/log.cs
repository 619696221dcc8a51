/*
 * Writes log entries to a file beside the executable and serves as the implementation of the
 * ILogger interface it declares. Each entry goes through writeLog, which rotates the file once it
 * exceeds maxSize, writes a CSV header into a new file when one is set, and formats the entry as a
 * semicolon-separated CSV line or as tab-separated text. Level-based calls are filtered against
 * MaxLevel; the prefix overload of write is not. Failures inside writeLog are swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Hobex.ECR.Terminal.Logger;

namespace Kassa
{
    public class log : ILogger
    {
        public string strLogFile;
        /// <summary>
        /// When non-empty, switches entries to CSV form and becomes the first line of every new or
        /// rotated file.
        /// </summary>
        public string strCSVHead = "";
        /// <summary>
        /// Single character written after the prefix in each entry.
        /// </summary>
        public char cService = ' ';
        /// <summary>
        /// Limit in bytes, 100 MiB (104,857,600); a larger file is rotated before the next entry.
        /// </summary>
        public long maxSize = 1024 * 1024 * 100;
        // Stufen von 0 bis 6
        public enum level
        {
            // 0
            ALLWAYS=0,
            // 1
            FATAL=1,
            // 2
            ERROR,
            // 3
            WARN,
            // 4
            INFO,
            // 5
            DEBUG,
            // 6
            ALL
        }

        /// <summary>
        /// With WARN (3), entries at ALLWAYS, FATAL, ERROR and WARN are written, and INFO and DEBUG
        /// are dropped.
        /// </summary>
        private level MaxLevel = level.ALL; // must be smaller or equal before writing to logfile

        /// <summary>
        /// The ".vshost" trimming matches the INI path's, so "Kassa.vshost.exe" logs to
        /// "Kassa.log".
        /// </summary>
        public log()
        {
            // dafault Name = Assembly/Compile-Path + Assembly-Name + .log
            string mod = System.Windows.Forms.Application.ExecutablePath;
            int debugPos = mod.IndexOf(".vshost");
            if (debugPos > 0)
            {
                mod = mod.Substring(0, debugPos) + ".exe";
            }
            strLogFile = System.IO.Path.Combine(Path.GetDirectoryName(mod), Path.GetFileNameWithoutExtension(mod)) + ".log";
        }

        /// <summary>
        /// Keeps the folder and replaces the name, adding ".log", so "Druck" gives "Druck.log"
        /// beside the old file.
        /// </summary>
        public void setName(string Name)
        {
            strLogFile = System.IO.Path.Combine(Path.GetDirectoryName(strLogFile), Name) + ".log";
        }

        public level getLevel()
        {
            return MaxLevel;
        }

        public void setLevel(level l)
        {
            MaxLevel = l;
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive and also accepts a number, so "WARN" and "3" both set
        /// WARN. On failure the level is unchanged, and the error entry itself passes through the
        /// current filter.
        /// </summary>
        public void setLevel(string strLevel)
        {
            try
            {
                level lev = (level)System.Enum.Parse(typeof(level), strLevel);
                MaxLevel = lev;
            }
            catch (Exception ex)
            {
                write(level.ERROR, "ungültiges LOG-Level: '{1}' - {0}", ex.Message, strLevel);
            }
        }

        public void writeLog(string pre, string str)
        {
            // An empty prefix becomes one space so its column is never empty.
            if (pre == null || pre.Length == 0)
            {
                pre = " ";
            }
            try
            {
                bool append = false;
                if (File.Exists(strLogFile))
                {
                    var fi = new FileInfo(strLogFile);
                    // Only one backup is kept: an older name_1.log is deleted before the move, and
                    // append stays false so the header is written again.
                    if (fi.Length > maxSize)
                    {
                        string backupname = System.IO.Path.Combine(Path.GetDirectoryName(strLogFile), System.IO.Path.GetFileNameWithoutExtension(strLogFile) + "_1.log");
                        if (File.Exists(backupname))
                        {
                            File.Delete(backupname);
                        }
                        File.Move(strLogFile, backupname);
                    }
                    else
                    {
                        append = true;
                    }
                }
                else
                {
                    // A missing file is created empty first, and append stays false, so a CSV
                    // header comes before the first entry.
                    File.Create(strLogFile).Close();

                }
                if (!append && strCSVHead.Length > 0)
                {
                    SafeReadWrite.Write(strLogFile, strCSVHead, System.IO.FileShare.Read);
                }
                string csv = "";
                if (strCSVHead.Length > 0)
                {
                    // CSV layout: prefix;service char;local time in the sortable "s" pattern
                    // (yyyy-MM-ddTHH:mm:ss);text.
                    csv = string.Format("{0};{1};{2:s};{3}", pre, cService, DateTime.Now, str);
                }
                else if (str.Length > 0)
                {
                    // Text layout: the first line carries prefix, service char and time. Each
                    // further line of str starts on a new line, padded with spaces to the widths
                    // of the machine name and the prefix and followed by the same tab gap, so it
                    // lines up under the first line's text. An empty str writes only the machine
                    // name.
                    string format = "\n{0," + System.Environment.MachineName.Length + "}  {1," + pre.Length + "}\t                     \t{2}";
                    string[] lines = str.Split('\n');
                    csv = string.Format("{0}\t{1}  {2:s}\t{3}", pre, cService, DateTime.Now, lines[0]);
                    for (int i = 1; i < lines.Length; i++)
                    {
                        csv += string.Format(format, ' ', ' ', lines[i]);
                    }
                }
                // The machine name and two spaces lead each entry, in CSV form too.
                SafeReadWrite.Write(strLogFile, System.Environment.MachineName + "  " + csv, System.IO.FileShare.Read);
            }
            catch (Exception)
            {
            }
        }

        public void write(level l, string str)
        {
            if (l <= MaxLevel)
            {
                writeLog("", str);
            }
        }
        public void write(level l, string strFormat, params object[] args)
        {
            // Formatting happens before the level check, so a malformed format string throws even
            // when the level is filtered out.
            string str = string.Format(strFormat, args);
            if (l <= MaxLevel)
            {
                writeLog("", str);
            }
        }
        public void write(string pre, string strFormat, params object[] args)
        {
            // Prefixed entries skip the level filter.
            string line = String.Format(strFormat, args);
            writeLog(pre, line);
        }

        #region impl. ILogger
        /// <summary>
        /// The ILogger members map onto the levels of the same name. The overloads taking an
        /// Exception keep only its Message.
        /// </summary>
        public void Debug(object str)
        {
            write(log.level.DEBUG, str.ToString());
        }

        public void Debug(object str, Exception ex)
        {
            write(log.level.DEBUG, str.ToString() + " " + ex.Message);
        }

        public void DebugFormat(string str, params object[] args)
        {
            write(log.level.DEBUG, str, args);
        }

        public void DebugFormat(IFormatProvider provider, string str, params object[] args)
        {
            // The provider is ignored; string.Format uses the current culture.
            write(log.level.DEBUG, str, args);
        }

        public void DebugFormat(string str, object arg0)
        {
            write(log.level.DEBUG, str, arg0);
        }

        public void DebugFormat(string str, object arg0, object arg1)
        {
            write(log.level.DEBUG, str, arg0, arg1);
        }

        public void DebugFormat(string str, object arg0, object arg1, object arg2)
        {
            write(log.level.DEBUG, str, arg0, arg1, arg2);
        }

        public void Fatal(object str)
        {
            write(log.level.FATAL, str.ToString());
        }

        public void Fatal(object str, Exception ex)
        {
            write(log.level.FATAL, str.ToString() + " " + ex.Message);
        }

        public void FatalFormat(string str, params object[] args)
        {
            write(log.level.FATAL, str, args);
        }

        public void FatalFormat(IFormatProvider provider, string str, params object[] args)
        {
            write(log.level.FATAL, str, args);
        }

        public void FatalFormat(string str, object arg0)
        {
            write(log.level.FATAL, str, arg0);
        }

        public void FatalFormat(string str, object arg0, object arg1)
        {
            write(log.level.FATAL, str, arg0, arg1);
        }

        public void FatalFormat(string str, object arg0, object arg1, object arg2)
        {
            write(log.level.FATAL, str, arg0, arg1, arg2);
        }

        public void Error(object str)
        {
            write(log.level.ERROR, str.ToString());
        }

        public void Error(object str, Exception ex)
        {
            write(log.level.ERROR, str.ToString() + " " + ex.Message);
        }

        public void ErrorFormat(string str, params object[] args)
        {
            write(log.level.ERROR, str, args);
        }

        public void ErrorFormat(IFormatProvider provider, string str, params object[] args)
        {
            write(log.level.ERROR, str, args);
        }

        public void ErrorFormat(string str, object arg0)
        {
            write(log.level.ERROR, str, arg0);
        }

        public void ErrorFormat(string str, object arg0, object arg1)
        {
            write(log.level.ERROR, str, arg0, arg1);
        }

        public void ErrorFormat(string str, object arg0, object arg1, object arg2)
        {
            write(log.level.ERROR, str, arg0, arg1, arg2);
        }

        public void Info(object str)
        {
            write(log.level.INFO, str.ToString());
        }

        public void Info(object str, Exception ex)
        {
            write(log.level.INFO, str.ToString() + " " + ex.Message);
        }

        public void InfoFormat(string str, params object[] args)
        {
            write(log.level.INFO, str, args);
        }

        public void InfoFormat(IFormatProvider provider, string str, params object[] args)
        {
            write(log.level.INFO, str, args);
        }

        public void InfoFormat(string str, object arg0)
        {
            write(log.level.INFO, str, arg0);
        }

        public void InfoFormat(string str, object arg0, object arg1)
        {
            write(log.level.INFO, str, arg0, arg1);
        }

        public void InfoFormat(string str, object arg0, object arg1, object arg2)
        {
            write(log.level.INFO, str, arg0, arg1, arg2);
        }

        public void Warn(object str)
        {
            write(log.level.WARN, str.ToString());
        }

        public void Warn(object str, Exception ex)
        {
            write(log.level.WARN, str.ToString() + " " + ex.Message);
        }

        public void WarnFormat(string str, params object[] args)
        {
            write(log.level.WARN, str, args);
        }

        public void WarnFormat(IFormatProvider provider, string str, params object[] args)
        {
            write(log.level.WARN, str, args);
        }

        public void WarnFormat(string str, object arg0)
        {
            write(log.level.WARN, str, arg0);
        }

        public void WarnFormat(string str, object arg0, object arg1)
        {
            write(log.level.WARN, str, arg0, arg1);
        }

        public void WarnFormat(string str, object arg0, object arg1, object arg2)
        {
            write(log.level.WARN, str, arg0, arg1, arg2);
        }
        #endregion
    }
}
