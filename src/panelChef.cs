using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// Management panel of the head waiter, shown full window by MainForm.switchPanel("panelChef");
    /// its button returns to the sales screen.
    /// </summary>
    public class panelChef : UserControl
    {
        public panelChef()
        {
            BackColor = Color.Cornsilk;
            Button butZurueck = new Button() { Text = "Zurück", Size = new Size(160, 60), Location = new Point(10, 10), Font = new Font("Microsoft Sans Serif", 14F) };
            butZurueck.Click += (s, e) => (ParentForm as MainForm)?.switchBack();
            Controls.Add(butZurueck);
        }
    }
}
