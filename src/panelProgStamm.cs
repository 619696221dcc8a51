using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Kassa	{
	/// <summary>
	/// Plain master-data page of panelProg: the section's records in a list on the left and one
	/// edit row per public field or property of the record type. Every edit goes into the record
	/// at once (the other rows are shown again, as some members show the same data), so leaving
	/// the panel in any way (Fertig, Esc) saves it with the master data. A setup object of the
	/// record (the scanner or mobile setup of a system setting) gets a row per member of its own.
	/// Right mouse on a row gives its value to all records of the section.
	/// </summary>
	public class panelProgStamm:panelProgBase
	{
		/// <summary>
		/// One edit row: the record member and the control that shows it.
		/// </summary>
		protected class Feld
		{
			public MemberInfo member;
			public Type typ;
			public Control ctrl;
			/// <summary>
			/// The setup object the member belongs to; null for a member of the record itself.
			/// </summary>
			public Feld teil;
			object Ziel(IStamm stamm)
			{
				return teil==null ? stamm : teil.Get(stamm);
			}
			public object Get(IStamm stamm)
			{
				object ziel=Ziel(stamm);
				if(ziel==null)
					return null;
				if(member is FieldInfo fi)
					return fi.GetValue(ziel);
				return ((PropertyInfo)member).GetValue(ziel,null);
			}
			public void Set(IStamm stamm,object wert)
			{
				object ziel=Ziel(stamm);
				if(ziel==null)
					return;
				if(member is FieldInfo fi)
					fi.SetValue(ziel,wert);
				else
					((PropertyInfo)member).SetValue(ziel,wert,null);
			}
		}

		public string strTitel;
		protected ListBox lstAuswahl;
		protected TableLayoutPanel panelFelder;
		protected List<Feld> felder=new List<Feld>();
		Feld feldText;

		public panelProgStamm(string _strSection,string _strTitel)
		{
			strSection=_strSection;
			strTitel=_strTitel;

			lstAuswahl=new ListBox(){Dock=DockStyle.Left,Width=300,IntegralHeight=false,DrawMode=DrawMode.OwnerDrawFixed,ItemHeight=22};
			lstAuswahl.DrawItem+=lstAuswahl_DrawItem;
			lstAuswahl.SelectedIndexChanged+=(s,e)=>SelectListBoxClicked(lstAuswahl);
			panelFelder=new TableLayoutPanel(){Dock=DockStyle.Fill,AutoScroll=true,ColumnCount=2,Padding=new Padding(10,5,20,5)};
			panelFelder.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			panelFelder.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100F));
			Controls.Add(panelFelder);
			Controls.Add(lstAuswahl);

			AllowDrop=true;
			DragEnter+=(s,e)=>Drop_DragEnter(e);
			DragDrop+=(s,e)=>ImportDrop(e);

			IStamm muster=string.IsNullOrEmpty(strSection) ? null : FileStamm.newStammFromSection(strSection);
			if(muster!=null)
				FelderAnlegen(muster.GetType());
			// The table gives its free height to its last row: an empty one, so that the last label stays beside its field.
			panelFelder.Controls.Add(new Label(){AutoSize=true});
		}
		/// <summary>
		/// False when the master data has no record type for the section.
		/// </summary>
		public bool IsGueltig
		{
			get { return felder.Count>0; }
		}

		static bool Editierbar(Type typ)
		{
			if(typ.IsArray)
				return typ.GetArrayRank()==1 && typ.GetElementType()!=typeof(bool) && Editierbar(typ.GetElementType());
			return typ.IsEnum || typ==typeof(string) || typ==typeof(bool) || typ==typeof(Color) || typ==typeof(int) || typ==typeof(long)
				|| typ==typeof(uint) || typ==typeof(short) || typ==typeof(byte) || typ==typeof(float) || typ==typeof(double) || typ==typeof(decimal);
		}
		void FelderAnlegen(Type typRecord,Feld teil=null)
		{
			panelFelder.SuspendLayout();
			foreach(MemberInfo m in typRecord.GetMembers(BindingFlags.Public|BindingFlags.Instance))
			{
				Type typ=null;
				if(m is FieldInfo fi && !fi.IsInitOnly && !fi.IsLiteral)
					typ=fi.FieldType;
				if(m is PropertyInfo pi && pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length==0)
					typ=pi.PropertyType;
				// A setup object of the record (a class of this program) gets a row per member.
				if(typ!=null && teil==null && typ.IsClass && !typ.IsArray && typ.Assembly==typRecord.Assembly)
				{
					FelderAnlegen(typ,new Feld(){member=m,typ=typ});
					continue;
				}
				// Index is the record number of the navigation bar, Exist its check box.
				if(typ==null || m.Name=="Index" || m.Name=="Exist" || !Editierbar(typ))
					continue;
				Feld feld=new Feld(){member=m,typ=typ,teil=teil};
				feld.ctrl=FeldControl(feld);
				Label lb=new Label(){Text=teil==null ? m.Name : teil.member.Name+"."+m.Name,AutoSize=true,Anchor=AnchorStyles.Left};
				lb.MouseUp+=(s,e)=>Feld_MouseUp(feld,e);
				feld.ctrl.MouseUp+=(s,e)=>Feld_MouseUp(feld,e);
				panelFelder.Controls.Add(lb);
				panelFelder.Controls.Add(feld.ctrl);
				felder.Add(feld);
				// The list names a record by its Display, else by its key (system settings), else by
				// its first text.
				if(teil==null && ((typ==typeof(string) && (feldText==null || m.Name=="Display")) || m.Name=="key"))
					feldText=feld;
			}
			panelFelder.ResumeLayout();
		}
		Control FeldControl(Feld feld)
		{
			if(feld.typ==typeof(bool))
			{
				CheckBox ch=new CheckBox(){AutoSize=true};
				ch.CheckedChanged+=(s,e)=>FeldGeaendert(feld);
				return ch;
			}
			if(feld.typ==typeof(Color))
			{
				Button but=new Button(){Width=100,Height=30,Tag=Color.Empty};
				but.Click+=(s,e)=>
				{
					Color col=ColorFromDlg((Color)but.Tag,but);
					but.Tag=col;
					but.BackColor=Color.FromArgb(255,col);
					FeldGeaendert(feld);
				};
				return but;
			}
			if(feld.typ.IsEnum)
			{
				ComboBox cb=new ComboBox(){DropDownStyle=ComboBoxStyle.DropDownList,Width=250};
				cb.Items.AddRange(Enum.GetNames(feld.typ));
				cb.SelectedIndexChanged+=(s,e)=>FeldGeaendert(feld);
				return cb;
			}
			if(feld.typ==typeof(int) && feld.member.Name=="nFont")
			{
				Button but=new Button(){Width=150,Height=30};
				but.Click+=(s,e)=>
				{
					but.Text=(selectSchrift_Click(nFont_from_Button(but),null)+1).ToString()+". Schrift";
					FeldGeaendert(feld);
				};
				return but;
			}
			TextBox ed=new TextBox(){Width=feld.typ==typeof(string) || feld.typ.IsArray ? 400 : 150};
			if(feld.typ!=typeof(string) && !feld.typ.IsArray)
				ed.KeyPress+=ZiffOnly_KeyPress;
			ed.TextChanged+=(s,e)=>FeldGeaendert(feld);
			return ed;
		}
		void FeldGeaendert(Feld feld)
		{
			if(bNumChange || nIndex<0)
				return;
			IStamm stamm=Globals.StammDaten.getIStammElement(strSection,nIndex,false,false);
			if(stamm==null)
				return;
			feld.Set(stamm,WertLesen(feld,feld.Get(stamm)));
			bNumChange=true;
			foreach(Feld f in felder)
				if(f!=feld)
					WertZeigen(f,stamm);
			bNumChange=false;
			RefreshListBoxItem(stamm);
		}

		static string WertText(object wert)
		{
			if(wert is Array arr)
			{
				string[] strArr=new string[arr.Length];
				for(int i=0;i<arr.Length;i++)
					strArr[i]=arr.GetValue(i)?.ToString() ?? "";
				return string.Join(";",strArr);
			}
			return wert?.ToString() ?? "";
		}
		void WertZeigen(Feld feld,IStamm stamm)
		{
			object wert=feld.Get(stamm);
			// A member of a setup the record does not have (the scanner of another setting) is
			// greyed out and empty.
			feld.ctrl.Enabled=feld.teil==null || feld.teil.Get(stamm)!=null;
			if(!feld.ctrl.Enabled)
			{
				if(feld.ctrl is CheckBox ch0)
					ch0.Checked=false;
				else if(feld.ctrl is ComboBox cb0)
					cb0.SelectedIndex=-1;
				else
					feld.ctrl.Text="";
				return;
			}
			if(feld.ctrl is CheckBox ch)
				ch.Checked=(bool)wert;
			else if(feld.typ==typeof(Color))
			{
				feld.ctrl.Tag=(Color)wert;
				feld.ctrl.BackColor=Color.FromArgb(255,(Color)wert);
			}
			else if(feld.ctrl is ComboBox cb)
				cb.SelectedIndex=cb.Items.IndexOf(Enum.GetName(feld.typ,wert) ?? "");
			else if(feld.ctrl is Button)
				feld.ctrl.Text=((int)wert+1).ToString()+". Schrift";
			else
				feld.ctrl.Text=WertText(wert);
		}
		/// <summary>
		/// Reads one edit row; text that does not parse for the member's type keeps the old value,
		/// and an array keeps its length.
		/// </summary>
		object WertLesen(Feld feld,object alt)
		{
			if(feld.ctrl is CheckBox ch)
				return ch.Checked;
			if(feld.typ==typeof(Color))
				return (Color)feld.ctrl.Tag;
			if(feld.ctrl is ComboBox cb)
				return cb.SelectedIndex<0 ? alt : Enum.Parse(feld.typ,(string)cb.SelectedItem);
			if(feld.ctrl is Button)
				return nFont_from_Button((Button)feld.ctrl);
			if(feld.typ.IsArray)
			{
				if(alt==null)
					return null;
				Array arr=(Array)((Array)alt).Clone();
				string[] strArr=feld.ctrl.Text.Split(';');
				for(int i=0;i<arr.Length && i<strArr.Length;i++)
					arr.SetValue(Parse(strArr[i],feld.typ.GetElementType(),arr.GetValue(i)),i);
				return arr;
			}
			return Parse(feld.ctrl.Text,feld.typ,alt);
		}
		static object Parse(string str,Type typ,object alt)
		{
			if(typ==typeof(string))
				return str;
			try
			{
				return Convert.ChangeType(str.Trim(),typ);
			}
			catch(Exception)
			{
				return alt;
			}
		}

		public override ListBox getListBox()
		{
			return lstAuswahl;
		}
		public override void ReInitDlg()
		{
			panelNavi_Visible(true,strTitel);
			panelExpImp_Visible(true);
			// A system setting is made when first asked for (FileStamm.getStammSystem): the page asks
			// for every one of its section, so that the list offers each.
			if(FileStamm.newStammFromSection(strSection) is StammSystem)
				foreach(StammSystem.Key k in Enum.GetValues(typeof(StammSystem.Key)))
					if(StammSystem.KeySection(k,false)==strSection)
						Globals.StammDaten.getStammSystem(k);
			SelectListBoxFill();
			int n=nIndex;
			if(n<0 && lstAuswahl.Items.Count>0)
				n=((IStamm)lstAuswahl.Items[0]).Index;
			WriteToDlg(n);
		}
		public override void WriteToDlg(int n)
		{
			if(n<0)
				n=0;
			IStamm stamm=Globals.StammDaten.getIStammElement(strSection,n,true,false);
			if(stamm==null)
				return;
			bNumChange=true;
			nIndex=stamm.Index;
			Prog_edNummer.Text=(nIndex+1).ToString();
			Prog_chExist.Checked=stamm.Exist;
			foreach(Feld feld in felder)
				WertZeigen(feld,stamm);
			SelectListBox(stamm);
			bNumChange=false;
		}
		public override void ReadFromDlg()
		{
			if(nIndex<0)
				return;
			IStamm stamm=Globals.StammDaten.getIStammElement(strSection,nIndex,false,false);
			if(stamm==null)
				return;
			stamm.Exist=Prog_chExist.Checked;
			RefreshListBoxItem(stamm);
		}
		public override void Exist_CheckedChanged()
		{
			if(bNumChange)
				return;
			ReadFromDlg();
		}
		public override void SelectEdit()
		{
			if(felder.Count>0)
				felder[0].ctrl.Focus();
		}
		public override bool Paste()
		{
			if(!Clipboard.ContainsFileDropList())
				return false;
			ImportClipBoard();
			return true;
		}

		void Feld_MouseUp(Feld feld,MouseEventArgs e)
		{
			if(e.Button!=MouseButtons.Right || nIndex<0 || !feld.ctrl.Enabled)
				return;
			ReadFromDlg();
			IStamm stamm=Globals.StammDaten.getIStammElement(strSection,nIndex,false,false);
			if(stamm==null)
				return;
			object wert=feld.Get(stamm);
			SetForAll<IStamm>(strSection,s=>feld.Set(s,wert is Array arr ? arr.Clone() : wert));
			SelectListBoxFill();
			WriteToDlg(nIndex);
		}
		void lstAuswahl_DrawItem(object sender,DrawItemEventArgs e)
		{
			Brush br=lst_DrawBackGround(sender,e);
			if(br==null)
				return;
			IStamm stamm=(IStamm)lstAuswahl.Items[e.Index];
			string strText=feldText==null ? stamm.ToString() : feldText.Get(stamm)?.ToString();
			lst_DrawNummerText(sender,e,br,0,stamm.Index+1,strText ?? "");
		}
	}
}
