/*
 * Shows and edits this machine's local settings in Globals.StammDaten. ReInitDlg hides the
 * navigation and export/import panels, then calls WriteToDlg, which fills the controls while
 * bNumChange is set. Every user edit in a text box or checkbox goes through Geaendert, which sets
 * bGeaendert and calls ReadFromDlg straight away. ReadFromDlg copies all controls back, saves the
 * local section and clears the flag, so each keystroke or click is saved at once rather than on
 * leaving the page.
 */
using System;
using System.Windows.Forms;

namespace Kassa	{
	/// <summary>
	/// Page of panelProg for this machine's own settings (section StammSystem.strSectionLocal):
	/// the till ID (KassenID), the sales point (VK_Stelle) and the switches. The switches take
	/// effect at the next start, when Globals.LoadStamm copies them into TastLocal, TastPreis,
	/// TastPluNr, DruckLocal and ExtLocal.
	/// </summary>
	public class panelSystemLocal:panelProgBase
	{
		CheckBox chTastLocal;
		CheckBox chTastPreis;
		CheckBox chTastPluNr;
		CheckBox chDruckLocal;
		CheckBox chExtLocal;
		CheckBox chBackupUSB;
		TextBox edKassenID;
		TextBox edVK_Stelle;
		/// <summary>
		/// Set by a change in the dialog, so ReadFromDlg saves the local section only then.
		/// </summary>
		bool bGeaendert;

		public panelSystemLocal()
		{
			FlowLayoutPanel panel=new FlowLayoutPanel(){Dock=DockStyle.Fill,FlowDirection=FlowDirection.TopDown,Padding=new Padding(20)};
			panel.Controls.Add(new Label(){Text="Kassen-ID",AutoSize=true});
			edKassenID=new TextBox(){Name="edKassenID",Width=250};
			edKassenID.TextChanged+=Geaendert;
			panel.Controls.Add(edKassenID);
			panel.Controls.Add(new Label(){Text="VK-Stelle",AutoSize=true});
			edVK_Stelle=new TextBox(){Name="edVK_Stelle",Width=80};
			edVK_Stelle.KeyPress+=ZiffOnly_KeyPress;
			edVK_Stelle.TextChanged+=Geaendert;
			panel.Controls.Add(edVK_Stelle);
			chTastLocal=Neu(panel,"Tasten-Layout nur für diesen PC");
			chTastPreis=Neu(panel,"Preis auf den Tasten");
			chTastPluNr=Neu(panel,"PLU-Nummer auf den Tasten");
			chDruckLocal=Neu(panel,"Drucker nur für diesen PC");
			chExtLocal=Neu(panel,"Externe Geräte nur für diesen PC");
			chBackupUSB=Neu(panel,"Backup auf USB prüfen");
			Controls.Add(panel);
		}
		/// <summary>
		/// Wires each new checkbox to Geaendert so it saves on change. A switch added here must
		/// also be added to WriteToDlg and ReadFromDlg, or it will show and save nothing.
		/// </summary>
		CheckBox Neu(FlowLayoutPanel panel,string strText)
		{
			CheckBox ch=new CheckBox(){Text=strText,AutoSize=true,Margin=new Padding(3,8,3,8)};
			ch.CheckedChanged+=Geaendert;
			panel.Controls.Add(ch);
			return ch;
		}
		void Geaendert(object sender,EventArgs e)
		{
			// Skips the change events raised while WriteToDlg fills the controls.
			if(bNumChange)
				return;
			bGeaendert=true;
			ReadFromDlg();
		}
		public override void ReInitDlg()
		{
			panelNavi_Visible(false,"System lokal: "+Globals.MachinePC);
			panelExpImp_Visible(false);
			WriteToDlg(0);
		}
		public override void WriteToDlg(int n)
		{
			// Setting Text and Checked raises TextChanged and CheckedChanged. Without this flag,
			// the first assignment would save the other controls' stale values before they are
			// filled.
			bNumChange=true;
			edKassenID.Text=Globals.StammDaten.KassenID;
			edVK_Stelle.Text=Globals.StammDaten.VK_Stelle.ToString();
			chTastLocal.Checked=Globals.StammDaten.sysTastLocal;
			chTastPreis.Checked=Globals.StammDaten.sysTastPreis;
			chTastPluNr.Checked=Globals.StammDaten.sysTastPluNr;
			chDruckLocal.Checked=Globals.StammDaten.sysDruckLocal;
			chExtLocal.Checked=Globals.StammDaten.sysExtLocal;
			chBackupUSB.Checked=Globals.StammDaten.sysCheckBackupUSB;
			bNumChange=false;
		}
		public override void ReadFromDlg()
		{
			// Returns early when nothing was edited, so WriteToDlg or a call from the caller does
			// not rewrite the section.
			if(!bGeaendert)
				return;
			Globals.StammDaten.KassenID=edKassenID.Text;
			Globals.StammDaten.VK_Stelle=helper.Ziff(edVK_Stelle.Text,Globals.StammDaten.VK_Stelle);
			Globals.StammDaten.sysTastLocal=chTastLocal.Checked;
			Globals.StammDaten.sysTastPreis=chTastPreis.Checked;
			Globals.StammDaten.sysTastPluNr=chTastPluNr.Checked;
			Globals.StammDaten.sysDruckLocal=chDruckLocal.Checked;
			Globals.StammDaten.sysExtLocal=chExtLocal.Checked;
			Globals.StammDaten.sysCheckBackupUSB=chBackupUSB.Checked;
			Globals.StammDaten.Save(StammSystem.strSectionLocal);
			bGeaendert=false;
		}
	}
}
