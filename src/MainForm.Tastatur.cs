using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Diagnostics;

#if !_CHEFNOBILE && !_PRINTER && !_SERVERKASSA
#endif

namespace Kassa
{
    public partial class MainForm : Form
    {
        public void ReLoad_from_Stamm(bool bStartThreads)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(ReLoad_from_Stamm), new object[] { bStartThreads });
                return;
            }

            if (bReLoading)
                return;
            bReLoading = true;

            try
            {
                Bereiche = Globals.OffeneBons.getAllBereichNum();
                int nLayoutType = Globals.StammDaten.LayoutType;
                if (nLayoutType == 0 || nLayoutType == 2)
                {
                    if (nLayoutType == 0) // horizontal
                    {
                        if (splitContainerMain.Orientation != Orientation.Horizontal)
                        {
                            splitContainerMain.Orientation = Orientation.Horizontal;
                            splitContainerOben.Orientation = Orientation.Vertical;
                        }
                    }

                    if (nLayoutType == 2) // vertikal
                    {
                        if (splitContainerMain.Orientation != Orientation.Vertical)
                        {
                            splitContainerMain.Orientation = Orientation.Vertical;
                            splitContainerOben.Orientation = Orientation.Horizontal;
                        }
                    }

                    if (splitContainerMain.Panel1.Controls.Count == 0 && splitContainerMain.Panel2.Controls.Count > 0)
                    {
                        foreach (System.Windows.Forms.Control ctr in splitContainerMain.Panel2.Controls)
                            splitContainerMain.Panel1.Controls.Add(ctr);

                        splitContainerMain.Panel2.Controls.Clear();
                        splitContainerMain.Panel1.AllowDrop = false;
                        splitContainerMain.Panel1.DragOver -= new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragOver);
                        splitContainerMain.Panel1.DragDrop -= new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragDrop);
                        splitContainerMain.Panel1.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseDown);
                        splitContainerMain.Panel1.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseMove);
                        splitContainerMain.Panel1.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.Panel_MouseUp);
                        splitContainerMain.Panel1.Paint -= new System.Windows.Forms.PaintEventHandler(this.onPaintTabPages);

                        splitContainerMain.Panel2.AllowDrop = true;
                        splitContainerMain.Panel2.DragOver += new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragOver);
                        splitContainerMain.Panel2.DragDrop += new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragDrop);
                        splitContainerMain.Panel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseDown);
                        splitContainerMain.Panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseMove);
                        splitContainerMain.Panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Panel_MouseUp);
                        splitContainerMain.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaintTabPages);
                    }
                }

                if (nLayoutType == 1)
                {
                    if (splitContainerMain.Orientation != Orientation.Vertical)
                    {
                        splitContainerMain.Orientation = Orientation.Vertical;
                        splitContainerOben.Orientation = Orientation.Horizontal;
                    }

                    if (splitContainerMain.Panel2.Controls.Count == 0 && splitContainerMain.Panel1.Controls.Count > 0)
                    {
                        foreach (System.Windows.Forms.Control ctr in splitContainerMain.Panel1.Controls)
                            splitContainerMain.Panel2.Controls.Add(ctr);

                        splitContainerMain.Panel1.Controls.Clear();
                        splitContainerMain.Panel2.AllowDrop = false;
                        splitContainerMain.Panel2.DragOver -= new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragOver);
                        splitContainerMain.Panel2.DragDrop -= new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragDrop);
                        splitContainerMain.Panel2.MouseDown -= new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseDown);
                        splitContainerMain.Panel2.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseMove);
                        splitContainerMain.Panel2.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.Panel_MouseUp);
                        splitContainerMain.Panel2.Paint -= new System.Windows.Forms.PaintEventHandler(this.onPaintTabPages);

                        splitContainerMain.Panel1.AllowDrop = true;
                        splitContainerMain.Panel1.DragOver += new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragOver);
                        splitContainerMain.Panel1.DragDrop += new System.Windows.Forms.DragEventHandler(this.splitContainerMain_Panel2_DragDrop);
                        splitContainerMain.Panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseDown);
                        splitContainerMain.Panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.splitContainerMain_Panel2_MouseMove);
                        splitContainerMain.Panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Panel_MouseUp);
                        splitContainerMain.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaintTabPages);
                    }
                }

                SwitchTabSeiteVorhanden();

                Display_lbDisplay.Height = Globals.StammDaten.DisplayHoehe;
                Display_butCLR.Height = Globals.StammDaten.DisplayHoehe;

                SizeBonListe(false);

                Globals.StammDaten.TastPreis = Globals.StammDaten.sysTastPreis;
                Globals.StammDaten.TastPluNr = Globals.StammDaten.sysTastPluNr;
                Globals.BonDaten.FileTagEnde = Globals.StammDaten.TagEnde % 24;
                Globals.AbrMachineName = Globals.StammDaten.getStammSystemString(StammSystem.Key.AbrMachineName, false);

                if (bStartThreads)
                    Globals.StartAllThreads(true, "ReLoad_from_Stamm");
            }

            catch (Exception ex)
            {
                Globals.KassaLog.ErrorFormat("MainForm.ReLoad_from_Stamm: {0} {1}\n{2}",
                                             ex.GetType().ToString(),
                                             ex.Message,
                                             ex.StackTrace);
            }
            LoadInaktive();
            RePaint();
            bReLoading = false;
        }

        public void ReLoad_PLU()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(ReLoad_PLU));
                return;
            }

            ReLoad_PLU(true);
        }
        public void ReLoad_PLU(bool bStartThreads)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<bool>(ReLoad_PLU), new object[] { bStartThreads });
                return;
            }

            if (bReLoading)
                return;
            bReLoading = true;

            try
            {
                if (bStartThreads)
                    Globals.StartAllThreads(true, "ReLoad_PLU");
            }

            catch (Exception ex)
            {
                Globals.KassaLog.ErrorFormat("MainForm.ReLoad_PLU: {0} {1}\n{2}",
                                             ex.GetType().ToString(),
                                             ex.Message,
                                             ex.StackTrace);
            }
            LoadInaktive();
            RePaint();
            bReLoading = false;
        }

        void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            bIsKeyDown = false;
            KeyCode = Keys.None;
        }

        public void MainSplitUpDown(bool bUp)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => { MainSplitUpDown(bUp); }));
                return;
            }

            int nLayoutType = Globals.StammDaten.LayoutType;
            if (nLayoutType == 0) // horizontal
                splitContainerMain.SplitterDistance += bUp ? -10 : +10;

            if (nLayoutType == 1) // vertikal
                splitContainerOben.SplitterDistance += bUp ? -10 : +10;

            if (nLayoutType == 2) // vertikal
                splitContainerOben.SplitterDistance += bUp ? -10 : +10;
            
            setSplitterWaagrecht(nLayoutType);
            setSplitterSenkrecht(nLayoutType);

            Globals.StammDaten.Save(StammSystem.strSectionLocal);
            lbBonListe.Invalidate();
            return;
        }

        public void MainSplitLeftRight(bool bLeft)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => { MainSplitLeftRight(bLeft); }));
                return;
            }

            int nLayoutType = Globals.StammDaten.LayoutType;
            if (nLayoutType == 0) // horizontal
                splitContainerOben.SplitterDistance += bLeft ? -10 : +10;

            if (nLayoutType == 1) // vertikal
                splitContainerMain.SplitterDistance += bLeft ? -10 : +10;

            if (nLayoutType == 2) // Layout3
                splitContainerMain.SplitterDistance += bLeft ? -10 : +10;

            setSplitterWaagrecht(nLayoutType);
            setSplitterSenkrecht(nLayoutType);

            Globals.StammDaten.Save(StammSystem.strSectionLocal);
            lbBonListe.Invalidate();
            return;
        }

        void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = false;

            if (Vergleich > DateTime.Now.AddHours(2))
            {
                Globals.KassaLog.Fatal(String.Format("Zeitsprung: SystemZeit Fehler \nAktuell = {0:yyyy-MM-dd HH:mm:ss}\nVergleich = {1:yyyy-MM-dd HH:mm:ss}",
                                                    DateTime.Now, Vergleich));
                MyMessageBox.Show(this, "SystemZeit Fehler\nKorrigieren!");
                Close();
                return;
            }
            else
            {
                Vergleich = DateTime.Now;
            }

            if (SetupDlgIsVisible() && e.Control)
            {
                if (e.KeyCode == Keys.Up ||
                    e.KeyCode == Keys.Down)
                {
                    MainSplitUpDown(e.KeyCode == Keys.Up);
                }
            }

            if (SetupDlgIsVisible() && e.Control)
            {
                if (e.KeyCode == Keys.Left ||
                    e.KeyCode == Keys.Right)
                {
                    MainSplitLeftRight(e.KeyCode == Keys.Left);
                }
            }

            if (SetupDlgIsVisible())
                return;

            bIsKeyDown = true;
            KeyCode = e.KeyCode;

            if (e.Control && e.KeyCode == Keys.M)
            {
                this.PortMonitorShow(PortMonitorTyp.ExtGeraet, 0);
                return;
            }

            if (e.KeyCode == Keys.Escape)
            {
                foreach (System.Windows.Forms.Control parent in panelList)
                {
                    if (parent.Visible)
                    {
                        switchBack();
                        return;
                    }
                }

                if (panelInaktiv.Visible)
                {
                    if ((int)Globals.VersionEnable != 0)
                    {
                        if (!SetDefKellner())
                        {
                            Main_bAktiv = (!Globals.IsPlus() || Main_KellnerNr != 0 || !Globals.StammDaten.KellPflicht) ? true : false;
                            panelInaktiv.Visible = false;
                        }
                        return;
                    }

                    Main_bAktiv = true;
                    return;
                }
            }
            UserControl panel = panelVisible();
            if (panel != null)
            {
                if (panel.GetType() == typeof(panelProg))
                    ((panelProg)panel).panelProg_KeyDown(sender, e);
                return;
            }
            if (e.Shift && e.KeyCode == Keys.Oemplus)
            {
                FunktionsTaste(KEY.ID.MULTIPLY, 0, 0, null, null);
                e.Handled = true;
                return;
            }
            if (e.Control && e.KeyCode == Keys.S)
            {
                DisplayWrite("speichern ...", false, "", true);
                Globals.StammDaten.Save("NoLayout");
                Globals.SaveIni();
                DisplayWrite("", false, "", true);
                e.Handled = true;
                return;
            }
            if (SetupDlgIsVisible())
                return;

            if (!e.Shift && (int)e.KeyCode >= (int)Keys.NumPad0 && (int)e.KeyCode <= (int)Keys.NumPad9)
            {
                FunktionsTaste(KEY.ID.ZIFF, ((int)e.KeyCode) - ((int)Keys.NumPad0) - 1, 0, null, null);
                e.Handled = true;
                return;
            }
            if (!e.Shift && (int)e.KeyCode >= (int)Keys.D0 && (int)e.KeyCode <= (int)Keys.D9)
            {
                FunktionsTaste(KEY.ID.ZIFF, ((int)e.KeyCode) - ((int)Keys.D0) - 1, 0, null, null);
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.OemBackslash)
            {
                if (e.Shift)
                {
                    FunktionsTaste(KEY.ID.ZIFF, 62, 0, null, null);
                }
                else
                {
                    FunktionsTaste(KEY.ID.ZIFF, 60, 0, null, null);
                }
                e.Handled = true;
                return;
            }
            if (e.KeyCode == Keys.D7)
            {
                FunktionsTaste(KEY.ID.ZIFF, 47, 0, null, null);
                e.Handled = true;
                return;
            }

            if (e.KeyCode != Keys.Return)
            {
                if (!e.Control && e.KeyCode == Keys.O && nOut == 0) nOut++;
                else
                if (!e.Control && e.KeyCode == Keys.U && nOut == 1) nOut++;
                else
                if (!e.Control && e.KeyCode == Keys.T && nOut == 2) nOut++;
                else nOut = 0;

                if (nOut == 3)
                {
                    DisplayAdd("T");
                    FunktionsTaste(KEY.ID.ENTER, 0, 0, null, null);
                    e.Handled = true;
                    return;
                }
            }
            if (e.Control && e.KeyCode == Keys.T)
            {
                FunktionsTaste(KEY.ID.BEREICH, 0, 1, null, null);
                e.Handled = true;
                return;
            }
            if (e.Control && e.KeyCode == Keys.X)
            {
                FunktionsTaste(KEY.ID.PROG, 0, 1, null, null);
                e.Handled = true;
                return;
            }
            if (!e.Control && ((int)e.KeyCode >= (int)Keys.A && (int)e.KeyCode <= (int)Keys.Z || e.KeyCode == Keys.Space))
            {
                FunktionsTaste(KEY.ID.ZIFF, ((int)e.KeyCode - (int)Keys.A) + 9, 0, null, null);
                e.Handled = true;
                return;
            }

            KEY.ID id = KEY.IsTillKey(e.KeyCode, e.Control);
            if (id != default(KEY.ID))
            {
                FunktionsTaste(id, 0, 0, null, null);
                e.Handled = true;
                return;
            }
            return;
        }

        void Taste_Click(StammTaste taste)
        {
            if (Vergleich > DateTime.Now.AddHours(2))
            {
                Globals.KassaLog.Fatal(String.Format("Zeitsprung: SystemZeit Fehler \nAktuell = {0:yyyy-MM-dd HH:mm:ss}\nLast = {1:yyyy-MM-dd HH:mm:ss}",
                                                    DateTime.Now, Vergleich));
                if ( taste.KeyID != KEY.ID.ENDE )
                {
                    MyMessageBox.Show(this, "SystemZeit Fehler\nKorrigieren!");
                    Close();
                    return;
                }
            }
            else
            {
                Vergleich = DateTime.Now;
            }

            if (taste == null)
                return;

            if (!IsAktiv(taste) && !Globals.IsPwd(Display) && !Globals.IsProgPwd(Display) && !Globals.IsAbrPwd(Display))   // Taste nicht Aktiv
                return;

            if (!Globals.IsPwd(Display))
                if (this.Main_bZiffMode == false)
                    if (taste.NUR_CHEF_BEDIENER)
                        if (Main_Kellner == null || !Main_Kellner.KB_OBER)
                        {
                            DisplayWrite("Keine Berechtigung", false, "", true);
                            PlayErr();
                            return;
                        }

            if (FunktionsTaste(taste.KeyID, taste.Value, taste.Mode, taste, null))
            {
                Play(taste);
            }
            else
            {
                PlayErr();
            }
        }
    }
}
