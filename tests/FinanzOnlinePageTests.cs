/*
 * Runs the FinanzOnline page of panelProg end to end against a FinanzOnlineServer on loopback. The
 * test writes the server's URL into the master data, opens the page through the entry in the
 * program panel's list, fills the form fields it finds by name and clicks send. SignaturKarte is
 * given a key file in a temporary folder and marked as inserted. The first send registers the card
 * into the master data. A second send with a different PIN must come back with the login error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SCard;
using Xunit;

namespace Kassa.Tests
{
	/// <summary>
	/// The FinanzOnline page of panelProg sends against the web service stand-in on loopback.
	/// </summary>
	[Collection("Globals")]
	public class FinanzOnlinePageTests
	{
		/// <summary>
		/// Walks the control tree depth first, yielding each child before its own children, so
		/// lookups by type and name reach controls nested at any depth of the page.
		/// </summary>
		static IEnumerable<Control> Alle(Control c)
		{
			foreach (Control k in c.Controls)
			{
				yield return k;
				foreach (Control kk in Alle(k))
					yield return kk;
			}
		}

		static string Senden(Control seite)
		{
			// Single throws when the name is missing or appears twice, so a renamed or duplicated
			// answer label fails here.
			Label lb = Alle(seite).OfType<Label>().Single(l => l.Name == "FO_lbAntwort");
			Alle(seite).OfType<Button>().Single(b => b.Name == "FO_butSenden").PerformClick();
			DateTime ende = DateTime.Now.AddSeconds(20);
			// The label starts with "Sende " while a send is under way. The loop pumps the message
			// queue so the page can replace that text, and gives up after 20 s, returning whatever
			// text then stands.
			while (lb.Text.StartsWith("Sende ") && DateTime.Now < ende)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return lb.Text;
		}

		[Fact]
		public void Seite_registriert_die_neue_Karte_und_meldet_die_falsche_PIN()
		{
			string dir = Path.Combine(Path.GetTempPath(), "fopage_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// Card and master data are static state. SignaturStatus must use the same FileStamm as
			// Globals, so the card the page registers can be read back below.
			SignaturKarte.KeyFile = Path.Combine(dir, "karte.key");
			SignaturKarte.Eingesteckt = true;
			SignaturKarte.Ausgefallen = false;
			Globals.StammDaten = new FileStamm { FileName = Path.Combine(dir, "kassa.prg") };
			SignaturStatus.StammDaten = Globals.StammDaten;
			FinanzOnlineServer server = new FinanzOnlineServer();
			// The server accepts only this TID/BENID/PIN triple, so the later PIN999 is refused at
			// login.
			server.AddTeilnehmer("TID12345", "BENID1", "PIN123");
			server.Start();
			try
			{
				// The DatenKassaFO object is built only to store the server's URL on
				// Globals.StammDaten.
				new DatenKassaFO(Globals.StammDaten, null).FO_URL = server.URL;
				using (Form form = new Form())
				{
					panelProg prog = new panelProg() { Dock = DockStyle.Fill };
					form.Controls.Add(prog);
					form.Show();
					ListBox lst = Alle(prog).OfType<ListBox>().First(l => l.Items.Contains("FinanzOnline"));
					lst.SelectedIndex = lst.Items.IndexOf("FinanzOnline");
					Control seite = Alle(prog).OfType<panelProgFinanzOnline>().Single();
					Alle(seite).OfType<ComboBox>().Single(c => c.Name == "FO_cbArt").SelectedItem = "REGISTRIEREN";
					Alle(seite).OfType<TextBox>().Single(t => t.Name == "FO_edTID").Text = "TID12345";
					Alle(seite).OfType<TextBox>().Single(t => t.Name == "FO_edBENID").Text = "BENID1";
					Alle(seite).OfType<TextBox>().Single(t => t.Name == "FO_edPIN").Text = "PIN123";

					// the card is not yet in the master data: the page takes it from the reader
					Assert.Equal("Übertragung OK", Senden(seite));
					// The entry the page created is looked up by the serial the reader reports for
					// the card.
					StammSignatur sig = Globals.StammDaten.getStammSignatur(SignaturStatus.GetSignatur(CHECKSIG.vorhanden).reader.CardSerial);
					Assert.Equal("AT8", sig.strAnbieter);

					// other credentials log in anew
					Alle(seite).OfType<TextBox>().Single(t => t.Name == "FO_edPIN").Text = "PIN999";
					Assert.StartsWith("FinanzOnline Login: Die Anmeldedaten (TID, BENID, PIN) sind ungültig.", Senden(seite));
				}
			}
			finally
			{
				server.Stop();
				// Deleting the folder can fail while a file in it is still open; the error is
				// ignored so it does not replace the test's own result.
				try { Directory.Delete(dir, true); } catch (Exception) { }
			}
		}
	}
}
