using System;
using System.IO;

namespace Kassa.Tests
{
	/// <summary>
	/// The example client data/kassa.prg, copied into a new temporary folder for one test so that
	/// nothing is written into the checkout.
	/// </summary>
	static class Beispiel
	{
		/// <summary>
		/// A new folder named strName_&lt;guid&gt; holding a copy of data/kassa.prg.
		/// </summary>
		public static string Kopie(string strName)
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (root != null && !File.Exists(Path.Combine(root, "data", "kassa.prg")))
				root = Path.GetDirectoryName(root);
			string dir = Path.Combine(Path.GetTempPath(), strName + "_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.Copy(Path.Combine(root, "data", "kassa.prg"), Path.Combine(dir, "kassa.prg"));
			return dir;
		}

		/// <summary>
		/// The copy in dir as the till's client, with its journal (lfd) and Finanz folder there.
		/// </summary>
		public static void Mandant(string dir)
		{
			Globals.Mandant = "kassa";
			Globals.ActualStammPath = dir + Path.DirectorySeparatorChar;
			Globals.iniVar.LfdPath = Path.Combine(dir, "lfd") + Path.DirectorySeparatorChar;
			Globals.iniVar.FinanzPath = Path.Combine(dir, "Finanz") + Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// Runs test with the main window on the loaded client, then stops the watcher and the
		/// threads the window started.
		/// </summary>
		public static void Hauptfenster(Action<MainForm> test)
		{
			MainForm form = new MainForm();
			try
			{
				test(form);
			}
			finally
			{
				FileWatcher.StopWatcher();
				Globals.StopAllThreads();
				form.Dispose();
			}
		}
	}
}
