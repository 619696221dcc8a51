using System;
using System.Windows.Forms;

namespace Kassa
{
    /// <summary>
    /// The main window's side of the key setup dialog (DlgSetup): opening it, the move mode of
    /// its key tab, and the callbacks through which it redraws the main window.
    /// </summary>
    public partial class MainForm : Form
    {
        public DlgSetup SetupDlg;

        public bool SetupDlgIsVisible()
        {
            return SetupDlg != null && !SetupDlg.IsDisposed && SetupDlg.Visible;
        }

        /// <summary>
        /// How a key dragged in the main window moves while the setup is open: in the grid
        /// (Raster), freely (Frei) or not at all.
        /// </summary>
        private TastMove SetupDlgMoveTyp()
        {
            if (!SetupDlgIsVisible())
                return TastMove.FIXED;
            if (SetupDlg.Taste_isRaster())
                return TastMove.RASTER;
            if (SetupDlg.Taste_isFrei())
                return TastMove.FREI;
            return TastMove.FIXED;
        }

        /// <summary>
        /// Opens the modeless key setup; an open one is brought to the front. Closing disposes
        /// it, so each call creates a new one.
        /// </summary>
        public void SetupDlgShow()
        {
            if (SetupDlgIsVisible())
            {
                SetupDlg.Activate();
                return;
            }
            SetupDlg = new DlgSetup();
            SetupDlg.mainForm = this;
            SetupDlg.nSeite = m_nAktuelleSeite;
            SetupDlg.SetupFertig = SetupFertigCallback;
            SetupDlg.SetupSaveSeite = SetupSeiteSaveCallback;
            SetupDlg.SetupToProg = ProgAusSetup;
            SetupDlg.FormClosed += (s, e) =>
            {
                SetupDlg = null;
                ReLoad_from_Stamm(false);
            };
            SetupDlg.Show(this);
        }

        /// <summary>
        /// The setup changed the master data in memory (bEnde false) or has saved and reloaded it
        /// (bEnde true): the main window is built again from the master data.
        /// </summary>
        public void SetupFertigCallback(bool bEnde = true)
        {
            ReLoad_from_Stamm(false);
        }

        /// <summary>
        /// Shows key page nSeite (0-based) in the main window.
        /// </summary>
        public void SetupSeiteSaveCallback(int nSeite)
        {
            if (nSeite < 0)
                nSeite = 0;
            m_nAktuelleSeiteLast = m_nAktuelleSeite;
            m_nAktuelleSeite = m_nAktuelleSeiteSetup = nSeite;
            if (Globals.StammDaten.LayoutType == 1)
                splitContainerMain.Panel1.Invalidate(false);
            else
                splitContainerMain.Panel2.Invalidate(false);
        }
    }
}
