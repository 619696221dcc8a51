using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Kassa	{
	/// <summary>
	/// System programming panel: the navigation bar (record number, previous/next, exist, import,
	/// export) on top, the list of master-data pages on the left and the active page beside it.
	/// The pages derive from panelProgBase and share the navigation controls.
	/// </summary>
	public class panelProg:System.Windows.Forms.UserControl
	{
		public StartWatchers StartWatchersDelegate;
		public StopWatchers StopWatchersDelegate;

		public Panel panelNavi;
		Label Prog_lbUeberschrift;
		TextBox Prog_edNummer;
		Button Prog_butPrev;
		Button Prog_butNext;
		CheckBox Prog_chExist;
		Button Prog_butImport;
		Button Prog_butExport;
		Button Prog_butKeyboard;
		Button Prog_butFertig;
		ListBox Prog_lstSeiten;
		Panel panelSeiten;

		List<panelProgBase> seiten=new List<panelProgBase>();
		panelProgBase aktPanel;
		/// <summary>
		/// Set while the file watchers are stopped by this panel, so they are started again only
		/// once.
		/// </summary>
		bool bWatcherGestoppt;

		public panelProg()
		{
			Font=new Font("Arial",12F);
			BackColor=SystemColors.Control;

			panelNavi=new FlowLayoutPanel();
			panelNavi.Dock=DockStyle.Top;
			panelNavi.Height=48;
			Prog_lbUeberschrift=new Label(){Name="Prog_lbUeberschrift",AutoSize=false,Width=220,Height=40,TextAlign=ContentAlignment.MiddleLeft,Font=new Font("Arial",14F,FontStyle.Bold)};
			Prog_edNummer=new TextBox(){Name="Prog_edNummer",Width=70,Margin=new Padding(3,10,3,3)};
			Prog_butPrev=new Button(){Name="Prog_butPrev",Text="◄",Width=50,Height=40};
			Prog_butNext=new Button(){Name="Prog_butNext",Text="►",Width=50,Height=40};
			Prog_chExist=new CheckBox(){Name="Prog_chExist",Text="Vorhanden",AutoSize=true,Margin=new Padding(10,12,3,3)};
			Prog_butImport=new Button(){Name="Prog_butImport",Text="Import",Width=90,Height=40};
			Prog_butExport=new Button(){Name="Prog_butExport",Text="Export",Width=90,Height=40};
			Prog_butKeyboard=new Button(){Name="Prog_butKeyboard",Text="Tastatur",Width=90,Height=40};
			Prog_butFertig=new Button(){Name="Prog_butFertig",Text="Fertig",Width=90,Height=40};
			panelNavi.Controls.AddRange(new Control[]{Prog_lbUeberschrift,Prog_edNummer,Prog_butPrev,Prog_butNext,Prog_chExist,
			                                           Prog_butImport,Prog_butExport,Prog_butKeyboard,Prog_butFertig});

			Prog_edNummer.TextChanged+=(s,e)=>aktPanel?.edNummer_TextChanged(s,e);
			Prog_edNummer.KeyPress+=(s,e)=>aktPanel?.ZiffOnly_KeyPress(s,e);
			Prog_butPrev.Click+=(s,e)=>aktPanel?.NextPrev(-1);
			Prog_butNext.Click+=(s,e)=>aktPanel?.NextPrev(1);
			Prog_chExist.CheckedChanged+=(s,e)=>aktPanel?.Exist_CheckedChanged();
			Prog_butImport.Click+=(s,e)=>aktPanel?.Import();
			Prog_butExport.Click+=(s,e)=>aktPanel?.Export();
			Prog_butKeyboard.Click+=(s,e)=>OnScreenKeyboard.Toggle();
			Prog_butFertig.Click+=Prog_butFertig_Click;

			Prog_lstSeiten=new ListBox(){Dock=DockStyle.Left,Width=200,IntegralHeight=false};
			Prog_lstSeiten.SelectedIndexChanged+=Prog_lstSeiten_SelectedIndexChanged;
			panelSeiten=new Panel(){Dock=DockStyle.Fill};

			// Fill first, then the sides, so the docked bars are laid out before the page area.
			Controls.Add(panelSeiten);
			Controls.Add(Prog_lstSeiten);
			Controls.Add(panelNavi);

			SeitenAnlegen();
			VisibleChanged+=panelProg_VisibleChanged;
		}

		/// <summary>
		/// One page per master-data section; a section the master data does not know is left out.
		/// </summary>
		void SeitenAnlegen()
		{
			SeiteAdd(new panelProgStamm("PLU","Artikel"));
			SeiteAdd(new panelProgStamm("Sparte","Sparten"));
			SeiteAdd(new panelProgStamm("Beilage","Beilagen"));
			SeiteAdd(new panelProgBediener());
			SeiteAdd(new panelProgStamm("ZahlArt","Zahlarten"));
			SeiteAdd(new panelProgStamm("Bereich","Bereiche"));
			SeiteAdd(new panelProgStamm("Schedule","Preisebenen"));
			SeiteAdd(new panelProgStamm(StammDrucker.strSection,"Drucker"));
			SeiteAdd(new panelProgStamm(StammSchank.strSection,"Schank"));
			SeiteAdd(new panelProgStamm("Mobile","Mobile Geräte"));
			SeiteAdd(new panelProgStamm(StammECR.strSection,"Kartenterminals"));
			SeiteAdd(new panelProgStamm(StammSchloss.strSection,"Kellnerschloss"));
			SeiteAdd(new panelProgStamm(StammDisplay.strSection,"Displays"));
			SeiteAdd(new panelProgStamm(StammEtikett.strSection,"Etiketten"));
			SeiteAdd(new panelProgStamm(StammEtikettElem.strSection,"Etikett-Elemente"));
			SeiteAdd(new panelProgStamm(StammLager.strSection,"Lager"));
			SeiteAdd(new panelProgStamm(StammEKBerater.strSection,"EKBerater"));
			SeiteAdd(new panelProgStamm(StammSystem.strSection,"System"));
			SeiteAdd(new panelProgFinanzOnline());
			SeiteAdd(new panelProgStamm(StammSignatur.strSection,"Signaturkarten"));
			SeiteAdd(new panelSystemLocal());
		}
		void SeiteAdd(panelProgBase seite)
		{
			panelProgStamm stammSeite=seite as panelProgStamm;
			if(stammSeite!=null && !stammSeite.IsGueltig)
				return;
			seite.panelNavi=panelNavi;
			seite.Prog_edNummer=Prog_edNummer;
			seite.Prog_chExist=Prog_chExist;
			seite.Dock=DockStyle.Fill;
			seite.Visible=false;
			panelSeiten.Controls.Add(seite);
			seiten.Add(seite);
			Prog_lstSeiten.Items.Add(stammSeite!=null ? stammSeite.strTitel : "System lokal");
		}

		public panelProgBase getActiveProgPanel()
		{
			return aktPanel;
		}
		/// <summary>
		/// Shows record n (1-based) on the active page, as if typed into the number box.
		/// </summary>
		public void Prog_SetNummer(int n)
		{
			Prog_edNummer.Text=n.ToString();
		}
		public void panelProg_KeyDown(object sender, KeyEventArgs e)
		{
			if(aktPanel!=null)
				aktPanel.Prog_KeyDown(sender,e);
		}

		void SeiteZeigen(panelProgBase seite)
		{
			if(seite==aktPanel)
				return;
			if(aktPanel!=null)
			{
				aktPanel.ReadFromDlg();
				aktPanel.Visible=false;
			}
			aktPanel=seite;
			aktPanel.Visible=true;
			aktPanel.ReInitDlg();
		}
		void Prog_lstSeiten_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(Prog_lstSeiten.SelectedIndex<0)
				return;
			SeiteZeigen(seiten[Prog_lstSeiten.SelectedIndex]);
		}
		/// <summary>
		/// While the panel is shown the file watchers are stopped, so a reload from file cannot
		/// overwrite the records being edited; on leaving the page is read back and the watchers
		/// run again.
		/// </summary>
		void panelProg_VisibleChanged(object sender, EventArgs e)
		{
			if(Visible)
			{
				if(StopWatchersDelegate!=null)
				{
					StopWatchersDelegate();
					bWatcherGestoppt=true;
				}
				if(aktPanel==null)
				{
					if(Prog_lstSeiten.Items.Count>0)
						Prog_lstSeiten.SelectedIndex=0;
				}
				else
					aktPanel.ReInitDlg();
				return;
			}
			if(aktPanel!=null)
				aktPanel.ReadFromDlg();
			if(bWatcherGestoppt && StartWatchersDelegate!=null)
			{
				bWatcherGestoppt=false;
				StartWatchersDelegate(Globals.StammDaten.FileName,null,Path.Combine(Globals.OffeneBons.FilePfadLFD,Path.GetFileName(Globals.OffeneBons.FileNameEnd)),Globals.StammDaten.ImportExportPfadLang);
			}
		}
		void Prog_butFertig_Click(object sender, EventArgs e)
		{
			if(aktPanel!=null)
				aktPanel.ReadFromDlg();
			if(Parent is MainForm MF)
				MF.switchBack();
		}
	}
}
