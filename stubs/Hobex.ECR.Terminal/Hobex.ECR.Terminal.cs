// Stand-in for the card-terminal SDK Hobex.ECR.Terminal.dll (namespaces Hobex.ECR.Terminal, .Tecs, .ZVT,
// .Config, .Logger): only the members that src/ECR_Hobex*.cs and src/Logger.cs call. The clients talk to the
// payment-terminal stand-in stubs/ecr_terminal.py at the address and port of the terminal's master data
// (plain TCP on loopback, see stubs/EcrLink.cs; TLS and the real terminal protocols are not part of it).
using System;
using System.Globalization;
using EcrStandIn;

namespace Hobex.ECR.Config
{
	public static class ConfigByte
	{
		internal static byte Value;

		public static void SetConfigByte(byte b)
		{
			Value = b;
		}
	}
}

namespace Hobex.ECR.Terminal.Logger
{
	public interface ILogger
	{
		void Debug(object message);
		void Debug(object message, Exception exception);
		void DebugFormat(string format, params object[] args);
		void DebugFormat(IFormatProvider provider, string format, params object[] args);
		void DebugFormat(string format, object arg0);
		void DebugFormat(string format, object arg0, object arg1);
		void DebugFormat(string format, object arg0, object arg1, object arg2);
		void Info(object message);
		void Info(object message, Exception exception);
		void InfoFormat(string format, params object[] args);
		void InfoFormat(IFormatProvider provider, string format, params object[] args);
		void InfoFormat(string format, object arg0);
		void InfoFormat(string format, object arg0, object arg1);
		void InfoFormat(string format, object arg0, object arg1, object arg2);
		void Warn(object message);
		void Warn(object message, Exception exception);
		void WarnFormat(string format, params object[] args);
		void WarnFormat(IFormatProvider provider, string format, params object[] args);
		void WarnFormat(string format, object arg0);
		void WarnFormat(string format, object arg0, object arg1);
		void WarnFormat(string format, object arg0, object arg1, object arg2);
		void Error(object message);
		void Error(object message, Exception exception);
		void ErrorFormat(string format, params object[] args);
		void ErrorFormat(IFormatProvider provider, string format, params object[] args);
		void ErrorFormat(string format, object arg0);
		void ErrorFormat(string format, object arg0, object arg1);
		void ErrorFormat(string format, object arg0, object arg1, object arg2);
		void Fatal(object message);
		void Fatal(object message, Exception exception);
		void FatalFormat(string format, params object[] args);
		void FatalFormat(IFormatProvider provider, string format, params object[] args);
		void FatalFormat(string format, object arg0);
		void FatalFormat(string format, object arg0, object arg1);
		void FatalFormat(string format, object arg0, object arg1, object arg2);
	}

	public static class LogManager
	{
		internal static ILogger Logger;

		public static void SetLogger(ILogger l)
		{
			Logger = l;
		}
	}
}

namespace Hobex.ECR.Terminal
{
	public class IntermediateStatus
	{
		public string MessageDE;
	}

	public class InfoEventArgs : EventArgs
	{
		public IntermediateStatus IntermediateStatusInformation;
		public string Message;
	}

	public class Response
	{
		public bool IsOk;
		public string ResponseText;
		public string ResponseCode;
		public string SwVersion;
		public string ReceiptNo;
		public string TransactionId;
		public double TipAmount;
		public string MerchantReceipt;
		public string CustomerReceipt;
		public string ShortCustomerReceipt;
	}

	/// <summary>
	/// One terminal client: every request is one exchange with the terminal stand-in. Amounts go
	/// out in cents.
	/// </summary>
	public abstract class ECRBase
	{
		public delegate void CallbackHandler(object sender, InfoEventArgs e);
		public event CallbackHandler TerminalCallback;

		public string Password;
		public string Language;

		readonly EcrLink link;
		readonly string kind;
		readonly string tid;

		protected ECRBase(string _kind, string _tid, string ip, int port, int connectTimeout, int resultTimeout)
		{
			kind = _kind;
			tid = _tid ?? "";
			link = new EcrLink(ip, port, connectTimeout, resultTimeout);
		}

		static string Cents(double amount)
		{
			return ((long)Math.Round(amount * 100.0)).ToString(CultureInfo.InvariantCulture);
		}

		Response Request(string op, params string[] keyValues)
		{
			string[] kv = new string[keyValues.Length + 8];
			kv[0] = "kind"; kv[1] = kind; kv[2] = "tid"; kv[3] = tid; kv[4] = "lang"; kv[5] = Language ?? "DE";
			kv[6] = "cfg"; kv[7] = Hobex.ECR.Config.ConfigByte.Value.ToString("X2");
			keyValues.CopyTo(kv, 8);

			Logger.LogManager.Logger?.InfoFormat("{0} {1}", kind, op);
			EcrAnswer a = link.Request(op, (text, bWait) =>
			{
				TerminalCallback?.Invoke(this, new InfoEventArgs { Message = text, IntermediateStatusInformation = new IntermediateStatus { MessageDE = text } });
			}, kv);
			Logger.LogManager.Logger?.InfoFormat("{0} {1}: {2} {3}", kind, op, a.Code, a.Text);

			double tip = 0;
			if (long.TryParse(a.Field("TIP"), out long nTip))
				tip = nTip / 100.0;
			return new Response
			{
				IsOk = a.IsOk,
				ResponseCode = a.Code,
				ResponseText = a.Text,
				SwVersion = a.Field("VERSION"),
				ReceiptNo = a.Field("RECEIPTNO"),
				TransactionId = a.Field("TXID"),
				TipAmount = tip,
				MerchantReceipt = string.Join("\n", a.Merchant),
				CustomerReceipt = string.Join("\n", a.Customer),
				ShortCustomerReceipt = string.Join("\n", a.Short),
			};
		}

		public Response Logon() { return Request("LOGON", "pw", Password); }
		public Response Logoff() { return Request("LOGOFF"); }
		public Response Purchase(double a) { return Request("PURCHASE", "amount", Cents(a)); }
		public Response Cancel(double a, string id) { return Request("REVERSAL", "amount", Cents(a), "ref", id); }
		public Response Refund(double a) { return Request("REFUND", "amount", Cents(a)); }
		public Response PreAuth(double a) { return Request("PREAUTH", "amount", Cents(a)); }
		public Response PreAuth(double a, string tx) { return Request("PREAUTH", "amount", Cents(a), "ref", tx); }
		public Response Capture(double a, string tx) { return Request("CAPTURE", "amount", Cents(a), "ref", tx); }
		public Response PreauthCancel(double a, string tx) { return Request("PRECANCEL", "amount", Cents(a), "ref", tx); }
		public Response CloseBatch() { return Request("BALANCE"); }
		public Response Status() { return Request("STATUS"); }
		public Response Diagnosis() { return Request("DIAGNOSIS"); }

		/// <summary>
		/// Breaks off the running request (its caller gets an "Abbruch" exception).
		/// </summary>
		public Response Abort()
		{
			bool bRunning = link.Abort();
			return new Response { IsOk = bRunning, ResponseCode = bRunning ? "00" : "", ResponseText = bRunning ? "Abbruch" : "nicht aktiv" };
		}
	}
}

namespace Hobex.ECR.Terminal.Tecs
{
	public class TecsClient : Hobex.ECR.Terminal.ECRBase
	{
		public TecsClient(string tid, string pw, string ip, int port, int resultTimeout, bool ssl, string lang, string currency)
			: base("TECS", tid, ip, port, 5000, resultTimeout)
		{
			Password = pw;
			Language = lang;
		}
	}
}

namespace Hobex.ECR.Terminal.ZVT
{
	public class ZVTClient : Hobex.ECR.Terminal.ECRBase
	{
		public ZVTClient(string ip, int port, int connectTimeout, int resultTimeout, byte configByte, bool bLogon)
			: base("ZVT", "", ip, port, connectTimeout, resultTimeout)
		{
		}
	}
}
