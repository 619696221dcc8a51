/*
 * Keeps the main window's size, state and splitter positions in the stored system values, and runs
 * the receipt list box lbBonListe: filling, clearing, validity, selection checks, click dispatch,
 * split-bill quantity moves and owner-draw item heights. The flag bSizeMoving is shared across the
 * size and splitter handlers. While it is set, splitter events neither restore nor store
 * positions. bReLoading stops a splitter handler from re-entering when it sets SplitterDistance
 * itself. Main_bListeValid and Main_bBelegListe carry the list's state from ListBoxSet through
 * BonListe_ClickTest to the click handlers, and Main_bereich holds the area shown on the display.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Kassa {
  public partial class MainForm : Form {

    /// <summary>
    /// Acts only on a real change of WindowState, since LastWindowState is updated before any work.
    /// It shows the external screen unless the window is minimized, stores the maximized flag as 1
    /// or 0, and saves the local section.
    /// </summary>
    private void MainForm_SizeChanged(object sender, EventArgs e) {
      if (Globals.IsSizing) { return; }
      if (this.WindowState == LastWindowState) { return; }
      LastWindowState = this.WindowState;

      if (extScreen != null) {
        if (this.WindowState == FormWindowState.Minimized) { extScreen.ShowScreen(false); } else { extScreen.ShowScreen(true); }
      }
      // bSizeMoving is set while the state change is handled, so splitter events fired meanwhile do not
      // restore the stored positions and fight the resize.
      bool bWasSizeMoving = bSizeMoving;
      bSizeMoving = true;
      try {
        Globals.StammDaten.setStammSystemValue(StammSystem.Key.MainIsMaximized, this.WindowState == FormWindowState.Maximized ? 1 : 0, false);
        Globals.AktivLog.Write("Main", "", "SizeChanged", Enum.GetName(typeof(FormWindowState), this.WindowState));
        Globals.StammDaten.Save(StammSystem.strSectionLocal);
      } catch (Exception ex) {
        // Errors are only logged; the finally block still restores the flag.
        Globals.KassaLog.ErrorFormat("MainForm_SizeChanged: {0} - {1}", ex.GetType().ToString(), ex.Message);
      } finally {
        // Restores the earlier value rather than false, so a state change during a drag leaves
        // bSizeMoving set until ResizeEnd.
        bSizeMoving = bWasSizeMoving;
      }
    }

    /// <summary>
    /// Clears bSizeMoving so later splitter events restore stored positions again. Bounds are
    /// stored only in the Normal state, so maximized bounds never overwrite the restored size. The
    /// current splitter positions are then stored for the layout type, and the local section is
    /// saved.
    /// </summary>
    private void MainForm_ResizeEnd(object sender, EventArgs e) {
      bSizeMoving = false;

      if (WindowState == FormWindowState.Normal) {
        Globals.StammDaten.setStammSystemValue(StammSystem.Key.MainPosX, this.Left, false);
        Globals.StammDaten.setStammSystemValue(StammSystem.Key.MainPosY, this.Top, false);
        Globals.StammDaten.setStammSystemValue(StammSystem.Key.MainWidth, this.Width, false);
        Globals.StammDaten.setStammSystemValue(StammSystem.Key.MainHeight, this.Height, false);
      }
      int idx = Globals.StammDaten.LayoutType;
      setSplitterWaagrecht(idx); setSplitterSenkrecht(idx);
      Globals.StammDaten.Save(StammSystem.strSectionLocal);
    }

    private void splitContainerMain_SplitterMoved(object sender, SplitterEventArgs e) {
      if (Globals.IsSizing) { return; }
      // Setting SplitterDistance below raises this event again; bReLoading makes that nested call
      // return at once.
      if (bReLoading) { return; } if (!Globals.StammDaten.SeiteTabVorh) { return; }
      bReLoading = true;
      // During a resize the position is neither restored nor stored; only the list is resized.
      if (!bSizeMoving) {
        int idx = Globals.StammDaten.LayoutType;
        // SetupSeite noch aktiv "Splitter-Movement" kommt von Oben (von DlgSetup->DlgClose()->ResumeTableLayoutPanel,ResumeSplitContainer)
        if (SetupDlgIsVisible() == false) {
          // Normalfall -> Splittpos wiederherstellen
          splitContainerMain.SplitterDistance = getSplitterWaagrecht(idx);
        } else { // SetupSeite ist aktiv -> Splitter wurde bewegt -> setzen
          setSplitterWaagrecht(idx);
          Globals.StammDaten.Save(StammSystem.strSectionLocal);
        }
      }
      SizeBonListe();
      bReLoading = false;
    }

    
    /// <summary>
    /// Same flow as the main splitter handler for the upper container, but without the SeiteTabVorh
    /// check.
    /// </summary>
    private void splitContainerOben_SplitterMoved(object sender, SplitterEventArgs e) {
      if (Globals.IsSizing) { return; }
      if (bReLoading) { return; }
      bReLoading = true;
      int idx = Globals.StammDaten.LayoutType;
      if (!bSizeMoving) {
        // SetupSeite noch aktiv "Splitter-Movement" kommt von Oben (von DlgSetup->DlgClose()->ResumeTableLayoutPanel,ResumeSplitContainer)
        if (SetupDlgIsVisible() == false) {
          // Normalfall -> Splittpos wiederherstellen
          splitContainerOben.SplitterDistance = getSplitterSenkrecht(idx);
        } else { // SetupSeite ist aktiv -> Splitter wurde bewegt -> setzen
          setSplitterSenkrecht(idx);
          Globals.StammDaten.Save(StammSystem.strSectionLocal);
        }
      }
      SizeBonListe();
      bReLoading = false;
    }


    // Display
    public void NummerSet(Bereich bereich) {
      // The display label is invalidated so it redraws with the new area.
      Main_bereich.Copy(bereich);
      Display_lbDisplay.Invalidate();
    }

    public string NumArtString() { return Stamm.BereichName(Main_bereich.art, false); }

    // ListBox - BonListe
    public ListBox ListBox { get { return lbBonListe; } }

    // empty und valid können unterschiedlich sein -> Liste mit alten nicht drucken/abschl.
    public bool ListBoxEmpty() {
      // An empty list is always invalid. Returns true and clears the items whenever the list is
      // not valid, so stale entries that are still shown are dropped.
      if (lbBonListe.Items.Count == 0) { Main_bListeValid = false; }
      if (Main_bListeValid) { return false; } else { lbBonListe.Items.Clear(); return true; }
    }

    public bool ListBoxClear(bool bTest) {
      if (lbBonListe.Items.Count == 0) { Main_bListeValid = false; }
      // With bTest and a valid list, it refuses and writes the area name plus " abschließen" to
      // the display. Otherwise it does a full clear through the parameterless overload.
      if (bTest && Main_bListeValid) { DisplayWrite(Stamm.BereichName(Main_bereich.art, false) + " abschließen", true, ""); return false; } else {
        ListBoxClear(); return true;
      }
    }

    /// <summary>
    /// Resets the items, the beleg-list flag, validity and the area, and returns the list box so
    /// callers can fill it.
    /// </summary>
    public ListBox ListBoxClear() {
      lbBonListe.Items.Clear();
      Main_bBelegListe = false;
      Main_bListeValid = false;
      Main_bereich.Clear();
      return lbBonListe;
    }

    /// <summary>
    /// Full reset of list, price level and split mode. Display and waiter are reset only when their
    /// flags are true.
    /// </summary>
    public void ClearAll(bool bClrDisplay = true, bool bClrKellner = true) {
      ListBoxClear();
      Main_nPreisEbene = 0;
      Main_strPreisEbene = "";
      Main_bSplit = false;
      if (bClrDisplay) {
        Main_bZiffMode = false;
        DisplayWrite("", true, "");
      }
      if (bClrKellner) {
        Main_KellnerNr = 0;
        Main_Kellner = null;
      }
    }

    public void ListBoxSet(BonListe bonList, bool bValid, bool bUmdrehen = false, bool bOffeneBons = false) {
      lbBonListe.Items.Clear();
      Main_bListeValid = false;
      // TOFFEN_RC is set on every bon before the count check, so it is applied even when nothing
      // gets shown.
      bonList.ForEach(b => b.TOFFEN_RC = bOffeneBons);
      if (bonList.Count > 0) {
        bonList.SortBelegNr();
        if (bUmdrehen) { bonList.Reverse(); }
        bonList.ForEach(b => lbBonListe.Items.Add(b));
        // Validity is only taken from bValid when at least one item was added. An empty bonList
        // with bValid true still leaves the list invalid.
        Main_bListeValid = bValid;
      }
    }

    public void ListBoxValid(bool bValid) {
      Main_bListeValid = bValid;
      lbBonListe.Invalidate();
    }

    /// <summary>
    /// Decides whether the selection can be used and, for a Bon, sets the display area from it. A
    /// Splitbon is accepted without changing the area. A type check by exact type rejects every
    /// other class.
    /// </summary>
    public bool BonListe_ClickTest() {
      if (lbBonListe.Items.Count <= 0) {
        Globals.AktivLog.Write("Main", "", "BonListe_ClickTest", "BonListe leer");
        Main_bListeValid = false;
        Main_bBelegListe = false;
        return false;
      }
      if (lbBonListe.SelectedIndex < 0) {
        Globals.AktivLog.Write("Main", "", "BonListe_ClickTest", string.Format("{0} Einträge, KEIN Eintrag selektiert", lbBonListe.Items.Count));
        if (lbBonListe.Items.Count > 1) { return false; }
        // With no selection and exactly one item, index 0 is selected; with two or more items the
        // caller must choose.
        lbBonListe.SelectedIndex = lbBonListe.Items.Count - 1;  // nur 1 Eintrag dann muss er das sein !!
        Globals.AktivLog.Write("Main", "", "BonListe_ClickTest", string.Format("{0} Einträge, Select letzten Eintrag", lbBonListe.Items.Count));
      }
      if (lbBonListe.SelectedIndex >= 0) {
        if (lbBonListe.SelectedItem.GetType() == typeof(Splitbon)) { return true; }
        if (lbBonListe.SelectedItem.GetType() != typeof(Bon)) {
          Globals.AktivLog.Write("Main", "", "BonListe_ClickTest", string.Format("{0} Einträge, selektierter Eintrag {1} ist kein BON ({2})", lbBonListe.Items.Count, lbBonListe.SelectedIndex, lbBonListe.SelectedItem.GetType()));
          return false;
        }
      }
      Bon b = (Bon)lbBonListe.SelectedItem;
      // Accepted: bonArt Liste, Kel, Leer, Start or Null, or any bon with Bar or ReLs set; every
      // other kind is rejected.
      if (b.bonArt != Bon.BonArt.Liste
        && !b.Bar && !b.ReLs
        && b.bonArt != Bon.BonArt.Kel && b.bonArt != Bon.BonArt.Leer
        && b.bonArt != Bon.BonArt.Start && b.bonArt != Bon.BonArt.Null) {
        Globals.AktivLog.Write("Main", "", "BonListe_ClickTest", string.Format("{0} Einträge, selektierter Eintrag {1} ungültige BonArt ({2})"
        , lbBonListe.Items.Count, lbBonListe.SelectedIndex, Enum.GetName(typeof(Bon.BonArt), b.bonArt)));
        return false;
      }
      Globals.AktivLog.Write("Main", "", "BonListe_ClickTest", "NummerSet", Main_Kellner, Main_bereich.art != BereichArt.BAR ? b.bereich.Name : string.Format("Beleg: {0}", b.BelegNummer ));
      // In a beleg list the area becomes a BAR area named after the receipt number instead of the
      // bon's own area.
      if (Main_bBelegListe) { NummerSet(new Bereich(BereichArt.BAR, b.BelegNummer.ToString(), string.Format("Beleg: {0}", b.BelegNummer))); }
      else { NummerSet(b.bereich); }
      return true;
    }

    /// <summary>
    /// Maps a click on a selected Splitbon to a direction by its X position. For example, with
    /// width 200, X below 50 gives -1, X above 150 gives 1, and anything between gives 0, as do a
    /// non-Splitbon and an empty list.
    /// </summary>
    public int BonListe_LinksRechtsClick(ListBox lb, MouseEventArgs e) {
      if (lb.Items.Count <= 0) { return 0; }
      if (lb.SelectedIndex < 0) { return 0; }
      if (lb.SelectedItem.GetType() != typeof(Splitbon)) { return 0; }
      if (e.X < lb.Width / 4) { return -1; }
      if (e.X > lb.Width * 3 / 4) { return 1; }
      return 0;
    }

    private void lbBonListe_Click(object sender, EventArgs e) {
      // While the setup dialog is visible, a click only notifies it and skips the selection logic.
      if (SetupDlgIsVisible() == true) { SetupDlg.SetupHaveDispList(false); return; }
      // In split mode a failed test neither logs nor repaints.
      if (BonListe_ClickTest() == false && Main_bSplit == false) {
        Globals.AktivLog.Write("Main", "", "lbBonListe_Click", string.Format("lösche Bereich Nummer \"{0} {1}/{2}\" --> \"{3}\"", Main_bereich.art, Main_bereich.num, Main_bereich.Name, Stamm.BereichName(Main_bereich.art, false)));
        Display_lbDisplay.Invalidate();
      }
    }

    private void lbBonListe_DoubleClick(object sender, EventArgs e) {
      Globals.AktivLog.Write("Main", "", "BonListe_DoubleClick", "", Main_KellnerNr);
      if (BonListe_ClickTest() == false) { return; }
      // When Main_bAktiv is false the items are dropped; a valid list takes no action on double
      // click.
      if (!Main_bAktiv) { lbBonListe.Items.Clear(); return; }
      if (Main_bListeValid) { return; }
      Bon bon = null;
      bon = (Bon)lbBonListe.SelectedItem;
      // A bon from the open-bons list opens its area through SEL_BEREICH. Other bons trigger the
      // pay key.
      if (bon.TOFFEN_RC) { FunktionsTaste(KEY.ID.SEL_BEREICH, 0, (int)bon.bereich.art, null, bon.bereich); return; }
      KEY.ID k = KEY.ID.BAR;
      // Waiters with KB_STOR use the storno key instead of the pay key.
      if (Main_Kellner != null) { if (Main_Kellner.KB_STOR) { k = KEY.ID.STORNO; } }
      FunktionsTaste(k, 0, 0, null, null);
    }

    /// <summary>
    /// Moves quantities of a split-bill line between the left (Stk1) and right (Stk2) side. A click
    /// in the middle only logs the selection, and TextMono lines are ignored. A row with bonArt
    /// none moves everything through SplitSetAllesLinksRechts. After any move, both side totals are
    /// recomputed over all rows and shown.
    /// </summary>
    private void lbBonListe_MouseClick(object sender, MouseEventArgs e) {
      ListBox lb = sender as ListBox;
      if (lb.Items.Count <= 0) { return; }
      if (lb.SelectedIndex < 0) { return; }
      if (lb.SelectedItem.GetType() != typeof(Splitbon)) { return; }
      bool bNetto = Globals.StammDaten.sysNetto;
      Int64 Links = 0, Rechts = 0;
      Splitbon b = (Splitbon)lb.SelectedItem;
      nSplit = BonListe_LinksRechtsClick(lb, e);
      if (nSplit == 0) {
        Globals.AktivLog.Write("Main", "", "LB-Split", "Auswahl ", Main_KellnerNr, Main_bereich.Name, (lb.SelectedIndex == 0 ? "Alles" : string.Format("{0} {1}", b.Display, b.Plu)));
        return;
      }
      if (b.ZeileArt == Bon.Zeile.TextMono) { return; }
      if (b.bonArt == Bon.BonArt.none) {
        SplitSetAllesLinksRechts(nSplit);
        foreach (Splitbon bs in lb.Items) {
          Links += bs.BetragStk(bs.Stk1, bs.EPreis, bNetto);
          Rechts += bs.BetragStk(bs.Stk2, bs.EPreis, bNetto);
        }
        DisplayWrite2(helper.Ziff2Komm(Links, ','), helper.Ziff2Komm(Rechts, ','));
        return;
      }
      int nRabatt = (int)DisplayParse();
      string s = b.Stk1.ToString() + " - " + b.Stk2.ToString(), s1;
      // The number on the display sets how many pieces move, with 0 meaning 1, times the
      // direction. For example, with Stk1 5, Stk2 0, display 2 and a right click, the result is
      // Stk1 3 and Stk2 2.
      if (nRabatt == 0) { nRabatt = 1; }
      nRabatt *= nSplit;
      if (nRabatt > 0) {
        // The move is clamped to what the source side holds, and PL_STK3KOM always moves the whole
        // source quantity.
        if (nRabatt > b.Stk1 || b.PL_STK3KOM) { nRabatt = b.Stk1; }
        b.Stk2 += nRabatt; b.Stk1 -= nRabatt;
      }
      if (nRabatt < 0) {
        // After negation the amount is positive, and that positive value is what the log shows.
        nRabatt *= -1;
        if (nRabatt > b.Stk2 || b.PL_STK3KOM) { nRabatt = b.Stk2; }
        b.Stk1 += nRabatt; b.Stk2 -= nRabatt;
      }
      s1 = b.Stk1.ToString() + " - " + b.Stk2.ToString();
      Globals.AktivLog.Write("Main", "", "LB-Split", (s + " (" + nRabatt.ToString() + (nSplit < 0 ? " <--) " : " -->) ") + s1), Main_KellnerNr, Main_bereich.Name, string.Format("{0} ({1})", b.Display, b.Plu));
      // The loop casts every item to Splitbon.
      foreach (Splitbon bs in lb.Items) {
        Links += bs.BetragStk(bs.Stk1, bs.EPreis, bNetto);
        Rechts += bs.BetragStk(bs.Stk2, bs.EPreis, bNetto);
      }
      DisplayWrite2(helper.Ziff2Komm(Links, ','), helper.Ziff2Komm(Rechts, ','));
      lb.Invalidate();
    }

    private void List_butExpand_Click(object sender, EventArgs e) {
      // When Globals.IsPlus() is false the button hides itself and does nothing else.
      if (!Globals.IsPlus()) { List_butExpand.Visible = false; return; }
      Control Dad = splitContainerMain.Parent;
      // Toggles the list between the parent of splitContainerMain (expanded) and the upper-left
      // panel. BringToFront keeps the list and button above their new siblings.
      if (lbBonListe.Parent != Dad) {
        lbBonListe.Parent = Dad;
        SizeBonListe(true);
      } else {
        lbBonListe.Parent = splitContainerOben.Panel1;
        SizeBonListe(false);
      }
      lbBonListe.BringToFront();
      List_butExpand.BringToFront();
    }

    private void splitContainerOben_Panel1_Paint(object sender, PaintEventArgs e) {
      StammSystem ss = Globals.StammDaten.getStammSystem(Globals.bLocal ? StammSystem.Key.MainSplitPosSenkrAL : StammSystem.Key.MainSplitPosSenkrAG, false);
      // Draws a frame one pixel outside the list, using the border colour from the stored vertical
      // splitter entry; bLocal picks AL or AG.
      e.Graphics.DrawRectangle(new Pen(ss.ctrlColor.Border), new Rectangle(lbBonListe.Left - 1, lbBonListe.Top - 1, lbBonListe.Width + 1, lbBonListe.Height + 1));
    }

    /// <summary>
    /// Sets owner-draw item heights. ECR_TxId and TextMono lines get height 0. The base height is
    /// the larger font's height plus BonListHoehe, and BonListZeilen 0 keeps every row at that
    /// single-line height. A Splitbon wraps Display into half the list width. A Bon uses one line
    /// per arrTextLF entry plus extra small-font lines. For example, a font height of 20,
    /// BonListHoehe 4 and two lines give 22*2+4=48; one extra line with a small-font height of 14
    /// makes 62.
    /// </summary>
    private void lbBons_MeasureItem(object sender, MeasureItemEventArgs e) {
      ListBox lb = sender as ListBox;
      if (lb == null) { return; }
      if (e.Index < 0 || e.Index >= lb.Items.Count) { return; }
      Type typ = lb.Items[e.Index].GetType();
      if (typ != typeof(Bon) && typ != typeof(Splitbon)) { return; }
      Bon b = lb.Items[e.Index] as Bon; Splitbon bs = lb.Items[e.Index] as Splitbon;
      if (b != null) {
        if (b.ZeileArt == Bon.Zeile.ECR_TxId || b.ZeileArt == Bon.Zeile.TextMono) { e.ItemHeight = 0; return; }
      }
      CtrlColor ciBut = Globals.StammDaten.getStammSystem(Globals.bLocal ? StammSystem.Key.MainSplitPosSenkrAL : StammSystem.Key.MainSplitPosSenkrAG, false).ctrlColor;
      CtrlColor ciBF = Globals.StammDaten.getStammSystem(Globals.bLocal ? StammSystem.Key.MainButtonFontAL : StammSystem.Key.MainButtonFontAG, false).ctrlColor;
      // Of the two configured font indices, the larger one is used.
      int nFont = (ciBF.nFont >= ciBut.nFont ? ciBF.nFont : ciBut.nFont);
      Font ft = Globals.StammDaten.getStammFont(nFont, false, 900);
      Font fts = Globals.StammDaten.getStammFont(1, false, 900);
      int nConst = Globals.StammDaten.BonListHoehe;
      e.ItemHeight = ft.Height + nConst;
      if (Globals.StammDaten.BonListZeilen == 0) { return; }
      if (lb.Items[e.Index].GetType() == typeof(Splitbon)) {
        Rectangle rect = new Rectangle(0, 0, lb.Width / 2, lb.Height);
        List<string> sl = paintMehrZeilen(bs.Display, e.Graphics, rect, ft);
        e.ItemHeight = ft.Height * (sl.Count == 0 ? 1 : sl.Count) + nConst;
        return;
      }
      string[] bt = b.arrTextLF;
      e.ItemHeight = (ft.Height + 2) * (bt.Length == 0 ? 1 : bt.Length) + nConst;
      bool bit = false;
      // A line for which helper.strBetween with "<>" yields non-empty text sets bit, which adds
      // one small-font line for non-Liste bons.
      for (int n = 0; n < bt.Length; n++) { if (!string.IsNullOrEmpty(helper.strBetween(bt[n], "<>", helper.BETWEEN.Inner))) { bit = true; } }  // informationen in zeile
      // && binds tighter than ||, so BonListZeilen 1 applies only to the first group. A
      // single-item discount, or a Liste with a number, adds a line in any multi-line mode.
      if (Globals.StammDaten.BonListZeilen == 1 && (b.bonArt == Bon.BonArt.Liste || b.bonArtAbr || b.bonArt == Bon.BonArt.Null || b.bonArt == Bon.BonArt.Start)
        || (b.EINZEL_RABATT && b.bonArt != Bon.BonArt.Liste) || (b.bonArt == Bon.BonArt.Liste && !helper.IsStrNull(b.bereich.num))) { e.ItemHeight = e.ItemHeight + fts.Height; }
      if (bit && b.bonArt != Bon.BonArt.Liste) { e.ItemHeight = e.ItemHeight + fts.Height; }
      // The unit-price line is only added when BonListEinzelPreis is on and the bon has TPLU_RC
      // set.
      if (Globals.StammDaten.BonListEinzelPreis && b.TPLU_RC && b.bonArt != Bon.BonArt.Liste) { e.ItemHeight = e.ItemHeight + fts.Height; }
    }
  } // end Form
} // end namespace
