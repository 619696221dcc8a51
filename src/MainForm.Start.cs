/*
 * Builds and wires the main register window and the fixed button grid in the right panel of
 * splitContainerOben. The constructor loads the master data, creates three hidden full-form panels
 * and hooks file watchers and serial devices to handlers. Load restores the window geometry, and
 * Shown starts a one-second repaint timer and the background threads. ButArrayRect cuts the button
 * area out of a panel, and PointInBut maps a point to a key number; the mouse, drag and drop
 * handlers use that number to fire a key, report it to setup or move it. Splitter positions are
 * stored as percentages and converted against the form size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using System.IO;
using System.Net.NetworkInformation;
using System.Management;

using System.Drawing.Printing;
using System.Linq;
using System.Drawing.Drawing2D;

namespace Kassa
{
  public partial class MainForm : Form
  {
    public int Main_KellnerNr
    {
      // Reports 0 whenever Main_Kellner is null, even if a number was stored earlier; the setter
      // stores any value without checking Main_Kellner.
      get
      {
        if (Main_Kellner == null)
          return 0;
        return _Main_KellnerNr;
      }
      set
      {
        _Main_KellnerNr = value;
      }
    }

    /// <summary>
    /// One BereichBed list per area, sized by Stamm.MAXBEREICH; the array slots start as null until
    /// filled elsewhere.
    /// </summary>
    public List<BereichBed>[] Bereiche = new List<BereichBed>[Stamm.MAXBEREICH];
    private int tasteNrContext = -1;
    public string Main_strPreisEbene = "";
    public bool Main_bAktiv
    {
      get
      {
        return _Main_bAktiv;
      }
      // Without Plus the value is ignored: the form stays active, the lock panel is hidden and the
      // external screen is closed. With Plus, the external screen is created on first use and is
      // cleared and shown on every set. The lock panel is only shown when SperrSchirm is on and
      // the value is false.
      set
      {
        // Logs only real transitions, so repeated sets with the same value leave no log entry.
        if (_Main_bAktiv != value)
        {
          Globals.AktivLog.Write("", "", "Main", value ? "Aktiv" : "Sperren");
        }
        if (!Globals.IsPlus())
        {
          _Main_bAktiv = true;
          panelInaktiv.Visible = false;
          if (extScreen != null)
            extScreen.Close();
          return;
        }
        _Main_bAktiv = value;
        if (extScreen == null)
        {
          extScreen = new ExtScreen();
        }
        extScreen.Clear(true);
        extScreen.ShowScreen(true);
        if (Globals.StammDaten.SperrSchirm)
        {
          // The panel is visible exactly when it is about to flip: value true with the panel
          // visible means hiding, and value false with it hidden means showing.
          if (value == panelInaktiv.Visible)
            Globals.AktivLog.Write("Main", "", "SperrSchirm", value ? "Aus" : "Zeigen");
          if (!value)
          {
            // Docked to fill and brought to the front, so the whole form is covered while it is
            // locked.
            panelInaktiv.Dock = DockStyle.Fill;
            panelInaktiv.Visible = true;
            panelInaktiv.BringToFront();
          }
          else
          {
            panelInaktiv.Visible = false;
          }
        }
        else
        {
          panelInaktiv.Visible = false;
        }
      }
    }
    public Bereich Main_bereich = new Bereich();
    /// <summary>
    /// Starts as Minimized; Load and Shown overwrite it with the real state.
    /// </summary>
    private FormWindowState LastWindowState = FormWindowState.Minimized;

    /// <summary>
    /// Key number under the mouse at the previous move, or -1 for none, so the panel repaints only
    /// when the hovered key changes.
    /// </summary>
    int nLastBut = -1;
    string Display_Text = "";
    string Display_TextRight = "";
    string Display_Text2left = "";
    string Display_Text2right = "";
    /// <summary>
    /// Drags a key only in RASTER move mode, once the mouse is at least 10 pixels from the
    /// MouseDown point stored in Mouse_X and Mouse_Y. The dragged object is a copy of the key.
    /// </summary>
    private void DragButton(MouseEventArgs e, StammTaste orig)
    {
      if (SetupDlgMoveTyp() != TastMove.RASTER)
        return;

      int dx = e.X - Mouse_X;
      int dy = e.Y - Mouse_Y;
      // Squared distance against 100: dx 6, dy 7 gives 85 and is ignored; dx 6, dy 8 gives 100 and
      // starts the drag.
      if ((dx * dx + dy * dy) < 100)
        return;

      StammTaste newOrig = new StammTaste();
      if (orig == null || !orig.Exist)
        return;
      newOrig.Copy(orig, true);
      // Without Ctrl the source slot is emptied to a non-existent 1x1 key at 0,0, so the drag acts
      // as a move; with Ctrl the source stays and the drop is a copy.
      if (!Control.ModifierKeys.HasFlag(Keys.Control))
      {
        orig.Exist = false;
        orig.Enable = false;
        orig.PosX = 0;
        orig.PosY = 0;
        orig.SizeX = 1;
        orig.SizeY = 1;
      }

      DoDragDrop(newOrig, DragDropEffects.Copy);
    }
    /// <summary>
    /// Finds the target slot with bCnv false, so empty and disabled slots can receive the drop.
    /// </summary>
    private void DropButton(Point pt, StammSeite seite, Rectangle butArrayRect, DragEventArgs e)
    {
      Rectangle butRect;
      StammTaste taste;

      int nNr = PointInBut(butArrayRect, pt, seite, false, out butRect, out taste);
      if (nNr < 0)
        return;

      // An empty slot has no key object yet; this lookup passes true as its third argument, unlike
      // the lookups in PointInBut.
      if (taste == null)
        taste = Globals.StammDaten.getStammTaste(nNr, seite == null, true);

      bool bDo = false;

      // Each supported data type is checked in turn, and a later match overwrites an earlier one.
      // A PLU sets Mode 0 with text takeover, a Sparte Mode 1 and a Beilage Mode 2, each as KeyID
      // FIX_ARTIKEL.
      StammPLU plu = (StammPLU)e.Data.GetData(typeof(StammPLU));
      if (plu != null)
      {
        taste.Value = plu.Index;
        taste.KeyID = KEY.ID.FIX_ARTIKEL;
        taste.Mode = 0;
        taste.TEXT_UEBERNAHME = true;
        bDo = true;
      }
      StammSparte sparte = (StammSparte)e.Data.GetData(typeof(StammSparte));
      if (sparte != null)
      {
        taste.Value = sparte.Index;
        taste.KeyID = KEY.ID.FIX_ARTIKEL;
        taste.Mode = 1;
        bDo = true;
      }
      StammBeilage beilage = (StammBeilage)e.Data.GetData(typeof(StammBeilage));
      if (beilage != null)
      {
        taste.Value = beilage.Index;
        taste.KeyID = KEY.ID.FIX_ARTIKEL;
        taste.Mode = 2;
        bDo = true;
      }
      StammTaste tasteAlt = (StammTaste)e.Data.GetData(typeof(StammTaste));
      if (tasteAlt != null)
      {
        // A dropped key brings all its settings but starts at position 0,0 in the new slot.
        taste.Copy(tasteAlt, false);
        taste.PosX = 0;
        taste.PosY = 0;
        bDo = true;
      }
      // Data of any other type leaves the slot untouched and repaints nothing.
      if (!bDo)
        return;

      taste.Exist = true;
      taste.Enable = true;

      // The page grid lives in Panel1 for LayoutType 1 and in Panel2 otherwise; the fixed grid and
      // the table plan are repainted as well.
      if (Globals.StammDaten.LayoutType == 1)
        splitContainerMain.Panel1.Invalidate(false);
      else
        splitContainerMain.Panel2.Invalidate(false);
      splitContainerOben.Panel2.Invalidate();
      panelTischPlan.Invalidate();

      // In setup the dropped slot is handed to the setup dialog; seite == null marks the fixed top
      // grid.
      if (SetupDlgIsVisible())
        SetupDlg.SetupHaveButton.Invoke(new Taste(nNr, seite == null), Control.ModifierKeys.HasFlag(Keys.Control), true);
    }

    /// <summary>
    /// Returns the page tab under the point, or -1 for no tab, a gap between tabs or no tab strip
    /// at all. Top tabs are scaled to the form height against 900: TabHoehe 60 at Height 1200 gives
    /// 80. A width of 800 with 4 pages gives 200 per tab, and tab 1 is hit from X 203 to 397. Left
    /// tabs use the unscaled height across and divide the rect height instead.
    /// </summary>
    private int PointInTab(Rectangle rect, Point p)
    {
      int nSeiten = Globals.StammDaten.SeitenAnzahl;
      if (Globals.StammDaten.TabHoehe == 0 || nSeiten == 0)
        return -1;

      bool bLeft = Globals.StammDaten.SeiteTabLinks;
      int h = Globals.StammDaten.TabHoehe;
      if (!bLeft)
      {
        h = (int)((float)h * (float)this.Height / 900f);
        if (p.Y > rect.Top + h - 3 || p.Y < rect.Top + 3)
          return -1;
        int neu = rect.Width / nSeiten;
        for (int i = 0; i < nSeiten; i++)
        {
          int left = rect.Left + i * neu + 3;
          int right = left + neu - 6;
          if (p.X >= left && p.X <= right)
            return i;
        }
      }
      else
      {
        if (p.X > rect.Left + h - 3 || p.X < rect.Left + 3)
          return -1;
        int neu = rect.Height / nSeiten;
        for (int i = 0; i < nSeiten; i++)
        {
          int left = rect.Top + i * neu + 3;
          int right = left + neu - 6;
          if (p.Y >= left && p.Y <= right)
            return i;
        }
      }
      return -1;
    }
    /// <summary>
    /// With nH below 0 the tab height comes from the master data: 0 with no pages, and scaled like
    /// PointInTab when the tabs are on top; callers passing 0 reserve no tab strip. Margins are 2
    /// at the sides and 4 at top and bottom, plus 2 per side when a tab strip exists. A further 5
    /// per side is added with no tabs outside kiosk mode, when in full screen or without Plus.
    /// Example: a client of 1000x700 with h 0 and absX 5 gives (7, 9, 986, 682). With top tabs h 80
    /// it gives (4, 86, 992, 608).
    /// </summary>
    private Rectangle ButArrayRect(Rectangle clientRect, int nH = -1)
    {
      bool bLeft = Globals.StammDaten.SeiteTabLinks;
      int h = nH;
      if (h < 0)
      {
        h = Globals.StammDaten.SeitenAnzahl == 0 ? 0 : Globals.StammDaten.TabHoehe;
        if (h > 0 && !bLeft)
          h = (int)((float)h * (float)this.Height / 900f);
      }
      int tabAbs = h > 0 ? 2 + 0 : 0;
      int absX = 0;
      if (h == 0 && !Globals.iniVar.KioskMode)
      {
        if (Globals.iniVar.FullScreen || !Globals.IsPlus())
          absX = 5;
      }
      Rectangle rectBut;
      if (h == 0 || !bLeft)
        rectBut = new Rectangle(clientRect.Left + 2 + absX + tabAbs, clientRect.Top + 4 + absX + tabAbs + h, clientRect.Width - 2 - 2 - 2 * (absX + tabAbs), clientRect.Height - 4 - h - 4 - 2 * (absX + tabAbs));
      else
        rectBut = new Rectangle(clientRect.Left + 2 + absX + tabAbs + h, clientRect.Top + 4 + absX + tabAbs, clientRect.Width - h - 2 - 2 - 2 * (absX + tabAbs), clientRect.Height - 4 - 4 - 2 * (absX + tabAbs));
      return rectBut;
    }
    /// <summary>
    /// Returns the key number under the point or -1. The grid dimensions come from
    /// butArrayRectSize, and areas under 100 pixels or points outside return -1. The key number is
    /// row*10 + column, plus TastOff on a page: row 2, column 3 with TastOff 100 gives 123. bCnv
    /// true accepts only existing enabled keys; false also finds disabled keys and, failing that,
    /// empty slots.
    /// </summary>
    private int PointInBut(Rectangle PluButRect, Point p, StammSeite seite, bool bCnv, out Rectangle butRect, out StammTaste taste, bool bInflate = true)
    {
      const int arrayDelta = 10;
      int nXDelta = seite == null ? arrayDelta : arrayDelta;
      Size buttonArray = butArrayRectSize(seite, PluButRect);
      butRect = new Rectangle();
      taste = null;
      if (PluButRect.Width < 100 || PluButRect.Height < 100)
        return -1;
      if (!PluButRect.Contains(p))
        return -1;

      int nR1 = -1;
      if (buttonArray.Width == 0 || buttonArray.Height == 0)
        return -1;

      StammTaste t = null;
      Rectangle r1 = new Rectangle();
      // Integer cell size: an area of 986x682 with a 6x5 grid gives cells of 164x136.
      Size buttonsize = new Size(PluButRect.Width / buttonArray.Width, PluButRect.Height / buttonArray.Height);
      for (int i = 0; i < buttonArray.Height; i++)
      {
        for (int j = 0; j < buttonArray.Width; j++)
        {
          int nR = i * nXDelta + j;
          if (seite != null)
            nR += seite.TastOff;
          taste = Globals.StammDaten.getStammTaste(nR, seite == null, false);
          if (taste == null || !taste.Exist)
            continue;
          if (bCnv && !taste.Enable)
            continue;

          Rectangle r = rectBut(taste, PluButRect, buttonsize, j, i, bInflate);
          butRect = new Rectangle(r.Left, r.Top, r.Width, r.Height);

          // The hit area shrinks by 6 pixels per side, so a press near the edge between keys hits
          // neither.
          if (bInflate)
            r.Inflate(-6, -6);
          // The loop continues after a hit, so among overlapping keys the last one in row-major
          // order wins.
          if (r.Contains(p))
          {
            nR1 = nR;
            t = taste;
            r1 = butRect;
          }
        }
      }
      if (nR1 >= 0)
      {
        taste = t;
        butRect = r1;
        return nR1;
      }
      // Empty slots are searched backwards, and the first one containing the point is returned.
      // The taste out value then holds the null or non-existent key found there.
      if (!bCnv)
      {
        for (int i = buttonArray.Height - 1; i >= 0; i--)
        {
          for (int j = buttonArray.Width - 1; j >= 0; j--)
          {
            int nR = i * nXDelta + j;
            if (seite != null)
              nR += seite.TastOff;
            taste = Globals.StammDaten.getStammTaste(nR, seite == null, false);
            if (taste == null || !taste.Exist)
            {
              Rectangle r = rectBut(taste, PluButRect, buttonsize, j, i, bInflate);
              butRect = new Rectangle(r.Left, r.Top, r.Width, r.Height);
              
              if (bInflate)
                r.Inflate(-6, -6);
              if (r.Contains(p))
                return nR;
            }
          }
        }
      }
      return -1;
    }

    private void splitContainerOben_Panel2_Paint(object sender, PaintEventArgs e)
    {
      // Errors are logged instead of propagating out of the paint handler.
      try
      {
        SplitterPanel p = (SplitterPanel)sender;
        Point pp = p.PointToClient(Cursor.Position);
        // The fixed grid never reserves a tab strip; a panel under 100 pixels wide paints nothing.
        // The current cursor position is passed on so the hovered key can be drawn differently.
        Rectangle butArrayRect = ButArrayRect(p.ClientRectangle, 0);
        if (butArrayRect.Width < 100)
          return;
        paintButtons(e, pp, null, butArrayRect);
      }
      catch (Exception ex)
      {
        Globals.KassaLog.ErrorFormat("MainForm:splitContainerOben_Panel2_Paint {0} - {1}", ex.GetType().ToString(), ex.Message);
      }
    }
    private void splitContainerOben_Panel2_MouseMove(object sender, MouseEventArgs e)
    {
      SplitterPanel spl = (SplitterPanel)sender;
      Rectangle rectPluBut = spl.ClientRectangle;
      Rectangle butArrayRect = ButArrayRect(rectPluBut, 0);

      // In FREI mode a left drag moves the key through MoveButton. Hovering over a key shows the
      // moving cursor, using the full key rectangle without the 6-pixel inset.
      if (SetupDlgMoveTyp() == TastMove.FREI)
      {
        if (e.Button == MouseButtons.Left)
        {
          MoveButton(spl, null, butArrayRect);
          return;
        }
        int n = PointInBut(butArrayRect, e.Location, null, true, out Rectangle rr, out StammTaste tt, false);
        if (n >= 0)
          setMovingCursor(rr, e);
      }

      Rectangle butRect;
      StammTaste taste;
      int nUp = PointInBut(butArrayRect, e.Location, null, true, out butRect, out taste);
      // Runs in every mode, and the hover is tracked even during setup.
      if (nLastBut != nUp)
        spl.Invalidate(false);
      nLastBut = nUp;

      if (nUp < 0)
        return;
      // RASTER mode starts drag and drop; DragButton checks the distance threshold itself.
      if (e.Button == MouseButtons.Left && SetupDlgMoveTyp() == TastMove.RASTER)
      {
        DragButton(e, taste);
        return;
      }
    }

    private void splitContainerOben_Panel2_MouseDown(object sender, MouseEventArgs e)
    {
      // Start point kept for the drag threshold in DragButton.
      Mouse_X = e.X;
      Mouse_Y = e.Y;

      SplitterPanel spl = (SplitterPanel)sender;
      Rectangle rectPluBut = spl.ClientRectangle;
      Rectangle butArrayRect = ButArrayRect(rectPluBut, 0);
      Rectangle butRect;
      StammTaste taste;

      // A left press on a key in FREI mode starts a free move and suppresses the click.
      if (e.Button == MouseButtons.Left && SetupDlgMoveTyp() == TastMove.FREI)
      {
        int n = PointInBut(butArrayRect, e.Location, null, true, out butRect, out taste, false);
        if (n >= 0)
        {
          InitMoving(spl, n, butRect, taste, e);
          spl.Invalidate(false);
          return;
        }
      }

      // A right press outside setup opens the context menu instead of pressing a key.
      if (e.Button == MouseButtons.Right && !SetupDlgIsVisible())
      {
        ShowContext(sender as Control, e.Location, null);
        return;
      }

      // During setup bCnv is false, so disabled keys and empty slots can be selected for editing.
      // Outside setup only enabled keys respond, and Taste_Click runs.
      int nUp = PointInBut(butArrayRect, e.Location, null, !SetupDlgIsVisible(), out butRect, out taste);
      if (nUp >= 0)
      {
        spl.Invalidate(false);
        if (SetupDlgIsVisible())
        {
          PlayFix();
          SetupDlg.SetupHaveButton.Invoke(new Taste(nUp, true), Control.ModifierKeys.HasFlag(Keys.Control), false);
          return;
        }
        else if (taste != null)
          Taste_Click(taste);
      }
    }

    private void splitContainerOben_Panel2_DragDrop(object sender, DragEventArgs e)
    {
      SplitterPanel spl = (SplitterPanel)sender;
      Rectangle rectPluBut = spl.ClientRectangle;
      // Drag coordinates are in screen space and must be converted to panel coordinates before
      // hit-testing.
      Point pt = spl.PointToClient(new Point(e.X, e.Y));
      Rectangle butArrayRect = ButArrayRect(rectPluBut, 0);

      DropButton(pt, null, butArrayRect, e);
    }
    private void splitContainerOben_Panel2_DragOver(object sender, DragEventArgs e)
    {
      // Every drag is accepted as Copy here; DropButton ignores data of unknown types.
      e.Effect = DragDropEffects.Copy;
    }
    /// <summary>
    /// Holds the three full-form panels created in the constructor: panelChef, panelAbr and
    /// panelProg.
    /// </summary>
    List<UserControl> panelList = new List<UserControl>();
    List<StammSystem.Key> systExportImport = new List<StammSystem.Key>() { StammSystem.Key.AnzZiff_X
                                                                         , StammSystem.Key.AnzZiff_Y
                                                                         , StammSystem.Key.AnzZiff_Xlocal
                                                                         , StammSystem.Key.AnzZiff_Ylocal
                                                                         , StammSystem.Key.SeiteAnz
                                                                         , StammSystem.Key.SeiteAnzLocal
                                                                         , StammSystem.Key.SeiteTabLinks
                                                                         , StammSystem.Key.SeiteTabLinksLocal
                                                                         , StammSystem.Key.SeiteTabVorh
                                                                         , StammSystem.Key.SeiteTabVorhLocal
                                                                         , StammSystem.Key.TabHoehe
                                                                         , StammSystem.Key.TabHoeheGlobal
                                                                         , StammSystem.Key.TastPluNr
                                                                         , StammSystem.Key.TastPreis
                                                                       };
    /// <summary>
    /// Order matters here. The master data must be loaded before getVK is attached and before
    /// InitializeComponent. Main_bAktiv is set after the components exist because it touches
    /// panelInaktiv, and ReLoad_from_Stamm runs last.
    /// </summary>
    public MainForm()
    {
      Vergleich = DateTime.Now;
      Globals.MainFormPtr = this;
      m_nAktuelleSeiteLast = m_nAktuelleSeite = m_nAktuelleSeiteSetup = 0;

      // The program file is the Mandant name with ".prg" in the current master data folder.
      Globals.LoadStamm(Path.Combine(Globals.ActualStammPath, Globals.Mandant) + ".prg", false);

      Bon.getVKdelegate += Globals.StammDaten.getVK;
      // Four Schank bon slots, all starting empty.
      Globals.SchankBons = new FileSchank[4];
      for (int i = 0; i < 4; i++)
        Globals.SchankBons[i] = null;
      Globals.bonDruck = new BonDruck();

      InitializeComponent();

      dlgPortMonitor.ShowMonitor = new PortMonitorShow(PortMonitorShow);

      // Each panel is created hidden and added to the form's controls; panelAbr also gets the pin
      // images and the storno handler.
      panelChef panChef = new panelChef();
      panChef.Name = "panelChef";
      panChef.Parent = this;
      panChef.CreateControl();
      panChef.Visible = false;
      this.Controls.Add(panChef);
      panelList.Add(panChef);
      panelAbr panAbre = new panelAbr(true);
      panAbre.StornoBelegHandler += OnStorno_ausDlg;
      panAbre.pinGrau = Kassa.Properties.Resources.pinGrau32t;
      panAbre.pinRot = Kassa.Properties.Resources.pin32;
      panAbre.Name = "panelAbr";
      panAbre.Parent = this;
      panAbre.CreateControl();
      panAbre.Visible = false;
      panAbre.Location = new Point(10, 10);
      this.Controls.Add(panAbre);
      panelList.Add(panAbre);
      panelProg panProg = new panelProg();
      panProg.Name = "panelProg";
      panProg.Parent = this;
      panProg.CreateControl();
      panProg.Visible = false;

      // The file watchers call these reload methods when the watched files change. panelProg
      // receives stop and start delegates for those watchers.
      FileWatcher.sReloadFromStamm = ReLoad_from_Stamm;
      FileWatcher.sReloadFromTisch = ReLoad_Tische;
      FileWatcher.sReloadPLU = ReLoad_PLU;

      panProg.StopWatchersDelegate = FileWatcher.StopWatcher;
      panProg.StartWatchersDelegate = FileWatcher.StartWatcher;

      this.Controls.Add(panProg);
      panelList.Add(panProg);

      // Double buffering is only enabled outside terminal server sessions.
      if (!SystemInformation.TerminalServerSession)
      {
        helper.SetDoubleBuffered(splitContainerMain.Panel1);
        helper.SetDoubleBuffered(splitContainerMain.Panel2);
        helper.SetDoubleBuffered(splitContainerOben.Panel2);
      }

      // Watches the master data file, the open-bon file in the FilePfadLFD folder and the
      // import/export path.
      FileWatcher.StartWatcher(Globals.StammDaten.FileName, null, Path.Combine(Globals.OffeneBons.FilePfadLFD, Path.GetFileName(Globals.OffeneBons.FileNameEnd)), Globals.StammDaten.ImportExportPfadLang);

      // The Schank, lock and scanner devices and the display each report their traffic to
      // OnPortMonitorAdd besides their own data handlers.
      FileSchank.InitSchankProt(new EventHandler<HavePluEventArgs>(OnBon_ausSchank)
                                , new EventHandler<PortMonEventArgs>(OnPortMonitorAdd)
                                );
      SeriellSchloss.InitArray(new EventHandler<HaveKelEventArgs>(OnKelSchloss)
                              , new EventHandler<PortMonEventArgs>(OnPortMonitorAdd)
                              );
      SeriellScanner.InitArray(new EventHandler<HaveBarcodeEventArgs>(OnPluScanner)
                              , new EventHandler<PortMonEventArgs>(OnPortMonitorAdd)
                              );
      Globals.Display.Threads(true, new EventHandler<PortMonEventArgs>(OnPortMonitorAdd));

      // Starts active without Plus, with a Kellner already set, or when none of KellPflicht,
      // SperrSchirm or a bon password demands a login first.
      Main_bAktiv = !Globals.IsPlus() || Main_KellnerNr != 0 || !(Globals.StammDaten.KellPflicht || Globals.StammDaten.SperrSchirm || Globals.StammDaten.BonPWD.Length > 0);

      ReLoad_from_Stamm(false);
    }
    /// <summary>
    /// True if the rectangle overlaps the working area of any screen, even by one pixel.
    /// </summary>
    private bool IsVisibleOnAnyScreen(Rectangle rect)
    {
      Screen[] allScreens = Screen.AllScreens;
      foreach (Screen screen in allScreens)
      {
        if (screen.WorkingArea.IntersectsWith(rect))
          return true;
      }

      return false;
    }
    /// <summary>
    /// Stored values under 100 are percentages: width in layout 0, height in layouts 1 and 2.
    /// Larger values are used as pixels, so 40 at a width of 1280 gives 512.
    /// </summary>
    private int getSplitterSenkrecht(int nLayout)
    {
      int nDist = Globals.StammDaten.SplitterSenkrechtDistance;
      if (nLayout == 0 && nDist < 100)
        nDist = this.Width * nDist / 100;
      if (nLayout == 1 && nDist < 100)
        nDist = this.Height * nDist / 100;
      if (nLayout == 2 && nDist < 100)
        nDist = this.Height * nDist / 100;
      return nDist;
    }
    /// <summary>
    /// Always stores a percentage, truncated: 512 at a width of 1280 stores 40, while 515 also
    /// stores 40 and comes back as 512.
    /// </summary>
    private void setSplitterSenkrecht(int nLayout)
    {
      int nDist = splitContainerOben.SplitterDistance;
      if (nLayout == 0)
        nDist = 100 * nDist / this.Width;
      if (nLayout == 1)
        nDist = 100 * nDist / this.Height;
      if (nLayout == 2)
        nDist = 100 * nDist / this.Height;
      Globals.StammDaten.SplitterSenkrechtDistance = nDist;
    }
    /// <summary>
    /// Same scheme as the vertical splitter but with the other dimension: height in layout 0, width
    /// in layouts 1 and 2.
    /// </summary>
    private int getSplitterWaagrecht(int nLayout)
    {
      int nDist = Globals.StammDaten.SplitterWaagrechtDistance;
      if (nLayout == 0 && nDist < 100)
        nDist = this.Height * nDist / 100;
      if (nLayout == 1 && nDist < 100)
        nDist = this.Width * nDist / 100;
      if (nLayout == 2 && nDist < 100)
        nDist = this.Width * nDist / 100;
      return nDist;
    }
    private void setSplitterWaagrecht(int nLayout)
    {
      int nDist = splitContainerMain.SplitterDistance;
      if (nLayout == 0)
        nDist = 100 * nDist / this.Height;
      if (nLayout == 1)
        nDist = 100 * nDist / this.Width;
      if (nLayout == 2)
        nDist = 100 * nDist / this.Width;
      Globals.StammDaten.SplitterWaagrechtDistance = nDist;
    }

    /// <summary>
    /// Returns whether the page area is shown; while IsSizing is set nothing is applied and true is
    /// returned. Without page tabs the main splitter is pushed to collapse the page panel and that
    /// panel is hidden. In layouts 0 and 2 this is Panel2 at the far end; in layout 1 it is Panel1
    /// at 0.
    /// </summary>
    private bool SwitchTabSeiteVorhanden()
    {
      if (Globals.IsSizing)
        return true;

      int nLayout = Globals.StammDaten.LayoutType;
      int nSenkrecht = getSplitterSenkrecht(nLayout);
      int nWaagrecht = getSplitterWaagrecht(nLayout);
      splitContainerOben.SplitterDistance = nSenkrecht;

      if (!Globals.StammDaten.SeiteTabVorh)
      {
        splitContainerMain.FixedPanel = FixedPanel.None;
        if (nLayout == 0)
        {
          splitContainerMain.SplitterDistance = this.Height;
          splitContainerMain.Panel2.Hide();
        }
        else if (nLayout == 1)
        {
          splitContainerMain.SplitterDistance = 0;
          splitContainerMain.Panel1.Hide();
        }
        else if (nLayout == 2)
        {
          splitContainerMain.SplitterDistance = this.Width;
          splitContainerMain.Panel2.Hide();
        }
        return false;
      }
      splitContainerMain.FixedPanel = FixedPanel.None;
      splitContainerMain.Panel1.Show();
      splitContainerMain.Panel2.Show();
      splitContainerMain.SplitterDistance = nWaagrecht;
      return true;
    }
    private int m_nLastMouseTab = -1;
    private void MainForm_Activated(object sender, EventArgs e)
    {
    }
    private void MainForm_Shown(object sender, EventArgs e)
    {
      if (SplashScreen.IsVisible())
        SplashScreen.CloseForm();

      // Load sets TopMost in kiosk mode; it is cleared here once the form has been shown and
      // brought forward.
      this.BringToFront();
      Activate();
      Focus();

      if (Globals.StammDaten.sysCheckBackupUSB)
      {
        string strMeldung;
        DatenSicherung.CheckBackupPath(this, Globals.iniVar.BackupPath, true, out strMeldung);
      }

      TopMost = false;

      TastenZeit = new Timer();
      // Ticks every second and repaints only when needed.
      TastenZeit.Tick += (o, a) =>
      {
        bool bDo = false;
        // Unless the price is fixed, the price level is recomputed, and a change in level or price
        // type triggers a repaint.
        if (Main_PreisExklusiv != PreisArt.fixiert && Main_PreisExklusiv != PreisArt.fixexclusiv)
        {
          int n = Main_nPreisEbene;
          PreisArt p = Main_PreisExklusiv;
          setKelPreis();
          bDo = n != Main_nPreisEbene || !(p == Main_PreisExklusiv);
        }

        bool bChanged = false;
        // Page keys with KeyID LEER and Mode 1 or 2 make the page panel repaint on every tick;
        // they are only checked when page tabs exist.
        if (Globals.StammDaten.SeiteTabVorh)
        {
          foreach (IStamm taste in Globals.StammDaten.getIStammDaten(StammTaste.strSection))
          {
            if (taste.Exist && taste.Enable)
            {
              StammTaste s = taste as StammTaste;
              if (s != null && s.KeyID == KEY.ID.LEER && (s.Mode == 1 || s.Mode == 2))
              {
                bChanged = true;
                break;
              }
            }
          }
          if (bChanged || bDo)
          {
            if (Globals.StammDaten.LayoutType == 1)
              splitContainerMain.Panel1.Invalidate();
            else
              splitContainerMain.Panel2.Invalidate();
          }
        }
        bChanged = false;

        // The same check for the fixed top grid, which exists regardless of page tabs.
        foreach (IStamm taste in Globals.StammDaten.getIStammDaten(StammTaste.strSectionZiff))
        {
          if (taste.Exist && taste.Enable)
          {
            StammTaste s = taste as StammTaste;
            if (s != null && s.KeyID == KEY.ID.LEER && (s.Mode == 1 || s.Mode == 2))
            {
              bChanged = true;
              break;
            }
          }
        }
        if (bChanged || bDo)
          splitContainerOben.Panel2.Invalidate();
      };
      TastenZeit.Interval = 1000;
      TastenZeit.Start();

      // Replaces the constructor's DateTime.Now in Vergleich with the value from Zeitsprung.
      Globals.BonDaten.Zeitsprung(out Vergleich);
      Globals.StartAllThreads(true, "MainForm_Shown");

      Globals.webServerStart();

      LastWindowState = this.WindowState;
    }
    private void MainForm_Load(object sender, EventArgs e)
    {
      TagMonatAbre.winParent = this;
      InitContext();
      try
      {
        // A failure is only logged, so the sound players may remain unset.
        player = new System.Media.SoundPlayer();
        playerTaste = new System.Media.SoundPlayer(Kassa.Properties.Resources.beep29);
      }
      catch (Exception ex)
      {
        Globals.KassaLog.ErrorFormat("Fehler bei Soundplayer Init: {0}", ex.Message);
      }

      // Full screen or no Plus gives a maximized borderless window, and kiosk mode also makes it
      // topmost. Otherwise the stored position and size are restored.
      if (Globals.iniVar.FullScreen || !Globals.IsPlus())
      {
        if (Globals.iniVar.KioskMode)
        {
          TopMost = true;
          FormBorderStyle = FormBorderStyle.None;
          WindowState = FormWindowState.Maximized;
        }
        else
        {
          this.WindowState = LastWindowState = FormWindowState.Maximized;
          this.FormBorderStyle = FormBorderStyle.None;
          bSizeMoving = false;
        }
      }
      else if (Globals.IsPlus())
      {
        try
        {
          Rectangle rectTmp = new Rectangle(Globals.StammDaten.getStammSystemValue(StammSystem.Key.MainPosX, false), Globals.StammDaten.getStammSystemValue(StammSystem.Key.MainPosY, false)
                                      , Globals.StammDaten.getStammSystemValue(StammSystem.Key.MainWidth, false), Globals.StammDaten.getStammSystemValue(StammSystem.Key.MainHeight, false));
          // A stored size of 0 or less keeps the current size.
          if (rectTmp.Width <= 0)
            rectTmp.Width = this.Width;
          if (rectTmp.Height <= 0)
            rectTmp.Height = this.Height;

          // The lowest working-area origin across all screens, never above 0. A monitor at X -1920
          // clamps a stored Left of -2500 to -1920.
          int nLeft = 0, nTop = 0;

          Screen[] screens = Screen.AllScreens;
          foreach (Screen screen in screens)
          {
            if (screen.WorkingArea.Left < nLeft)
              nLeft = screen.WorkingArea.Left;
            if (screen.WorkingArea.Top < nTop)
              nTop = screen.WorkingArea.Top;
          }

          // The position is applied only if the stored rectangle overlaps some screen, and a
          // stored 0 keeps the current coordinate; the size is applied in either case.
          if (IsVisibleOnAnyScreen(rectTmp))
          {
            if (rectTmp.Left != 0)
              this.Left = rectTmp.Left < nLeft ? nLeft : rectTmp.Left;
            if (rectTmp.Top != 0)
              this.Top = rectTmp.Top < nTop ? nTop : rectTmp.Top;
          }

          this.Width = rectTmp.Width;
          this.Height = rectTmp.Height;

          if (Globals.StammDaten.getStammSystemValue(StammSystem.Key.MainIsMaximized, false) == 1)
            WindowState = FormWindowState.Maximized;
        }
        catch (Exception ex)
        {
          Globals.KassaLog.ErrorFormat("Main:Fensterposition {0} - {1}", ex.GetType().ToString(), ex.Message);
        }
      }
      // Cleared before SwitchTabSeiteVorhanden, which does nothing while it is set.
      Globals.IsSizing = false;
      // With StartAbre or an expired key the form opens on panelAbr.
      if (Globals.iniVar.StartAbre || Globals.IsKeyExpired)
      {
        DisplayWrite("Abrechnung", true, "", true);
        switchPanel("panelAbr");
      }
      SwitchTabSeiteVorhanden();
      SizeBonListe(false);
      // With the lock screen enabled no default Kellner is set, so a login is needed first.
      if (!Globals.StammDaten.SperrSchirm)
        SetDefKellner();
      LoadInaktive();

      this.Text = "Kassa - " + Globals.StammDaten.FileName;
    }

    /// <summary>
    /// Three colour sets are used: the form and splitters, the display (with training colours in
    /// training mode), and the bon list with its font. The second argument selects the mobile
    /// variant. It comes from Globals.bMobile, then from MachineNameTaste equal to "Mobile": exact
    /// case for the display, ignoring case for the bon list.
    /// </summary>
    void SetColors()
    {
      StammSystem sy;
      sy = Globals.StammDaten.getStammSystem(Globals.bLocal ? StammSystem.Key.GlobalFarbe : StammSystem.Key.CtrlColorMobile, Globals.bMobile);
      this.BackColor = sy.ctrlColor.BackGround;
      splitContainerMain.BackColor = sy.ctrlColor.BackGround;
      splitContainerMain.Panel1.BackColor = sy.ctrlColor.BackGround;
      splitContainerMain.Panel2.BackColor = sy.ctrlColor.BackGround;
      splitContainerOben.BackColor = sy.ctrlColor.BackGround;
      splitContainerOben.Panel1.BackColor = sy.ctrlColor.BackGround;
      splitContainerOben.Panel2.BackColor = sy.ctrlColor.BackGround;

      sy = Globals.StammDaten.getStammSystem(Globals.bLocal ? (Main_bTraining ? StammSystem.Key.AnzeigeFarbeTraining : StammSystem.Key.AnzeigeFarbe)
                                                            : (Main_bTraining ? StammSystem.Key.AnzeigeFarbeTrainingGlob : StammSystem.Key.AnzeigeFarbeGlobal)
                                                , Globals.MachineNameTaste == "Mobile");
      Display_lbDisplay.BackColor = sy.ctrlColor.BackGround;
      Display_butCLR.BackColor = sy.ctrlColor.BackGround;
      Display_butCLR.FlatAppearance.BorderColor = sy.ctrlColor.Border;

      sy = Globals.StammDaten.getStammSystem(Globals.bLocal ? StammSystem.Key.BonListe : StammSystem.Key.BonListeGlobal, string.Compare(Globals.MachineNameTaste, "Mobile", true) == 0);
      lbBonListe.BackColor = sy.ctrlColor.BackGround;
      lbBonListe.ForeColor = sy.ctrlColor.ForeGround;
      lbBonListe.Font = Globals.StammDaten.getStammFont(sy.ctrlColor.nFont, false, this.Height);
      List_butExpand.BackColor = sy.ctrlColor.BackGround;
      List_butExpand.ForeColor = sy.ctrlColor.ForeGround;
      List_butExpand.FlatAppearance.BorderColor = sy.ctrlColor.Border;
    }

    /// <summary>
    /// Looks for the lock-screen image in this order: kassa.png and kassa.gif in the master data
    /// folder, then the same in the program folder. The first existing file is used, and with none
    /// the background stays unchanged; the version label is set in either case.
    /// </summary>
    void LoadInaktive()
    {
      string strFile = Path.Combine(Globals.ActualStammPath, "kassa.png");
      if (!File.Exists(strFile))
        strFile = Path.Combine(Globals.ActualStammPath, "kassa.gif");
      if (!File.Exists(strFile))
        strFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "kassa.png");
      if (!File.Exists(strFile))
        strFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "kassa.gif");
      if (File.Exists(strFile))
      {
        Bitmap bitmap = new Bitmap(strFile);
        panelInaktiv.BackgroundImage = (Image)bitmap;
      }
      Main_Info_lbVersion.Text = "Version: " + Application.ProductVersion + " - " + Globals.strSerial;
    }

    protected override void WndProc(ref Message m)
    {
      // Maximize and restore from the system menu run the ResizeEnd handling too, since they are
      // not user drags.
      base.WndProc(ref m);
      if (m.Msg == WM_SYSCOMMAND)
      {
        if (m.WParam == (IntPtr)SC_MAXIMIZE || m.WParam == (IntPtr)SC_RESTORE)
          this.OnResizeEnd(EventArgs.Empty);
      }
      if (m.Msg == NativeMethods.WM_SHOWME)
      {
        ShowMe();
      }
    }
    /// <summary>
    /// Switching TopMost on and back to its old value brings the window to the front without
    /// leaving it topmost.
    /// </summary>
    void ShowMe()
    {
      if (WindowState != FormWindowState.Maximized)
      {
        WindowState = FormWindowState.Maximized;
      }
      bool top = TopMost;
      TopMost = true;
      TopMost = top;
    }
    private void MainForm_Resize(object sender, EventArgs e)
    {
    }
    private void MainForm_ResizeBegin(object sender, EventArgs e)
    {
      // Marks a user-driven resize; sizing done by the code itself and resizing during setup are
      // not marked.
      if (!Globals.IsSizing && !SetupDlgIsVisible())
        bSizeMoving = true;
    }

  }
}
