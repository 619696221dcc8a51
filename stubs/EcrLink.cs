// Stand-in part shared by the SDK stand-ins stubs/Hobex.ECR.Terminal (Hobex.ECR.Terminal.dll) and
// stubs/TimApi (TimApi.dll): the link to the payment-terminal stand-in stubs/ecr_terminal.py on loopback.
// One request per connection: the request line "OP;key=value;..." goes out, the terminal answers with
// tab-separated lines until "E":  S text W|B (display, W = waiting for card/PIN), R code text (result,
// code 00 = approved), F name value (RECEIPTNO, TXID, TIP, VERSION, CVM), M / C / K line (merchant,
// customer and short customer receipt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace EcrStandIn
{
	internal class EcrAnswer
	{
		public string Code = "";
		public string Text = "";
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
		public List<string> Merchant = new List<string>();
		public List<string> Customer = new List<string>();
		public List<string> Short = new List<string>();

		public bool IsOk { get { return Code == "00"; } }

		public string Field(string name)
		{
			return Fields.TryGetValue(name, out string v) ? v : "";
		}
	}

	internal class EcrLink
	{
		readonly string ip;
		readonly int port;
		readonly int connectTimeout;
		readonly int resultTimeout;
		TcpClient client;
		bool bAborted;

		public EcrLink(string _ip, int _port, int _connectTimeout, int _resultTimeout)
		{
			ip = string.IsNullOrEmpty(_ip) ? "127.0.0.1" : _ip;
			port = _port;
			connectTimeout = _connectTimeout;
			resultTimeout = _resultTimeout;
		}

		/// <summary>
		/// Sends one request and reads the answer. onStatus gets every display text with the
		/// waiting-for-card flag. Throws IOException when the terminal cannot be reached, does not
		/// answer in time or the request is aborted.
		/// </summary>
		public EcrAnswer Request(string op, Action<string, bool> onStatus, params string[] keyValues)
		{
			bAborted = false;
			StringBuilder req = new StringBuilder(op);
			for (int i = 0; i + 1 < keyValues.Length; i += 2)
				req.Append(';').Append(keyValues[i]).Append('=').Append((keyValues[i + 1] ?? "").Replace(";", ",").Replace("\n", " "));

			EcrAnswer ans = new EcrAnswer();
			using (TcpClient c = new TcpClient())
			try
			{
				client = c;
				try
				{
					if (!c.ConnectAsync(ip, port).Wait(connectTimeout))
						throw new IOException(string.Format("Terminal {0}:{1} antwortet nicht", ip, port));
				}
				catch (AggregateException e)
				{
					throw new IOException(string.Format("Keine Verbindung zum Terminal {0}:{1}", ip, port), e.InnerException);
				}
				c.ReceiveTimeout = resultTimeout;
				NetworkStream ns = c.GetStream();
				StreamWriter wr = new StreamWriter(ns, new UTF8Encoding(false)) { NewLine = "\n" };
				StreamReader rd = new StreamReader(ns, Encoding.UTF8);
				wr.WriteLine(req.ToString());
				wr.Flush();

				string line;
				while (true)
				{
					try
					{
						line = rd.ReadLine();
					}
					catch (Exception e)
					{
						if (bAborted)
							throw new IOException("Abbruch", e);
						throw new IOException("Zeit abgelaufen", e);
					}
					if (line == null)
						throw new IOException(bAborted ? "Abbruch" : "Verbindung zum Terminal unterbrochen");
					string[] p = line.Split('\t');
					switch (p[0])
					{
						case "S": onStatus?.Invoke(p.Length > 1 ? p[1] : "", p.Length > 2 && p[2] == "W"); break;
						case "R": ans.Code = p.Length > 1 ? p[1] : ""; ans.Text = p.Length > 2 ? p[2] : ""; break;
						case "F": if (p.Length > 2) ans.Fields[p[1]] = p[2]; break;
						case "M": ans.Merchant.Add(p.Length > 1 ? p[1] : ""); break;
						case "C": ans.Customer.Add(p.Length > 1 ? p[1] : ""); break;
						case "K": ans.Short.Add(p.Length > 1 ? p[1] : ""); break;
						case "E": return ans;
					}
				}
			}
			finally
			{
				client = null;
			}
		}

		/// <summary>
		/// Ends a running request: its connection is closed and Request throws "Abbruch".
		/// Returns false when no request is running.
		/// </summary>
		public bool Abort()
		{
			TcpClient c = client;
			if (c == null)
				return false;
			bAborted = true;
			c.Close();
			return true;
		}
	}
}
