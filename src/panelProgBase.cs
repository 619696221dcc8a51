/*
 * Base user control for panels that edit master-data records (IStamm) of one section, named by
 * strSection, with a navigation bar, an optional list box, and CSV import and export. Subclasses
 * supply the list box and the form logic through the virtual hooks getListBox, WriteToDlg,
 * ReadFromDlg, Paste, SelectEdit and panelKeyDown. Navigation by number field, PageUp/PageDown or
 * list click all end in ReadWrite: it saves the shown record, loads the record at the new index
 * and reloads the main form. nIndex holds the current record, and the filter fields limit which
 * records navigation and the list offer. bNumChange is set while code changes the list itself, so
 * the change handlers do not reload records.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Linq;

using Kassa.Dialoge;

namespace Kassa	{
	[System.ComponentModel.Designer("System.Windows.Forms.Design.ControlDesigner, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public class panelProgBase:System.Windows.Forms.UserControl
	{
		public Panel panelNavi;
		public TextBox Prog_edNummer;
		public CheckBox Prog_chExist;
		/// <summary>
		/// While true, edNummer_TextChanged and SelectListBoxClicked ignore events;
		/// SelectListBoxFill and RefreshListBoxItem set it around their own selection changes.
		/// </summary>
		public bool bNumChange;
		public bool bFilterExist=true;
		public bool bFilterEnable=false;
		/// <summary>
		/// Lower and upper index bounds for the list. In SelectListBoxFill with bFilterExist, a
		/// maximum of zero or less means no upper bound; without bFilterExist, a negative maximum
		/// means one past the last record.
		/// </summary>
		public int nFilterMin=-1;
		public int nFilterMax=-1;
		/// <summary>
		/// Zero-based index of the record shown in the form; -1 means none.
		/// </summary>
		public int nIndex=-1;
		public string strSection;
		
		/// <summary>
		/// Control whose BackColor previews colours while ColorFromDlg's dialog is open; null at
		/// all other times, so ColorHandler then does nothing.
		/// </summary>
		Control aktColControl;
		/// <summary>
		/// Returns the colour picked in the dialog, or the passed colour if the dialog does not end
		/// with OK. While the dialog is open, each Gewaehlt event paints ctrl's BackColor as a
		/// preview.
		/// </summary>
		public Color ColorFromDlg(Color color,Control ctrl)
		{
			aktColControl=ctrl;
			MyColorDialog colorDlg=new MyColorDialog(false);
			colorDlg.selBackColor=color;
			colorDlg.SetColorBut();
			colorDlg.Gewaehlt+=ColorHandler;
			if(colorDlg.ShowDialog(this)== DialogResult.OK)
			{
				color=colorDlg.selBackColor;
			}
			aktColControl=null;
			return color;
		}
		private void ColorHandler(ColorWahlEventArgs we)
		{
			if(aktColControl==null)
				return;
			aktColControl.BackColor=we.color;
		}
		/// <summary>
		/// Opens the font choice preset to nFont and returns the chosen number, or nFont unchanged
		/// if not OK. If a label is given, it is shown in the chosen font.
		/// </summary>
		public int selectSchrift_Click(int nFont,Label lb)
		{
			dlgFontWahl dlg=new dlgFontWahl();
			dlg.nFont=nFont;
			if(dlg.ShowDialog(this)==DialogResult.OK)
			{
				if(lb!=null)
					lb.Font=Globals.StammDaten.getStammFont(dlg.nFont,false,900);
				return dlg.nFont;
			}
			return nFont;
		}
		/// <summary>
		/// Reads the number before the first dot of the button text and returns it minus one, so
		/// "4. Schrift" gives 3. If the text does not parse, TryParse sets nFont to 0 and the
		/// result is -1.
		/// </summary>
		public int nFont_from_Button(Button but)
		{
			string[] strArr=but.Text.Split(".".ToCharArray());
			int nFont=3;
			if(strArr != null && strArr.Length>0)
			{
				int.TryParse(strArr[0],out nFont);
			}
			return (nFont-1);
		}
		/// <summary>
		/// The number field is one-based and records are zero-based, so the text "5" loads record
		/// 4. Text that is not a number is ignored.
		/// </summary>
		public void edNummer_TextChanged(object sender, EventArgs e)
		{
			if(bNumChange)
				return;
			int num=nIndex+1;
			if(int.TryParse(((TextBox)sender).Text.Trim(),out num))
			{
				ReadWrite(num-1);
			}
		}
		/// <summary>
		/// Finds the navigation controls by name, so panelNavi must contain children with exactly
		/// these names.
		/// </summary>
		public void panelNavi_Visible(bool bVisible,string strText)
		{
			panelNavi.Controls["Prog_edNummer"].Visible=bVisible;
			panelNavi.Controls["Prog_butPrev"].Visible=bVisible;
			panelNavi.Controls["Prog_butNext"].Visible=bVisible;
			panelNavi.Controls["Prog_chExist"].Visible=bVisible;
			((Label)panelNavi.Controls["Prog_lbUeberschrift"]).Text=strText;
		}
		public void panelExpImp_Visible(bool bVisible)
		{
			panelNavi.Controls["Prog_butImport"].Visible=bVisible;
			panelNavi.Controls["Prog_butExport"].Visible=bVisible;
		}

		/// <summary>
		/// Lets through only digits, control keys such as Backspace, comma, period and minus, so
		/// decimal and negative numbers can be typed in either notation.
		/// </summary>
		public void ZiffOnly_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled= !(Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar) || e.KeyChar==','  || e.KeyChar=='.' || e.KeyChar=='-');
		}
		/// <summary>
		/// nDir is -1 for back and 1 for forward; ChangeToNext applies the filters and stays on the
		/// current record when there is no neighbour.
		/// </summary>
		public void NextPrev(int nDir)
		{
			int num=0;
			num=ChangeToNext(nDir);
			ReadWrite(num);
			SelectEdit();
		}

		/// <summary>
		/// Handled is set true first, so the paging keys are swallowed. All other keys get the
		/// result of Paste or of the subclass's panelKeyDown.
		/// </summary>
		public void Prog_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled=true;
			if ( e.KeyCode == Keys.Prior) // PageUp
			{
				NextPrev(-1);
				return;
			}
			if ( e.KeyCode == Keys.Next) // PageDown
			{
				NextPrev(1);
				return;
			}
			if (e.Control && e.KeyCode == Keys.V)
			{
				e.Handled=Paste();
				return;
			}
			e.Handled=panelKeyDown(sender,e);
		}
		/// <summary>
		/// Returns the index of the next record in direction nS that passes the panel's filters, or
		/// the current nIndex if StammDaten finds none.
		/// </summary>
		public int ChangeToNext(int nS)
		{
			IStamm stamm=Globals.StammDaten.getNextStammElement(strSection,nIndex,nS,nFilterMin,nFilterMax,bFilterExist,bFilterEnable);
			if(stamm==null)
				return nIndex;
			return stamm.Index;
		}
		public virtual bool panelKeyDown(object sender, KeyEventArgs e)
		{
			return false;
		}
		/// <summary>
		/// The order matters: ReadFromDlg must store the edits of the current record before
		/// WriteToDlg fills the controls with record n, or those edits would be lost.
		/// </summary>
		public void ReadWrite(int n)
		{
			ReadFromDlg();
			WriteToDlg(n);
			Globals.MainFormPtr.ReLoad_from_Stamm();
		}
		public void Drop_DragEnter(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}
		/// <summary>
		/// Only the first file on the clipboard's file-drop list is imported.
		/// </summary>
		public void ImportClipBoard()
		{
			System.Collections.Specialized.StringCollection sc=System.Windows.Forms.Clipboard.GetFileDropList();
			if(sc.Count>0)
			{
				Import(sc[0],null);
			}
		}
		public void ImportDrop(DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] strArr=(string[])e.Data.GetData(DataFormats.FileDrop);
				if(strArr.Length==0) 
					return;
				Import(strArr[0],null);
			}
		}
		/// <summary>
		/// Without a section, imports into the panel's own section: the list is emptied first and
		/// refilled afterwards. With a section, another section is imported and the list is left
		/// alone. Without a file, an open dialog asks for one. Yes deletes the existing data, No
		/// overwrites it, and any other answer cancels the import.
		/// </summary>
		public void Import(String file=null, string _strSection=null)
		{
			bool bOnlySection=string.IsNullOrEmpty(_strSection);
			if(bOnlySection)
				_strSection=strSection;
			if(string.IsNullOrEmpty(file))
			{
				OpenFileDialog openFileDialog1 = new OpenFileDialog() ;
				openFileDialog1.AddExtension=true;
				openFileDialog1.CheckFileExists=true;
				openFileDialog1.DereferenceLinks=true;
				openFileDialog1.Filter=_strSection+" Programm|*.csv|Prog|*.prg|Alle|*.*";
				openFileDialog1.InitialDirectory=Globals.StammDaten.ImportExportPfadLang;
				openFileDialog1.Multiselect=false;
				openFileDialog1.Title=_strSection+" Programm Import";
				if(openFileDialog1.ShowDialog(this)!=DialogResult.OK)
					return;
				file=openFileDialog1.FileName;
			}
			DialogResult dlgRes=MyMessageBox.Show(this,"Import: "+Path.GetFileName(file)+"\nvorhandene Daten löschen?",
			             MessageBoxButtons.YesNoCancel,false,"Löschen","Überschreiben");
			if(dlgRes != DialogResult.Yes && dlgRes != DialogResult.No)
				return;
			bool bClear=(dlgRes==DialogResult.Yes);
			// A blank record of the section supplies the CSV column header that Import uses; an
			// unknown section yields null and stops the import.
			IStamm stamm=FileStamm.newStammFromSection(_strSection);
			if(stamm == null)
			{
				Globals.KassaLog.ErrorFormat("Import "+file+" ungültige Section: "+_strSection);
				return;
			}
			if(bOnlySection)
			{
				//Per Button import, alle Daten bereinigen/löschen.
				ListBox lb=getListBox();
				lb.BeginUpdate();
				nIndex=-1;
				if(lb!=null)
					lb.Items.Clear();
				lb.EndUpdate();
			}
			int num=Globals.StammDaten.Import(file,_strSection,stamm.CsvHead,bClear,-1,-1);
			if(bOnlySection)
			{
				// After a refill that found records, the first record becomes current. Note that
				// nIndex is still -1 from the clearing above if the list stayed empty.
				if(SelectListBoxFill()>0)
					nIndex=0;
				WriteToDlg(nIndex);
				if(getListBox().Items.Count>0)
					getListBox().SelectedIndex=nIndex;
			}
			MyMessageBox.Show(this,string.Format("{0} Datensätze importiert",num),
			                                     MessageBoxButtons.OK,false,null,null);
		}
		/// <summary>
		/// Writes the whole section to a CSV file chosen in a save dialog. Only the PLU section
		/// asks whether to export all columns or a part of them; cancelling that question ends the
		/// export.
		/// </summary>
		public void Export(string _strSection=null)
		{
			if(string.IsNullOrEmpty(_strSection))
				_strSection=strSection;
			bool bColAll=true;
			if(_strSection=="PLU")
			{
				DialogResult resSpalten=MyMessageBox.Show(this,_strSection+": Alle Spalten Exportieren?",MessageBoxButtons.YesNoCancel,false,"Komplett","Teilexport");
				if(resSpalten==DialogResult.Yes)
				{
					bColAll=true;
				}
				else if(resSpalten==DialogResult.No)
				{
					bColAll=false;
				}
				else
					return;
			}
			SaveFileDialog saveFileDialog1 = new SaveFileDialog() ;
			saveFileDialog1.AddExtension=true;
			saveFileDialog1.CheckFileExists=false;
			// The dialog's own overwrite prompt is off because the existing-file check below asks
			// with MyMessageBox instead.
			saveFileDialog1.OverwritePrompt=false;
			saveFileDialog1.DereferenceLinks=true;
			saveFileDialog1.Filter=_strSection+" Programm|*.csv|Prog|*.prg|Alle|*.*";
			saveFileDialog1.InitialDirectory=Globals.StammDaten.ImportExportPfadLang;
			saveFileDialog1.FileName=_strSection+".csv";
			saveFileDialog1.Title=_strSection+" Programm Export";
			DialogResult res=saveFileDialog1.ShowDialog(this);
			if(res!=DialogResult.OK)
				return;
			if(System.IO.File.Exists(saveFileDialog1.FileName))
			{
				res=MyMessageBox.Show(this,Path.GetFileName(saveFileDialog1.FileName)+" existiert bereits\nÜberschreiben?",
				             MessageBoxButtons.YesNo,false);
				if(res!=DialogResult.Yes)
					return;
			}
			int num=Globals.StammDaten.Export(saveFileDialog1.FileName,_strSection,bColAll,-1,-1,0,false,false);
			MyMessageBox.Show(this,string.Format("{0} Datensätze exportiert",num),
			                                     MessageBoxButtons.OK,false,null,null);
		}

		/// <summary>
		/// Subclasses that show a list return it here; null makes the list helpers return early.
		/// </summary>
		public virtual ListBox getListBox()
		{
			return null;
		}
		public virtual bool Paste()
		{
			return false;
		}
		public virtual void SelectEdit()
		{}
		public virtual void ReInitDlg()
		{}
		public virtual void WriteToDlg(int n)
		{}
		public virtual void ReadFromDlg()
		{}
		public virtual void Exist_CheckedChanged()
		{
		}
		/// <summary>
		/// Redraws the list entry of a changed record. Nothing happens when the current index lies
		/// outside the filter range. A record not yet in the list causes a full refill; otherwise
		/// clearing and restoring the selection forces the redraw, with bNumChange set so no reload
		/// starts.
		/// </summary>
		public void RefreshListBoxItem(IStamm stamm)
		{
			ListBox lb=getListBox();
			if(lb==null)
				return;
			if(nIndex<nFilterMin || (nFilterMax>0 && nIndex>=nFilterMax))
				return;
			if(SelectListBoxFind(lb,stamm)<0)
			{
				SelectListBoxFill();
				return;
			}
			bNumChange=true;
			int i=lb.SelectedIndex;
			lb.SelectedIndex=-1;
			lb.SelectedIndex=i;
			bNumChange=false;
		}
		/// <summary>
		/// Loads the record behind the clicked entry through ReadWrite, which first saves the
		/// record being left.
		/// </summary>
		public void SelectListBoxClicked(ListBox lb)
		{
			if(bNumChange)
				return;
			if(lb.SelectedIndex<0)
				return;
			IStamm stamm=(IStamm)lb.SelectedItem;
			ReadWrite(stamm.Index);
		}
		/// <summary>
		/// Matches entries by record Index, not by object, and returns the list position or -1.
		/// </summary>
		public int SelectListBoxFind(ListBox lb,IStamm item)
		{
			for (var i = 0; i < lb.Items.Count; i++)
			{
				if(((IStamm)lb.Items[i]).Index==item.Index)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Puts the new record object in the slot of the one with the same Index, so the list shows
		/// current data. If no entry matches, SelectedIndex becomes -1 and the selection is
		/// cleared.
		/// </summary>
		public int SelectListBox(IStamm item)
		{
			ListBox lb=getListBox();
			if(lb==null)
				return 0;
			int nExistIndex=SelectListBoxFind(lb,item);
			if(nExistIndex>=0)
				lb.Items[nExistIndex]=item;
			lb.SelectedIndex=nExistIndex;
			return nExistIndex;
		}
		/// <summary>
		/// Rebuilds the list and reselects the current record, returning the number of entries.
		/// With bFilterExist, stored records are filtered by index range and state. Without it,
		/// every index in the range is fetched, so empty slots are listed too.
		/// </summary>
		public int SelectListBoxFill(int nSparte=-1)
		{
			ListBox lb=getListBox();
			if(lb==null)
				return 0;
			bNumChange=true;
			lb.BeginUpdate();
			int aktIndex=nIndex;
			int nSelIndex=-1;
			int nLbIndex=-1;
			lb.Items.Clear();
			List<IStamm> stammListe=Globals.StammDaten.getIStammDaten(strSection);
			if (bFilterExist)
			{
				foreach (IStamm istamm in stammListe)
				{
					// With nSparte of zero or more, PLU records skip the index range check and are
					// filtered by their nSparte value below instead.
					if(!((nSparte>=0 && istamm.GetType()==typeof(StammPLU))
					     || (istamm.Index>=nFilterMin && (nFilterMax<=0 || istamm.Index<nFilterMax))))
						continue;
					if(nSparte>=0 && istamm.GetType()==typeof(StammPLU))
					{
						StammPLU pa=istamm as StammPLU;
						if(pa!=null && pa.nSparte!=nSparte)
							continue;
					}
					// The current record is always listed. With bFilterEnable off, every existing
					// record is listed; with it on, the next branch also needs Enable.
					if(istamm.Index==aktIndex || (istamm.Exist && !bFilterEnable))
                    {
						lb.Items.Add(istamm);
					    nLbIndex++;
						if(istamm.Index==aktIndex)
							nSelIndex=nLbIndex;
					}
					else if(istamm.Index==aktIndex || (istamm.Exist && istamm.Enable))
                    {
                        lb.Items.Add(istamm);
						nLbIndex++;
						if(istamm.Index==aktIndex)
							nSelIndex=nLbIndex;
					}
				}
			}
			else
			{
				var nMax=nFilterMax;
				if(nMax<0)
				{
					// For an unlimited range, the loop ends after the last stored record, so a
					// last index of 41 gives nMax 42. An empty or null list gives 1.
					nMax=(stammListe?.LastOrDefault()?.Index).GetValueOrDefault()+1;
				}
				for (int i = nFilterMin;i<nMax;i++)
				{
					IStamm istamm=Globals.StammDaten.getIStammElement(strSection,i,true,false);
					lb.Items.Add(istamm);
					nLbIndex++;
					if(istamm.Index==aktIndex)
						nSelIndex=nLbIndex;
				}
			}
			if(lb.Items.Count>0)
			{
				lb.SelectedIndex=nSelIndex;
			}
			else
			{
				// When no entry passed the filters, record 0 is shown without a selection, so the
				// returned count can be 1 although nothing matched.
				IStamm stamm=Globals.StammDaten.getIStammElement(strSection,0,false,false);
				if(stamm!=null)
					lb.Items.Add(stamm);
			}
			lb.EndUpdate();
			bNumChange=false;
			return lb.Items.Count;
		}

		/// <summary>
		/// Owner-draw handler for tab headers. The strip right of the last tab gets the parent's
		/// background, the selected tab its page colour, the other tabs ControlLight, and each
		/// title is centred in its tab rectangle.
		/// </summary>
		public void tabCtrl_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;
			TabControl tc=(TabControl)sender;
			SolidBrush backBrush = new SolidBrush(tc.Parent.BackColor);
			Rectangle tabRect = tc.GetTabRect(tc.TabPages.Count-1);
			Rectangle backRect=new Rectangle();
			backRect.Location = new Point(tabRect.Right, 0);
			backRect.Size = new Size(tc.Right-backRect.Left, tabRect.Height+1);
			e.Graphics.FillRectangle(backBrush, backRect);
			TabPage tp=tc.TabPages[e.Index];
			Brush foreBrush = new SolidBrush(tp.ForeColor);
			Rectangle curTabRect = tc.GetTabRect(e.Index);
			if(e.State==DrawItemState.Selected)
				g.FillRectangle(new SolidBrush(tp.BackColor), e.Bounds);
			else
				g.FillRectangle(new SolidBrush(SystemColors.ControlLight), e.Bounds);
			Font f = e.Font;
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			g.DrawString(tp.Text, f, foreBrush, curTabRect, new StringFormat(sf));
		}
 		/// <summary>
 		/// Paints an entry's background and returns the brush for its text, or null for an index
 		/// outside the list, which callers must check. Records that do not exist or are disabled
 		/// get grey text. Non-existing ones that are not selected also get the Control colour as
 		/// background.
 		/// </summary>
 		public Brush lst_DrawBackGround(object sender, DrawItemEventArgs e)
		{
			ListBox lb=(sender as ListBox);
			if(e.Index<0 || e.Index>=lb.Items.Count)
				return null;
			Brush br=((e.State & DrawItemState.Selected)==DrawItemState.Selected)
				    ?SystemBrushes.HighlightText
				    :new SolidBrush(e.ForeColor);
			if (lb.Items[e.Index].GetType().GetInterface("IStamm") ==  typeof(IStamm))
            {
                IStamm IStamm=(IStamm)lb.Items[e.Index];
                if(!IStamm.Exist || !IStamm.Enable)
                    br=SystemBrushes.GrayText;
				if((e.State & DrawItemState.Selected)!=DrawItemState.Selected && !IStamm.Exist)
				{
					Brush BackBrush=SystemBrushes.Control;
					e.Graphics.FillRectangle(BackBrush,e.Bounds);
				}
				else
					e.DrawBackground();
			}
			else
				e.DrawBackground();
			return br;
		}
 		/// <summary>
 		/// Draws the number right-aligned in a column as wide as strMeasure after szPos, then the
 		/// text 5 pixels further. With szPos 0, a column width of 30 and a width of 8 for "7", the
 		/// number starts at 22 and the text at 35; that text start is returned. An empty strMeasure
 		/// leaves out the number.
 		/// </summary>
 		public float lst_DrawNummerText(object sender, DrawItemEventArgs e,Brush br,float szPos,int nNummer,string strText,string strMeasure=" 000")
		{
			float szLbl=0;
			if(!string.IsNullOrEmpty(strMeasure))
			{
				szLbl=e.Graphics.MeasureString(strMeasure, e.Font).Width;
				szPos+=szLbl;
				string strN=nNummer.ToString();
				float szN=e.Graphics.MeasureString(strN, e.Font).Width;
				e.Graphics.DrawString(strN , e.Font , br,szPos-szN,e.Bounds.Top+1);
			}
			szPos+=5;
			// Question marks become spaces and pairs of spaces become one; the single Replace pass
			// does not shorten runs of three or more spaces to one.
			string str=strText.Replace('?',' ').Replace("  "," ");
			e.Graphics.DrawString(str , e.Font , br,szPos,e.Bounds.Top+1);
			return szPos;
		}
		#region SetForAll
		/// <summary>
		/// Asks for confirmation, then lets StammDaten apply the action to every record of the
		/// section.
		/// </summary>
		public void SetForAll<T>(string Section, Action<T> action)
		{
			if(MyMessageBox.Show(this,"Alle ändern?",MessageBoxButtons.YesNo,false)!=DialogResult.Yes)
				return;
			Globals.StammDaten.WithAll<T>(Section,action);
        }
        #endregion
		/// <summary>
		/// Walks up the parents to the first control whose type is exactly panelProg, so subclasses
		/// do not match; returns null if there is none.
		/// </summary>
		public panelProg getPanelProg()
		{
			Control parent=this.Parent;
			while(parent!=null)
			{
				if(parent.GetType()==typeof(panelProg))
					break;
				parent=parent.Parent;
			}
			return parent as panelProg;
		}
	}
}
