/*
 * Reads and writes sections of an INI text file, and converts the public fields of a settings
 * object to and from a string dictionary. MakeDict turns an object into name/text pairs, Save
 * writes such a dictionary as one section, Read fills only keys the dictionary already holds, and
 * ParseDict puts the values back into the fields. Passing MakeDict's result to Read therefore lets
 * fields missing from the file keep their current values. Section headers are compared ignoring
 * case; keys are compared by the dictionary's own comparer after trimming.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;

namespace Kassa
{
    class IniFile
    {
        /// <summary>
        /// Puts the INI file beside the executable with the same base name. Under the debugger host
        /// the path ends in ".vshost.exe", so "dir\Kassa.vshost.exe" is cut at ".vshost" to
        /// "dir\Kassa.exe" and becomes "dir\Kassa.ini".
        /// </summary>
        public static string getFileName()
        {
            string file = System.Windows.Forms.Application.ExecutablePath;
            int debugPos = file.IndexOf(".vshost");
            if (debugPos > 0)
            {
                file = file.Substring(0, debugPos) + ".exe";
            }
            file = Path.Combine(System.IO.Path.GetDirectoryName(file), System.IO.Path.GetFileNameWithoutExtension(file)) + ".ini";
            return file;
        }
        /// <summary>
        /// Matches by substring, ignoring case. Any line holding "[" counts if its upper-case form
        /// contains the name, so "Kasse" is also found in "[Kasse2]" or in a value line such as
        /// "Info = [Kasse]".
        /// </summary>
        public static bool Exist(string strIniFile, string Section)
        {
            List<string> l = SafeReadWrite.Read(strIniFile, System.Text.Encoding.UTF8);
            
            foreach (string strLine in l)
            {
                if (strLine.Contains("["))
                {
                    if (strLine.ToUpper().Contains(Section.ToUpper()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static Dictionary<string, string> Read(string strIniFile, string Section, Dictionary<string, string> val)
        {
            // Accepts the name with or without brackets: "Kasse" becomes "[Kasse]". The prefix
            // test at each header also accepts text after the closing bracket.
            if (!Section.StartsWith("["))
            {
                Section = "[" + Section + "]";
            }
            List<string> l = SafeReadWrite.Read(strIniFile, System.Text.Encoding.UTF8);
            bool match = false;
            foreach (string strLine in l)
            {
                if (strLine.StartsWith("["))
                {
                    // A header line (one that starts with "[") ends the current section; a value
                    // line such as "Text = [x]" does not.
                    match = false;
                    if (strLine.StartsWith(Section, StringComparison.InvariantCultureIgnoreCase))
                    {
                        match = true;
                        continue;
                    }
                }
                if (match)
                {
                    // Only the first "=" splits key and value: "Pfad = a=b" yields "a=b".
                    string[] value = strLine.Split("=".ToCharArray(), 2);
                    if (value.Length >= 2)
                    {
                        // Only keys the caller put into val are filled, and other keys in the file
                        // are dropped. A key listed twice ends with its last value. Both sides are
                        // trimmed, so "Name  =  Wert " stores "Wert" under "Name".
                        if (match && val.ContainsKey(value[0].Trim()))
                        {
                            val[value[0].Trim()] = value[1].Trim();
                        }
                    }
                }
            }
            // Returns the same dictionary, updated in place. If the section is absent, it comes
            // back unchanged.
            return val;
        }
        /// <summary>
        /// Rewrites the file in place. Lines outside the section keep their order, the body of
        /// every header matching Section is replaced by val's entries, and a missing section is
        /// appended at the end. Section is expected without brackets, since brackets are always
        /// added here.
        /// </summary>
        public static void Save(string strIniFile, string Section, Dictionary<string, string> val)
        {
            try
            {
                List<string> l = new List<string>();
                bool gefunden = false;
                // FileShare.None keeps other handles off the file between reading and rewriting.
                // If Open returns null, nothing is written and the call returns without error.
                Stream fileStream = SafeReadWrite.Open(strIniFile, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
                if (fileStream != null)
                {
                    StreamReader streamReader = new StreamReader(fileStream, new UTF8Encoding(false));
                    bool write = false;

                    string strLine = String.Empty;
                    while ((strLine = streamReader.ReadLine()) != null)
                    {
                        if (strLine.StartsWith("["))
                        {
                            write = false;
                            // The whole header must match, as in Read, so "Kasse" leaves a section
                            // "[Kasse2]" alone.
                            if (strLine.StartsWith("[" + Section + "]", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // write stays true until the next header, so the loop skips the
                                // section's old lines. The header is kept, and the new key lines
                                // follow it in the dictionary's enumeration order.
                                write = true;
                                l.Add(strLine);
                                foreach (KeyValuePair<string, string> p in val)
                                {
                                    l.Add(p.Key + " = " + p.Value);
                                }
                                gefunden = true;
                                continue;
                            }
                        }
                        if (!write)
                        {
                            l.Add(strLine);
                        }
                    }
                    // Reading has consumed the stream; rewinding lets the writer overwrite the
                    // file from its first byte.
                    fileStream.Seek(0, SeekOrigin.Begin);

                    StreamWriter streamWriter = new StreamWriter(fileStream, new UTF8Encoding(false));
                    for (int i = 0; i < l.Count; i++)
                    {
                        streamWriter.WriteLine(l[i]);
                    }
                    if (!gefunden)
                    {
                        streamWriter.WriteLine();
                        streamWriter.WriteLine("[" + Section + "]");
                        foreach (KeyValuePair<string, string> p in val)
                        {
                            streamWriter.WriteLine(p.Key + " = " + p.Value);
                        }
                    }
                    // Flush must come before SetLength so that Position counts every written byte.
                    // Cutting the length there drops leftover bytes when the new content is
                    // shorter, e.g. 300 bytes written over 500 leaves no 200-byte tail.
                    streamWriter.Flush();
                    fileStream.SetLength(fileStream.Position);
                    fileStream.Close();
                }

            }
            catch (Exception ex)
            {
                // The rethrown exception names the file and section and keeps the original as
                // InnerException.
                throw new Exception(string.Format("IniFile Save({0},{1}) {2}", strIniFile, Section, ex.Message), ex);
            }
        }
        /// <summary>
        /// Collects every public field, static ones included, as name to text. A color is stored as
        /// Color.Name: a known name such as "Red", or eight hex ARGB digits such as "ff0000ff" for
        /// other colors. ParseDict reads both forms. A null value is stored as an empty string.
        /// </summary>
        public static Dictionary<string, string> MakeDict(object Vars)
        {
            Dictionary<string, string> l = new Dictionary<string, string>();

            FieldInfo[] fis = Vars.GetType().GetFields();
            foreach (FieldInfo fi in fis)
            {
                if (fi.IsPublic)
                {
                    object o = fi.GetValue(Vars);
                    if (fi.FieldType == typeof(Color))
                    {
                        Color c = (Color)o;
                        l.Add(fi.Name, c.Name);
                    }
                    else
                    {
                        l.Add(fi.Name, (o == null ? string.Empty : o).ToString());
                    }
                }
            }
            return l;
        }
        /// <summary>
        /// Writes values back into public fields of type string, int, long, bool or Color. Fields
        /// of other types, and fields without a key, stay unchanged. Because Vars is an object, a
        /// struct passed in is changed only inside its box, so callers must use the returned
        /// object.
        /// </summary>
        public static object ParseDict(Dictionary<string, string> dict, object Vars)
        {
            FieldInfo[] fis = Vars.GetType().GetFields();
            foreach (FieldInfo fi in fis)
            {
                if (fi.IsPublic)
                {
                    if (dict.ContainsKey(fi.Name))
                    {
                        string val = dict[fi.Name];
                        if (fi.FieldType == typeof(String))
                        {
                            fi.SetValue(Vars, val);
                        }
                        else if (fi.FieldType == typeof(int))
                        {
                            int i = 0;
                            // An int or long value that does not parse leaves the field's previous
                            // value.
                            if (int.TryParse(val, out i))
                            {
                                fi.SetValue(Vars, i);
                            }
                        }
                        else if (fi.FieldType == typeof(long))
                        {
                            long i = 0;
                            if (long.TryParse(val, out i))
                            {
                                fi.SetValue(Vars, i);
                            }
                        }
                        else if (fi.FieldType == typeof(Boolean))
                        {
                            // Only the exact text "True", which bool.ToString produces, sets true.
                            // "true", "1" or an empty value all set false.
                            fi.SetValue(Vars, (val == "True"));
                        }
                        else if (fi.FieldType == typeof(Color))
                        {
                            Color r = Color.FromArgb(0, 0, 0, 0);
                            int argb = 0;
                            // Hex form from Color.Name. Parsing into int treats the top digit as
                            // the sign, so "ff0000ff" gives 0xFF0000FF, and FromArgb yields A=255,
                            // R=0, G=0, B=255.
                            if (val.Length == 8 && int.TryParse(val, System.Globalization.NumberStyles.HexNumber, new CultureInfo("en-US").NumberFormat, out argb))
                            {
                                fi.SetValue(Vars, Color.FromArgb(argb));
                            }
                            else if(val.Contains("A=") && val.Length > 14)
                            {
                                // Color.ToString of an unnamed color, "Color [A=255, R=10, G=20,
                                // B=30]", loses "Color [" and the final "]" and splits into four
                                // items. The A item matches no test, so alpha is ignored and
                                // FromArgb(R, G, B) makes the color opaque. A component that fails
                                // to parse becomes 0, and one outside 0–255 makes FromArgb throw.
                                string[] items = val.Substring(7, val.Length - 8).Split(",".ToCharArray());
                                if (items.Length >= 3)
                                {
                                    int R = 0;
                                    int G = 0;
                                    int B = 0;
                                   
                                    for (int i = 0; i < items.Length; i++)
                                    {
                                        if (items[i].Contains("R="))
                                        {
                                            int.TryParse(items[i].Substring(items[i].IndexOf('=') + 1), out R);
                                        }
                                        else if (items[i].Contains("G="))
                                        {
                                            int.TryParse(items[i].Substring(items[i].IndexOf('=') + 1), out G);
                                        }
                                        else if (items[i].Contains("B="))
                                        {
                                            int.TryParse(items[i].Substring(items[i].IndexOf('=') + 1), out B);
                                        }
                                    }
                                    fi.SetValue(Vars, Color.FromArgb(R,G,B));
                                }
                            }
                            else
                            {
                                // Named form, plain or wrapped by Color.ToString: "Color [Red]" is
                                // unwrapped to "Red" before FromName.
                                while (val.StartsWith("Color ["))
                                {
                                    val = val.Substring("Color [".Length, val.Length - "Color [".Length - 1);
                                }
                                fi.SetValue(Vars, Color.FromName(val));
                            }
                        }
                    }
                }
            }
            return Vars;
        }
    }
}
