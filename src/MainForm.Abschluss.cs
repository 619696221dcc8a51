/*
 * Handles key-lock and Dallas-key events, the settlement keys and the full-screen table plan of
 * the main form. OnKelSchloss turns a key event into an operator logout and login through a
 * KassaAktion from FillAktion, which is handed back through FillFromAktion. When the operator
 * programming page is open, the key goes to that page instead. TASTE_TagMonatAbr checks operator
 * rights and password state, closes open areas where needed and starts the chosen day, month,
 * operator, part, stock, detail or card-terminal settlement. The table plan handlers share
 * tischplan_Seite and nLastBut with the button layout helpers to draw, click, drag and freely move
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;


namespace Kassa
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Static mutex shared by every form instance. The early returns that follow FillAktion but
		/// skip FillFromAktion release it explicitly.
		/// </summary>
		static Mutex AktionMutex = new Mutex();
		/// <summary>
		/// Button move modes from SetupDlgMoveTyp. FREI lets MouseDown grab a button and MouseMove
		/// shift it freely. RASTER starts a drag and drop from MouseMove. FIXED starts neither.
		/// </summary>
		private enum TastMove { FIXED, RASTER, FREI };

		public void OnKelSchloss(object sender, Kassa.HaveKelEventArgs e)
		{
			// Key events may come from another thread, so the handler is run again on the UI
			// thread through Invoke and this call ends.
			if (InvokeRequired)
			{
				Invoke(new Action<object, Kassa.HaveKelEventArgs>(this.OnKelSchloss), new object[] { sender, e });
				return;
			}
			int kel = e.nKel;
			string s1 = "Bediener " + ((e.nKel > 0) ? "anmelden" : "abmelden");
			// The six key bytes become 12 upper-case hex digits (D0 = 0x0A gives "0A"). They are
			// logged and, for a Dallas key, used as the password lookup.
			string s2 = e.D0.ToString("X2") + e.D1.ToString("X2") + e.D2.ToString("X2") + e.D3.ToString("X2") + e.D4.ToString("X2") + e.D5.ToString("X2");
			// For a lock key the operator number comes in nKel. For a Dallas key it is looked up
			// from the hex string, so kel can differ from e.nKel.
			if (e.bDallas == false)
				Globals.AktivLog.Write("Main", "", "OnKelSchloss", s2, e.nKel, "", "", "", s1, "", "", "");
			else
			{
				kel = Globals.StammDaten.getKellnerFromPassword(s2, true, false);
                Globals.AktivLog.Write("Main", "", "OnKelSchloss", s2, kel, "", "", "", s1, "", "", "");
			}

            // While the setup, PLU price or label choice dialog is open, the key is only logged.
            if (SetupDlgIsVisible() || IsPluPreisDialog() || IsEtikettWahlDialog())
			{
				return;
			}

			// The action is prepared as an ENTER key in digit mode, with the operator number on
			// the right display.
			KassaAktion K = FillAktion();
			K.KeyID = KEY.ID.ENTER;
			K.DisplayR = kel.ToString();
			K.bZiffMode = true;
			Control C = panelVisible();
            if (C != null)
			{
				// In the settlement panel, a logout (kel <= 0) makes the main split container
				// visible again before the normal path runs.
				if ((C.GetType() == typeof(panelAbr)) && (kel <= 0))
				{
					Controls["splitContainerMain"].Visible = true;
				}
				if (C.GetType() == typeof(panelProg))
				{
					// On the operator programming page the key fills the page instead of logging
					// anyone in.
					panelProgBase P = ((panelProg)C).getActiveProgPanel();
					if (P is panelProgBediener PB)
					{
						// Lock key: a page in Dallas mode stores e.strWert when it is not empty.
						// Otherwise a positive number fills the number field.
						if (e.bDallas == false)
						{
							if (PB.IsDallas() == true)
							{
								if (e.strWert.Length > 0)
								{
									PB.SetDallas(e.strWert);
								}
							}
							else if (kel > 0)
							{
								((panelProg)C).Prog_SetNummer(kel);
							}
						}
						else
						{
							if ((e.D0 == 0) && (e.D1 == 0) && (e.D2 == 0) && (e.D3 == 0) && (e.D4 == 0) && (e.D5 == 0))
							{
								AktionMutex.ReleaseMutex();
								return;
							}
							// Dallas key: a known operator fills the number field unless the page
							// is in Dallas mode, where the hex string is stored.
							if ((kel > 0) && (PB.IsDallas() == false))
								((panelProg)C).Prog_SetNummer(kel);
							else
								PB.SetDallas(s2);
						}
						AktionMutex.ReleaseMutex();
						return;
					}
					// The local system page ignores the key entirely.
					if (P.GetType() == typeof(panelSystemLocal))
					{
						AktionMutex.ReleaseMutex();
						return;
					}
					// Any other programming page logs the operator out and, when the parent is a
					// MainForm, switches back.
					K.BedienerAbmelden(true);
					FillFromAktion(K);
					if (Parent is MainForm MF)
						MF.switchBack();
					return;
				}
			}
			Controls["splitContainerMain"].Visible = true;      // das normale TAB Fenster anzeigen
			if (C != null)
			{
				C.Visible = false;					// das aktive TAB Fenster ausblenden
			}
			// The current operator is always logged out first, so a new key replaces the old
			// operator. A kel of 0 or less ends here as a plain logout.
			K.BedienerAbmelden(true);
			if (kel > 0)
			{
				K.BedienerAnMelden(kel, false);
				// If TestBediener finds no operator, only the login state and display text are
				// handed back.
				StammBediener sBD = KassaAktion.TestBediener(kel, ref K.DisplayR);
				if (sBD == null)
				{
					FillFromAktion(K);
					return;
				}
				// The operator's key type can open the settlement or programming panel instead of
				// a sales area.
				if (sBD.schlTyp == StammBediener.SchlTyp.Abrechnung)
				{
					K.strSwitchPanel = "panelAbr";
					FillFromAktion(K);
					return;
				}
				if (sBD.schlTyp == StammBediener.SchlTyp.CHEF)
				{
					K.strSwitchPanel = "panelProg";
					FillFromAktion(K);
					return;
				}
				// For a bar area the operator number is written into the default area before the
				// open-bon lookup below.
				K.VarBediener_getDefault(out Bereich User);
				if (User.IsBar == true)
				{
					User.Kel = kel;
				}
				// If that area has open bons, it is loaded directly instead of the configured
				// start view.
				if ((User.IsEmpty == false) && (new BonListe(Globals.OffeneBons.getByBereichNum(FileBon.BereichStatus.List, User, null), false, false).Count > 0))
				{
					// wir haben etwas offenes für dieses PANEL
					K.bereich = User;
					K.Bediener_ladeBereich();
					FillFromAktion(K);
					return;
				}
				// With KB_AKTBEREICH the current area is loaded. Otherwise the list of the default
				// area is shown, limited to this operator's bons when bNurEigene holds for that
				// area.
				if (sBD.KB_AKTBEREICH)
				{
					K.Bediener_ladeBereich();
				}
				else
				{
					K.ShowListe(sBD.defBereich, sBD.bNurEigene(sBD.defBereich) ? kel : 0, false, ZahlArt.none);
				}
			}
			FillFromAktion(K);
		}
		/// <summary>
		/// Logs in the configured default operator, only in gastro mode and only when DefBediener
		/// &gt; 0 names an existing operator. Otherwise it returns false and leaves the login
		/// fields untouched.
		/// </summary>
		public bool SetDefKellner()
		{
			if (Globals.StammDaten.DefBediener <= 0)
				return false;
			if (Globals.IsGastro() == false)
				return false;
			// The Main_ fields and the display are set before the action runs, so they hold this
			// operator even if FillAktion returns null.
			Main_Kellner = Globals.StammDaten.getStammKellner(Globals.StammDaten.DefBediener, false, true);
			if (Main_Kellner == null)
                return false;
			Main_KellnerNr = Globals.StammDaten.DefBediener;
			Main_bAktiv = true;
			Main_bereich = Main_Kellner.getDefaultBereich(StammBediener.DefArt.defBereich);
			DisplayWrite(Main_Kellner.Display, true, "", true);
			Globals.AktivLog.Write("Main", "", "DefKellner", "", Main_KellnerNr, Main_bereich.Name, null, "", "", "", "", "");
			if (Main_KellnerNr == 0)
                return true;
            KassaAktion K = FillAktion();
            if (K == null)
			{
                AktionMutex.ReleaseMutex();
                return false;
			}
            K.BedienerAnMelden(Main_KellnerNr, false);
            K.ShowListen(Main_KellnerNr, K.bereich.art, false, true, ZahlArt.none);			//ZahlArt.none wichtig, damit SpeicherOn und SpeicherOff Saldo laden überspringt
			K.bZiffMode = false;
			FillFromAktion(K);
            return true;
		}
		/// <summary>
		/// Runs the settlement selected by Mode. value is used only for ECR, as the terminal
		/// number. Returns false when rights, password, a time check or an unhandled mode stop it.
		/// </summary>
		public bool TASTE_TagMonatAbr(KEY.ID KeyID, TagMonatAbre.ABR Mode, int value)
		{
			Globals.AktivLog.Write("Main", "", "TASTE_TagMonatAbr", System.Enum.GetName(Mode.GetType(), Mode), Main_KellnerNr, "", "", "",
				(Mode == TagMonatAbre.ABR.Kel ? "Bediener - Abschluss" :
				Mode == TagMonatAbre.ABR.Monat ? "Monat - Abschluss" :
				Mode == TagMonatAbre.ABR.Tag ? "Tag - Abschuss" :
				Mode == TagMonatAbre.ABR.Wechsel ? "wechsle ins Abrechnungsfenster" :
				Mode == TagMonatAbre.ABR.TagSpa ? "Tag - Abrechnung" :
				Mode == TagMonatAbre.ABR.TagLag ? "Tag - Lager" :
				Mode == TagMonatAbre.ABR.TagDet ? "Tag - Detail" :
				Mode == TagMonatAbre.ABR.ECR ? "ECR-Terminal Abschluss" :
				Mode == TagMonatAbre.ABR.KelLag ? "Bediener-Lager" :
				Mode == TagMonatAbre.ABR.KelDet ? "Bediener-Datail" :
				Mode == TagMonatAbre.ABR.KelSpa ? "Bediener-Sparten" : ""), "", "", "");

			// With an expired key, only the operator's own settlement (Kel) is still allowed.
			if ((Globals.IsKeyExpired == true) && (Mode != TagMonatAbre.ABR.Kel))
				return false;

			// Despite its name, bNeedPassword marks access as granted. If it stays false, the key
			// is refused below unless there is no settlement password and the system is not
			// gastro.
			bool bNeedPassword = false;
			bool bKellner = false;
			if ((Main_Kellner != null) && (Main_KellnerNr > 0))
            {
				bKellner = true;
            }
			// A password typed into the display grants access for any mode, subject to the rights
			// checks below.
			if ((Globals.IsPwd(Display) == true) || (Globals.IsAbrPwd(Display) == true))
			{
				bNeedPassword = true;
			}
			// With no operator, no settlement password and no operator obligation, access is
			// granted.
			if (!bKellner && string.IsNullOrEmpty(Globals.StammDaten.AbrPWD) && Globals.StammDaten.KellPflicht == false)
			{
				bNeedPassword = true;
			}
			if (bKellner == true)
			{
				if (Main_Kellner.AbrMode == StammBediener.ABR.alle)
				{
					bNeedPassword = true;
				}
				// These restricted modes grant access for every mode except Kel. The checks below
				// then narrow it; e.g. AbrMode Tag with Mode Monat is granted here but refused at
				// the month check.
				if ((Main_Kellner.AbrMode == StammBediener.ABR.NurEigene) ||
					(Main_Kellner.AbrMode == StammBediener.ABR.Tag) ||
					(Main_Kellner.AbrMode == StammBediener.ABR.TagMon))
				{
					if (Mode != TagMonatAbre.ABR.Kel)
						bNeedPassword = true;
				}
			}
			// Operator settlements need a logged-in operator.
			if (!bKellner)
			{
				if ((Mode == TagMonatAbre.ABR.Kel) ||
					(Mode == TagMonatAbre.ABR.KelDet) ||
					(Mode == TagMonatAbre.ABR.KelSpa) ||
					(Mode == TagMonatAbre.ABR.KelLag))
				{
					DisplayWrite("Kein Bediener", true, "", true);
					return false;
				}
			}
			if (bKellner == true)
			{
				if ((Mode == TagMonatAbre.ABR.Tag) ||
					(Mode == TagMonatAbre.ABR.Monat) ||
					(Mode == TagMonatAbre.ABR.TagSpa) ||
					(Mode == TagMonatAbre.ABR.TagDet) ||
					(Mode == TagMonatAbre.ABR.ECR))
				{
					// NurEigene operators may run no day, month, part, detail or terminal
					// settlement. Tag operators may run all of these except the month.
					if (Main_Kellner?.AbrMode == StammBediener.ABR.NurEigene)
					{
						DisplayWrite("Nicht erlaubt", true, "", true);
						return false;
					}
					else if ((Main_Kellner?.AbrMode == StammBediener.ABR.Tag) && (Mode == TagMonatAbre.ABR.Monat))
					{
						DisplayWrite("Nicht erlaubt", true, "", true);
						return false;
					}
				}
			}
			// Abrechnung Bediener eigene, Des Bedieners eigene Lager
			if (bKellner == true)
			{
				// Stock settlements need the operator's KB_LAGD right and are then granted.
				if ((Mode == TagMonatAbre.ABR.KelLag) || (Mode == TagMonatAbre.ABR.TagLag))
				{
					if (Main_Kellner?.KB_LAGD == false)
					{
						DisplayWrite("Nicht erlaubt", true, "", true);
						return false;
					}
					bNeedPassword = true;
				}
			}
			// If nothing granted access, the display asks for the PIN when a settlement password
			// exists. In gastro mode the key is refused; otherwise it continues.
			if (bNeedPassword == false)
			{
				if (string.IsNullOrEmpty(Globals.StammDaten.AbrPWD) == false)
				{
					DisplayWrite("PIN?", true, "", true);
					return false;
				}
				if (Globals.IsGastro() == true)
				{
					DisplayWrite("Nicht erlaubt", true, "", true);
					return false;
				}
			}
			DisplayWrite("", true, "", true);
			// The switch mode only opens the settlement panel here and returns.
			if (Mode == TagMonatAbre.ABR.Wechsel)
			{
				// wechsle in das Abschluss Panel
				DisplayWrite("Abrechnung", true, "", true);
				switchPanel("panelAbr");
				return true;
			}
			// A detected time jump between the clock and the last booking blocks every settlement
			// except Wechsel, which has already returned.
			if (Globals.BonDaten.Zeitsprung(out DateTime lastBed) == true)
			{
				Globals.KassaLog.Fatal("TASTE_TagMonAbr(...)\nZeitsprung: SystemZeit Fehler \nAktuell = " + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss") + "\nVergleich = " + lastBed.ToString(@"yyyy-MM-dd HH:mm:ss"));
				MyMessageBox.Show(this, "Abrechnung Zeit-Fehler: Aktuell:" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss") + ", Letzte:" + lastBed.ToString(@"yyyy-MM-dd HH:mm:ss") +
					"\nUngültiges Buchungsdatum\noder LFD Datei", MessageBoxButtons.OK, false, null, null);
				return false;
			}
			// For operator modes, the operator is passed to BereicheSchliessen; otherwise null is
			// passed. The first argument is true only for the month.
			bool bKellAbr = Mode == TagMonatAbre.ABR.Kel || Mode == TagMonatAbre.ABR.KelSpa || Mode == TagMonatAbre.ABR.KelDet || Mode == TagMonatAbre.ABR.KelLag;
			// Open areas are closed before Kel, Monat, Tag and KelSpa. They are also closed before
			// KelDet and KelLag when the operator has the print or stock right, or when no
			// operator object exists. A failed close stops the settlement.
			if (Mode == TagMonatAbre.ABR.Kel || Mode == TagMonatAbre.ABR.Monat || Mode == TagMonatAbre.ABR.Tag || Mode == TagMonatAbre.ABR.KelSpa ||
               (Mode == TagMonatAbre.ABR.KelDet && (Main_Kellner?.KB_DRUCK ?? true)) || (Mode == TagMonatAbre.ABR.KelLag && (Main_Kellner?.KB_LAGD ?? true)))
			{
				// Bereiche schliessen
				if (AbrStatic.BereicheSchliessen(Mode == TagMonatAbre.ABR.Monat, "TASTE_TagMonatAbr", true, this, bKellAbr ? Main_Kellner : null) == false)
					return false;
			}
			// The current month file follows the day-end settings. If it does not exist, the last
			// existing month is used; only the part settlements read it.
			string strMonat = Globals.BonDaten.MonatFileName(Globals.StammDaten.TagEnde, Globals.StammDaten.TagEnde24h, DateTime.Now);
			if (!File.Exists(strMonat))
				strMonat = Globals.BonDaten.LastExistingMonth(false, "");
			if (Mode == TagMonatAbre.ABR.Monat)
			{
				StammSystem Sys = Globals.StammDaten.getStammSystem(StammSystem.Key.MonAbschluss, false);
				// Day and month use their stored system settings, and the operator number is
				// passed negated: operator 7 gives -7, and no operator gives 0.
				return TagMonatAbre.Abrechnen(Mode, new AbrParam(Sys, true) { nKellner = 0 - Main_KellnerNr, bAbrDru=false });
			}
			else if (Mode == TagMonatAbre.ABR.Tag)
			{
				StammSystem Sys = Globals.StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false);
				return TagMonatAbre.Abrechnen(Mode, new AbrParam(Sys, true) { nKellner = 0 - Main_KellnerNr, bAbrDru=false });
			}



			else if (Mode == TagMonatAbre.ABR.Kel)
			{
				// The operator settlement starts from the day settings and overrides the flags. It
				// prints with bon numbers, detail, parts and tap, but without auto, backup,
				// terminal, all-operator output, null bons, day-end limit or after-export.
				StammSystem Sys = new StammSystem();
				Sys.Copy(Globals.StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false));
				Sys.Abr_Auto = false;
				Sys.Abr_Backup = false;
				Sys.Abr_BonNum = true;
				Sys.Abr_Detail = true;
				Sys.Abr_Druck = true;
				Sys.Abr_ECRAbre = false;
				Sys.Abr_KellAlle = false;
				Sys.Abr_KellSpa = false;
				Sys.Abr_NullBon = false;
				Sys.Abr_NurTagende = false;
				Sys.Abr_Schank = true;
				Sys.Abr_Sparten = true;
				Sys.Export_AfterExport = false;
				return TagMonatAbre.Abrechnen(Mode, new AbrParam(Sys, true) { nKellner = Main_KellnerNr,  bAbrDru=false});
			}
			else
			{
				// The part settlement reads strMonat from the last settlement onward. It covers
				// all operators for TagSpa and only this operator for KelSpa. Voucher detail
				// follows the day settings for TagSpa and is always on for KelSpa.
				if ((Mode == TagMonatAbre.ABR.TagSpa) || (Mode == TagMonatAbre.ABR.KelSpa))
				{
					AbrFilter FILT = new AbrFilter();
					FILT.strMonate = new string[] { strMonat };
					FILT.bAbLetzterAbr = (Globals.StammDaten.KellDienstAbr || Main_KellnerNr == 0) ? true : false;
					FILT.bAbLetzterAbr = true;		// neue Regel KassenFehler 26.01.2021
					FILT.nBediener = Mode == TagMonatAbre.ABR.TagSpa ? 0 : Main_KellnerNr;
					FILT.abrMode = Mode;
					if (Mode == TagMonatAbre.ABR.TagSpa)
					{
						StammSystem Sys = Globals.StammDaten.getStammSystem(StammSystem.Key.TagAbschluss, false);
						FILT.bGutscheinDetail = Sys.GutscheinDetail;
					}
					else
					{
						FILT.bGutscheinDetail = true;
					}
					BonListe Bons = Globals.BonDaten.SpartenAbr(FILT, false, false, null);
					// A day part settlement run by an operator gets an info line naming that
					// operator at the top.
					if ((Mode == TagMonatAbre.ABR.TagSpa) && (Main_KellnerNr > 0) && (Main_Kellner != null))
					{
						Bon bon = new Bon(Bon.BonArt.Tag, Bon.Zeile.Info, string.Format("Abrechnung durch Bediener:\n{0} - {1}", Main_KellnerNr, Main_Kellner.Display), 0);
						Bons.Insert(0, bon);
					}
					// The result is only shown in the single-bon dialog, and the method returns
					// true whatever the dialog result is.
					dlgEinzelBon Drucker = new dlgEinzelBon(Globals.bonDruck, Globals.BonDaten);
					Drucker.kel = Main_Kellner;
					Drucker.bStornoErlaubt = true;
					Drucker.bonListe = Bons;
					Drucker.ShowDialog(this);
					return true;
				}
				else if ((Mode == TagMonatAbre.ABR.TagDet) || (Mode == TagMonatAbre.ABR.TagLag))
				{
					return TagMonatAbre.Abrechnen(Mode, new AbrParam(true));
				}
				else if (Mode == TagMonatAbre.ABR.KelLag)
				{
					if (Main_Kellner?.KB_LAGD ?? true)
					{
						return TagMonatAbre.Abrechnen(Mode, new AbrParam(true) { nKellner = Main_KellnerNr});
					}
				}
				else if (Mode == TagMonatAbre.ABR.KelDet)
				{
					if (Main_Kellner?.KB_DRUCK ?? true)
					{
						return TagMonatAbre.Abrechnen(Mode, new AbrParam(true) { nKellner = Main_KellnerNr });
					}
				}
				else if (Mode == TagMonatAbre.ABR.ECR)
				{
					string errmsg = "";
					// A negative value skips the terminal check.
					if (value >= 0)
					{
						if (StammECR.Test(value, out errmsg) == false)
						{
							DisplayWrite(errmsg, true, "", true);
							return false;
						}
					}
					// On OK with a receipt text, each line becomes a mono text bon. All of them
					// share one new BAR receipt number and receipt group 1000, and they are stored
					// as NoSumm.
					dlgECR Drucker = new dlgECR(value) { bBalance = true };
					DialogResult dlg = Drucker.ShowDialog(this);
					if (dlg == DialogResult.OK)
					{
						if (string.IsNullOrEmpty(Drucker.strBeleg) == false)
						{
							BonListe ECR = new BonListe();
							string[] Lines = Drucker.strBeleg.Split('\n');
							for (int i = 0; i < Lines.Length; i++)
								ECR.Add(new Bon(Bon.BonArt.ECR, Bon.Zeile.TextMono, ECR_Base.stringProt(Lines[i]), 0)
								{ PL_BON = true });

							int nBelegNummer = (int)FileBon.NeueBelegNummer(BereichArt.BAR, "ECR-Abschluss", false);
							ECR.ForEach(b =>
							{
								b.ReNummer = nBelegNummer;
								b.BelegKreis = 1000;
								b.KEIN_RKSV_RC = true;
							});

							Globals.BonDaten.AddListe(ECR, FileBon.BonArt.NoSumm, false, "", false);
						}
					}
					else
					{
						// On any other result, the cardholder and merchant texts are printed
						// directly on the printers of terminal 0, if that terminal exists.
						StammECR TERM = Globals.StammDaten.getStammECR(0, false);
						if (string.IsNullOrEmpty(Drucker.strBeleg) == false && TERM != null)
							ECR_Base.PrintStr(TERM.DruCardHolder, Drucker.strBeleg, false, TERM.DR_CARD_ANPASSEN);
						if (string.IsNullOrEmpty(Drucker.strMerchant) == false && TERM != null)
							ECR_Base.PrintStr(TERM.DruMerchand, Drucker.strMerchant, false, TERM.DR_MERCHANT_ANPASSEN);
					}
					return (dlg == DialogResult.OK);
				}
			}
			// Reached when the KelLag or KelDet right is missing, or when the mode has no branch
			// above.
			Globals.KassaLog.write(log.level.ERROR, "TASTE_TagMonatAbr: {0} {1} KEINE Abrechnung", System.Enum.GetName(Mode.GetType(), Mode), (bKellner == true) ? "Bediener: " + Main_KellnerNr : "");
			return false;
		}

		#region ============ Pixeltisch
		/// <summary>
		/// Shows the page full-size in place of the split container. Double buffering reduces
		/// flicker while buttons repaint on hover.
		/// </summary>
		public void tischplanShow(StammSeite seite)
		{
			helper.SetDoubleBuffered(panelTischPlan);   // da blitzelt es bei mir zuviel
			tischplan_Seite = seite;
			panelTischPlan.Dock = DockStyle.Fill;
			splitContainerMain.Visible = false;
			panelTischPlan.Visible = true;
			panelTischPlan.BringToFront();
		}

		private void tischplan_butClose_Click(object sender, EventArgs e)
		{
			panelTischPlan.Visible = false;
			splitContainerMain.Visible = true;
		}

		/// <summary>
		/// Any drag over the plan is accepted as a copy.
		/// </summary>
		private void panelTischPlan_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.Copy;
		}

		private void panelTischPlan_DragDrop(object sender, DragEventArgs e)
		{
			// The drop uses the same button area as painting, with screen coordinates converted to
			// panel coordinates.
			Rectangle Rect1 = rectTabSeite((sender as Panel).ClientRectangle);
			Rectangle Rect = ButArrayRect(Rect1, 0);
			Point ClientPoint = (sender as Panel).PointToClient(new Point(e.X, e.Y));
			DropButton(ClientPoint, tischplan_Seite, Rect, e);
		}

		// Mouse Button Down
		private void panelTischPlan_MouseDown(object sender, MouseEventArgs e)
		{
			Mouse_X = e.X;
			Mouse_Y = e.Y;
			Rectangle Rect1 = rectTabSeite((sender as Panel).ClientRectangle);
			Rectangle Rect = ButArrayRect(Rect1, 0);

			// In FREI mode a left click on a button starts free moving and ends the handling.
			if (e.Button == MouseButtons.Left && SetupDlgMoveTyp() == TastMove.FREI)
			{
				int but = PointInBut(Rect, e.Location, tischplan_Seite, true, out Rectangle MoveRect, out StammTaste sTaste, false);
				if (but >= 0)
				{
					InitMoving((sender as Panel), but, MoveRect, sTaste, e);
					(sender as Panel).Invalidate(false);
					return;
				}
			}
			{
				Rectangle R;
				StammTaste T;
				// Outside setup, a button click runs Taste_Click, hiding the plan first when the
				// page has TastClose set. With the setup dialog open, the button is handed to it
				// instead.
				int but = PointInBut(Rect, e.Location, tischplan_Seite, !SetupDlgIsVisible(), out R, out T, true);
				if (but >= 0)
				{
					(sender as Panel).Invalidate(false);
					if (SetupDlgIsVisible())
					{
						PlayFix();
						SetupDlg.SetupHaveButton(new Taste(but, false), ModifierKeys.HasFlag(Keys.Control), false);
					}
					else
					{
						if (T != null)
						{
							// der Tischplan soll verlassen werden
							if (tischplan_Seite.TastClose == true)
							{
								panelTischPlan.Visible = false;
								splitContainerMain.Visible = true;
							}
							Taste_Click(T);
						}
					}
					return;
				}
			}
		}

		private void panelTischPlan_MouseMove(object sender, MouseEventArgs e)
		{
			if (tischplan_Seite == null)
				return;
			Rectangle Rect1 = rectTabSeite((sender as Panel).ClientRectangle);
			Rectangle Rect = ButArrayRect(Rect1, 0);

			// In FREI mode a held left button moves the grabbed button, and hovering over a button
			// shows the move cursor.
			if (SetupDlgMoveTyp() == TastMove.FREI)
			{
				if (e.Button == MouseButtons.Left)
				{
					MoveButton((sender as Panel), tischplan_Seite, Rect);
					return;
				}
				int but = PointInBut(Rect, e.Location, tischplan_Seite, true, out Rectangle Rectangle2, out StammTaste T, false);
				if (but >= 0)
				{
					setMovingCursor(Rectangle2, e);
				}
			}

			{
				// Tracks the hovered button in nLastBut and repaints only when it changes. A
				// RASTER-mode left drag over a button starts drag and drop.
				Point Point = (sender as Panel).PointToClient(Cursor.Position);
				int but = PointInBut(Rect, Point, tischplan_Seite, true, out Rectangle Rectangle2, out StammTaste T, true);
				labelPosition.Text = string.Format("x: {0} y: {1}\n{2} last: {3}", Point.X, Point.Y, but, nLastBut);
				if (nLastBut != but)
				{
					panelTischPlan.Invalidate(false);
				}
				nLastBut = but;
				if (but < 0) return;
				// anfangen zu bewegen
				if (e.Button == MouseButtons.Left && SetupDlgMoveTyp() == TastMove.RASTER)
				{
					DragButton(e, T);
				}

			}
		}


		private void panelTischPlan_Paint(object sender, PaintEventArgs e)
		{
			Rectangle rect = new Rectangle(new Point(), panelTischPlan.ClientSize);
			Rectangle Rect = ButArrayRect(rect, 0);
			if (tischplan_Seite == null)
				return;
			// The background colour is filled only when the page has no image. Buttons are drawn
			// only when the button area is at least 100 x 100 pixels.
			if (tischplan_Seite.BKImage.Length == 0)
			{
				Brush Brush = new SolidBrush(tischplan_Seite.BackColor);
				e.Graphics.FillRectangle(Brush, rect);
			}
			Point p = (sender as Panel).PointToClient(Cursor.Position);
			labelPaintPos.Text = string.Format("x: {0} y: {1}", p.X, p.Y);
			if (Rect.Width >= 100 && Rect.Height >= 100)
			{
				paintButtons(e, p, tischplan_Seite, Rect);
			}
		}

		#endregion
	}
}
