/*
 * Answers every non-client hit test on the tab page with HTTRANSPARENT, so Windows sends its mouse
 * input to the window underneath in the same thread.
 */
using System;
using System.Windows.Forms;

namespace Kassa
{
    public class MyTabPage : TabPage
    {
        private const int WM_NCHITTEST = 0x84;
        private const int HT_CLIENT = 0x01;
        private const int HT_CAPTION = 0x02;
        private const int HTTRANSPARENT = (-1);

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_NCHITTEST)
            {
                m.Result = (IntPtr)(HTTRANSPARENT);
            }
        }
    }
}
