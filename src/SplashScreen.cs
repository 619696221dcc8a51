using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Start window shown while the program looks for and loads the master data. It lives on the
    /// start thread; each text change is painted at once, since no message loop runs yet.
    /// MainForm_Shown closes it.
    /// </summary>
    public static class SplashScreen
    {
        private static Form splash;
        private static Label lbText;
        private static LogFormat logDelegate;

        public static void ShowSplash(LogFormat log)
        {
            logDelegate = log;
            try
            {
                splash = new Form()
                {
                    FormBorderStyle = FormBorderStyle.None,
                    StartPosition = FormStartPosition.CenterScreen,
                    ShowInTaskbar = false,
                    TopMost = true,
                    BackColor = Color.Cornsilk,
                    Size = new Size(480, 200),
                };
                splash.Controls.Add(new Label() { Text = "Kassa", Dock = DockStyle.Top, Height = 70, Font = new Font("Microsoft Sans Serif", 28F, FontStyle.Bold), TextAlign = ContentAlignment.MiddleCenter });
                lbText = new Label() { Dock = DockStyle.Fill, Font = new Font("Microsoft Sans Serif", 12F), TextAlign = ContentAlignment.MiddleCenter };
                splash.Controls.Add(lbText);
                lbText.BringToFront();
                splash.Show();
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                splash = null;
                logDelegate?.Invoke("SplashScreen: {0}", ex.Message);
            }
        }

        public static void ShowLoadText(string strText)
        {
            if (splash == null || splash.IsDisposed)
                return;
            lbText.Text = strText;
            splash.Refresh();
            Application.DoEvents();
        }

        /// <summary>
        /// bHide true hides the window, so that a dialog of the start is not covered; false shows it
        /// again.
        /// </summary>
        public static void Hide(bool bHide)
        {
            if (splash == null || splash.IsDisposed)
                return;
            splash.Visible = !bHide;
            Application.DoEvents();
        }

        public static void CloseForm()
        {
            if (splash == null)
                return;
            try
            {
                if (!splash.IsDisposed)
                    splash.Close();
            }
            catch (Exception ex)
            {
                logDelegate?.Invoke("SplashScreen: {0}", ex.Message);
            }
            splash = null;
        }

        public static bool IsVisible()
        {
            return splash != null && !splash.IsDisposed && splash.Visible;
        }
    }
}
