/*
 * Starts, stops or toggles an on-screen keyboard chosen by the setting
 * Globals.StammDaten.OnScreen. An empty setting uses the Osklib library, the text "OSK" (any case)
 * uses osk.exe from the Windows system folder, and any other value is treated as the path of a
 * keyboard program. That program's running instances are found by its file name without extension,
 * so "C:\Tools\kbd.exe" matches processes named "kbd". Every path through the three methods
 * returns false, and any exception is caught and logged instead of reaching the caller.
 */
using System.Diagnostics;
using System.IO;

namespace Kassa
{
    public static class OnScreenKeyboard
    {
        /// <summary>
        /// For a custom program, all running instances are killed before a new one is started, so
        /// only one copy runs afterwards. If the configured file does not exist, the method still
        /// kills the old instances and then returns without starting anything.
        /// </summary>
        public static bool Show()
        {
            Process[] processes=null;
            try
            {
                string strOSK=Globals.StammDaten.OnScreen;
                if(string.IsNullOrEmpty(strOSK))
                {
                    Osklib.OnScreenKeyboard.Show();
                    return false;
                }
                if(strOSK.Equals("OSK", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    // The system keyboard is started without looking for an instance that is
                    // already running.
                    Process.Start(new ProcessStartInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System)+"\\osk.exe"));
                    return false;
                }
                processes=Process.GetProcessesByName(Path.GetFileNameWithoutExtension(strOSK));
                for (int i = 0; i < (processes!=null?processes.Length:0) ; i++)
                {
                    processes[i].Kill();
                }
                if (!File.Exists(strOSK))
                    return false;
                Process.Start(strOSK);
            }
            catch(System.Exception ex)
            {
                Globals.KassaLog.Error("OnScreenKeyboard:Show "+ex.Message);
            }
            return false;
        }
        public static bool Close()
        {
            Process[] processes=null;
            try
            {
                string strOSK=Globals.StammDaten.OnScreen;
                if(string.IsNullOrEmpty(strOSK))
                {
                    Osklib.OnScreenKeyboard.Close();
                    return false;
                }
                if(strOSK.Equals("OSK", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    // The system keyboard's process is named "osk", which matches the osk.exe
                    // started by Show.
                    processes=Process.GetProcessesByName("osk");
                }
                else
                {
                    processes=Process.GetProcessesByName(Path.GetFileNameWithoutExtension(strOSK));
                }
                for (int i = 0; i < (processes!=null?processes.Length:0); i++)
                {
                    processes[i].Kill();
                }
            }
            catch(System.Exception ex)
            {
                Globals.KassaLog.Error("OnScreenKeyboard:Close "+ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Looks up running instances by the same name rules as Close. If any exist, all of them
        /// are killed; otherwise Show is called, which reads the setting again and starts the
        /// keyboard.
        /// </summary>
        public static bool Toggle()
        {
            Process[] processes=null;
            try
            {
                string strOSK=Globals.StammDaten.OnScreen;
                if(string.IsNullOrEmpty(strOSK))
                {
                    if (Osklib.OnScreenKeyboard.IsOpened())
                    {
                        Osklib.OnScreenKeyboard.Close();
                    }
                    else
                    {
                        Osklib.OnScreenKeyboard.Show();
                    }
                    return false;
                }
                if(strOSK.Equals("OSK", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    processes=Process.GetProcessesByName("osk");
                }
                else
                {
                    processes=Process.GetProcessesByName(Path.GetFileNameWithoutExtension(strOSK));
                }
                if(processes.Length != 0)
                {
                    for (int i = 0; i < (processes!=null?processes.Length:0); i++)
                    {
                        processes[i].Kill();
                    }
                }
                else
                {
                    Show();
                }
            }
            catch(System.Exception ex)
            {
                Globals.KassaLog.Error("OnScreenKeyboard:Close "+ex.Message);
            }
            return false;
        }
    }
}
