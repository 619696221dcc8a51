using System;
using System.Windows.Forms;
using DEP;

namespace Kassa	{
	/// <summary>
	/// FinanzOnline page of panelProg: the till's FinanzOnline settings (section
	/// StammKassaFO.strSection, e.g. FO_URL) as on every master-data page, and below them the
	/// sending of a report to FinanzOnline with the participant's credentials. FinanzOnlineThread
	/// logs in and sends in the background; its answer is shown here.
	/// </summary>
	public class panelProgFinanzOnline:panelProgStamm
	{
		ComboBox FO_cbArt;
		TextBox FO_edTID;
		TextBox FO_edBENID;
		TextBox FO_edPIN;
		CheckBox FO_chTest;
		TextBox FO_edGrund;
		Label FO_lbAntwort;
		/// <summary>
		/// Kept between sends for its session; new when the entered credentials change.
		/// </summary>
		FinanzOnlineCredentials cred=new FinanzOnlineCredentials();

		public panelProgFinanzOnline():base(StammKassaFO.strSection,"FinanzOnline")
		{
			FlowLayoutPanel panel=new FlowLayoutPanel(){Dock=DockStyle.Bottom,Height=130,Padding=new Padding(10,5,10,5)};
			FO_cbArt=new ComboBox(){Name="FO_cbArt",DropDownStyle=ComboBoxStyle.DropDownList,Width=250};
			FO_cbArt.Items.AddRange(Enum.GetNames(typeof(FinanzOnline.ART)));
			FO_cbArt.SelectedIndex=(int)FinanzOnline.ART.KAS_STATUS;
			FO_edTID=new TextBox(){Name="FO_edTID",Width=130};
			FO_edBENID=new TextBox(){Name="FO_edBENID",Width=130};
			FO_edPIN=new TextBox(){Name="FO_edPIN",Width=130,UseSystemPasswordChar=true};
			FO_chTest=new CheckBox(){Name="FO_chTest",Text="Test",AutoSize=true,Checked=true};
			FO_edGrund=new TextBox(){Name="FO_edGrund",Width=400};
			Button FO_butSenden=new Button(){Name="FO_butSenden",Text="Senden",Width=90,Height=40};
			FO_butSenden.Click+=(s,e)=>Senden();
			FO_lbAntwort=new Label(){Name="FO_lbAntwort",AutoSize=true,Margin=new Padding(10,12,3,3)};
			panel.Controls.AddRange(new Control[]{FO_cbArt,new Label(){Text="TID",AutoSize=true},FO_edTID,new Label(){Text="BENID",AutoSize=true},FO_edBENID,
			                                     new Label(){Text="PIN",AutoSize=true},FO_edPIN,FO_chTest,new Label(){Text="Grund / Beleg",AutoSize=true},FO_edGrund,FO_butSenden,FO_lbAntwort});
			Controls.Add(panel);
		}

		/// <summary>
		/// Sends the chosen report. A report of the signature unit goes for the card in the reader
		/// (or the last one seen); a card not yet in the master data gets a new StammSignatur record
		/// with its serial, provider and certificate, so that it can be registered.
		/// </summary>
		void Senden()
		{
			if(cred.strTID!=FO_edTID.Text || cred.strBENID!=FO_edBENID.Text || cred.strPin!=FO_edPIN.Text)
				cred=new FinanzOnlineCredentials(){strTID=FO_edTID.Text,strBENID=FO_edBENID.Text,strPin=FO_edPIN.Text};
			cred.bTest=FO_chTest.Checked;
			if(cred.needLogonDlg())
			{
				FO_lbAntwort.Text="TID, BENID und PIN eingeben";
				return;
			}
			FinanzOnline.ART art=(FinanzOnline.ART)Enum.Parse(typeof(FinanzOnline.ART),(string)FO_cbArt.SelectedItem);
			StammSignatur sig=null;
			if(FinanzOnline.IsSig(art) || art==FinanzOnline.ART.STATUS)
			{
				SignaturRet ret=SignaturStatus.GetSignatur(CHECKSIG.vorhanden);
				sig=ret.sig ?? (ret.anyCard ? SignaturAnlegen(ret.reader) : null);
				if(sig==null)
				{
					FO_lbAntwort.Text=ret.Message;
					return;
				}
			}
			FinanzOnlineThread thread=new FinanzOnlineThread { logDelegate = Globals.KassaLog.ErrorFormat, SendParam = new FinanzOnlineStartParam { sig = sig, KassaFO = new DatenKassaFO(Globals.StammDaten, Globals.KassaLog.ErrorFormat), art = art, strParam = FO_edGrund.Text, FO_cred = cred } };
			thread.Fertig+=(s,e)=>BeginInvoke((Action)(()=>FO_lbAntwort.Text=e.strMeldung));
			FO_lbAntwort.Text="Sende "+FinanzOnline.strArt(art);
			thread.Start();
		}
		static StammSignatur SignaturAnlegen(CardReader reader)
		{
			int n=0;
			while(Globals.StammDaten.IStammExist(n,StammSignatur.strSection))
				n++;
			StammSignatur sig=(StammSignatur)Globals.StammDaten.getIStammElement(StammSignatur.strSection,n,true);
			sig.strSerial=reader.CardSerial;
			sig.strAnbieter=reader.Anbieter;
			sig.Cert=reader.Cert;
			sig.Exist=true;
			return sig;
		}
	}
}
