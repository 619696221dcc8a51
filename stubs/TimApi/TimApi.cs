// Stand-in for the card-terminal SDK TimApi.dll (namespace SIX.TimApi): only the members that src/ecr_six.cs
// calls. The terminal is the payment-terminal stand-in stubs/ecr_terminal.py at ConnectionIPString and
// ConnectionIPPort (plain TCP on loopback, see stubs/EcrLink.cs); the async calls run on a worker thread and
// raise their events from there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EcrStandIn;

namespace SIX.TimApi.Utility
{
	public class Logger
	{
		public enum Level { INFO }

		readonly string strFile;

		internal Logger(string logDir)
		{
			if (!string.IsNullOrEmpty(logDir))
				strFile = Path.Combine(logDir, DateTime.Now.ToString("yyyy-MM-dd") + "_TimApi.log");
		}

		public void log(Level level, string message)
		{
			if (strFile == null)
				return;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strFile)));
				File.AppendAllText(strFile, string.Format("{0:HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
			}
			catch (IOException)
			{
			}
		}
	}
}

namespace SIX.TimApi
{
	public class Constants
	{
		public enum ResultCode { DECLINED_CARD, ERROR_CARD, CARD_LOCKED, CARD_FAILURE, CARD_EXPIRED, CARD_DATE_FAILURE, CARD_NUMBER_INVALID, CURRENCY_INVALID, INVALID_PIN, NET_ERROR, TIMEOUT, OPERATION_CANCELED, NO_CONNECTION, CONNECTION_TIMEOUT, CARD_UNKNOWN }
		public enum CardReaderStatus { BUSY, WAIT_FOR_CARD_INC_PIN_INPUT }
		public enum ConnectionMode { INTERNET }
		public enum Cvm { PIN, SIGNATURE }
		public enum PrintFlag { SIGNATURE, STATEMENT }
		public enum ProtocolType { PaymentServer }
		public enum Recipient { MERCHANT, CARDHOLDER }
		public enum TransactionType { PURCHASE, CASH_REFUND, REVERSAL, PRE_AUTHORIZATION, PRE_AUTHORIZATION_PARTIAL, PRE_AUTHORIZATION_COMPLETION, PRE_AUTHORIZATION_CANCELLED }
	}

	public class TerminalSettings
	{
		public bool AutoCommit;
		public string IntegratorId;
		public string LogDir;
		public string TerminalId;
		public string ConnectionIPString = "127.0.0.1";
		public int ConnectionIPPort;
		public Constants.ConnectionMode ConnectionMode;
		public Constants.ProtocolType ProtocolType;
	}

	public class Receipt
	{
		public Constants.Recipient Recipient;
		public string Value;
	}

	public class PrintData
	{
		public List<Receipt> Receipts = new List<Receipt>();
	}

	public class TerminalStatus
	{
		public List<string> DisplayContent = new List<string>();
		public Constants.CardReaderStatus CardReaderStatus;
	}

	public class TimException : Exception
	{
		public Constants.ResultCode ResultCode;
		public string ErrorMessage;
		public string LocalizedMessage;

		public TimException(Constants.ResultCode code, string message) : base(message)
		{
			ResultCode = code;
			ErrorMessage = message;
			LocalizedMessage = message;
		}
	}

	public class Amount
	{
		internal long Value;
		internal string Currency;

		public Amount(long value, string currency)
		{
			Value = value;
			Currency = currency;
		}
	}

	public class TransactionData
	{
		public string TransSeq;
	}

	public class TransactionInformation
	{
		public string TransSeq;
		public string TransRef;
		public Constants.Cvm Cvm;
	}

	public static class ErrorMessages
	{
		public static string GetErrorMessage(Constants.ResultCode code, string text)
		{
			return string.IsNullOrEmpty(text) ? code.ToString() : code + ": " + text;
		}
	}

	public class PrintFormat
	{
		public List<Constants.PrintFlag> PrintFlags = new List<Constants.PrintFlag>();
		public int PrintWidth = 40;
	}

	public class PrintOptions
	{
		public PrintFormat Cardholder = new PrintFormat();
		public PrintFormat Merchant = new PrintFormat();
	}

	/// <summary>
	/// One terminal: each call is one exchange with the terminal stand-in. A declined or failed
	/// request throws TimException (sync) or hands it over in the completed event (async).
	/// </summary>
	public class Terminal : IDisposable
	{
		public class ActivateResponse { public PrintData PrintData = new PrintData(); }
		public class DeactivateResponse { public PrintData PrintData = new PrintData(); }
		public class TransactionResponse
		{
			public PrintData PrintData = new PrintData();
			public Constants.TransactionType TransactionType;
			public TransactionInformation TransactionInformation = new TransactionInformation();
		}
		public class TransactionCompletedEventArgs { public TimException TimError; public TransactionResponse TransactionResponse; }
		public class CommitCompletedEventArgs { public TimException TimError; public bool Cancelled; public PrintData PrintData; }
		public class BalanceCompletedEventArgs { public Exception Error; public TimException TimError; public TransactionResponse BalanceResponse; }

		public delegate void TerminalStatusChangedHandler(object sender, TerminalStatus s);
		public delegate void TransactionCompletedEventHandler(object sender, TransactionCompletedEventArgs e);
		public delegate void CommitCompletedEventHandler(object sender, CommitCompletedEventArgs e);
		public delegate void BalanceCompletedEventHandler(object sender, BalanceCompletedEventArgs e);

		public event TerminalStatusChangedHandler TerminalStatusChanged;
		public event TransactionCompletedEventHandler TransactionCompleted;
		public event CommitCompletedEventHandler CommitCompleted;
		public event BalanceCompletedEventHandler BalanceCompleted;

		public TerminalSettings Settings;
		public TransactionData TransactionData;
		public PrintOptions PrintOptions = new PrintOptions();
		public SIX.TimApi.Utility.Logger logger;

		readonly EcrLink link;

		public Terminal(TerminalSettings s)
		{
			Settings = s;
			logger = new SIX.TimApi.Utility.Logger(s.LogDir);
			link = new EcrLink(s.ConnectionIPString, s.ConnectionIPPort, 5000, 180000);
		}

		public void Dispose()
		{
			Disconnect();
		}

		public void Disconnect()
		{
			link.Abort();
		}

		public static void TimApiDispose()
		{
		}

		static readonly string[] opNames = { "PURCHASE", "REFUND", "REVERSAL", "PREAUTH", "PREPARTIAL", "CAPTURE", "PRECANCEL" };

		EcrAnswer Request(string op, params string[] keyValues)
		{
			string[] kv = new string[keyValues.Length + 6];
			kv[0] = "kind"; kv[1] = "SIX"; kv[2] = "tid"; kv[3] = Settings.TerminalId ?? "";
			kv[4] = "width"; kv[5] = PrintOptions.Cardholder.PrintWidth.ToString();
			keyValues.CopyTo(kv, 6);

			logger.log(SIX.TimApi.Utility.Logger.Level.INFO, op + " " + string.Join(" ", keyValues));
			EcrAnswer a;
			try
			{
				a = link.Request(op, (text, bWait) =>
				{
					TerminalStatus st = new TerminalStatus { CardReaderStatus = bWait ? Constants.CardReaderStatus.WAIT_FOR_CARD_INC_PIN_INPUT : Constants.CardReaderStatus.BUSY };
					st.DisplayContent.AddRange(text.Split('|'));
					TerminalStatusChanged?.Invoke(this, st);
				}, kv);
			}
			catch (IOException e)
			{
				logger.log(SIX.TimApi.Utility.Logger.Level.INFO, op + ": " + e.Message);
				throw new TimException(e.Message == "Abbruch" ? Constants.ResultCode.OPERATION_CANCELED : Constants.ResultCode.NO_CONNECTION, e.Message);
			}
			logger.log(SIX.TimApi.Utility.Logger.Level.INFO, op + ": " + a.Code + " " + a.Text);
			if (!a.IsOk)
				throw new TimException(a.Code == "05" ? Constants.ResultCode.DECLINED_CARD : Constants.ResultCode.CARD_FAILURE, a.Text);
			return a;
		}

		PrintData Receipts(EcrAnswer a)
		{
			PrintData pd = new PrintData();
			if (a.Merchant.Count > 0)
				pd.Receipts.Add(new Receipt { Recipient = Constants.Recipient.MERCHANT, Value = string.Join("\n", a.Merchant) });
			if (a.Customer.Count > 0)
				pd.Receipts.Add(new Receipt { Recipient = Constants.Recipient.CARDHOLDER, Value = string.Join("\n", a.Customer) });
			return pd;
		}

		public ActivateResponse Activate()
		{
			return new ActivateResponse { PrintData = Receipts(Request("LOGON")) };
		}

		public DeactivateResponse Deactivate()
		{
			return new DeactivateResponse { PrintData = Receipts(Request("LOGOFF")) };
		}

		public TransactionResponse Transaction(Constants.TransactionType type, Amount amount)
		{
			EcrAnswer a = Request(opNames[(int)type], "amount", amount.Value.ToString(), "cur", amount.Currency, "ref", TransactionData?.TransSeq ?? "");
			return new TransactionResponse
			{
				PrintData = Receipts(a),
				TransactionType = type,
				TransactionInformation = new TransactionInformation
				{
					TransSeq = a.Field("RECEIPTNO"),
					TransRef = a.Field("TXID"),
					Cvm = a.Field("CVM") == "SIGNATURE" ? Constants.Cvm.SIGNATURE : Constants.Cvm.PIN
				}
			};
		}

		public void TransactionAsync(Constants.TransactionType type, Amount amount)
		{
			new Thread(() =>
			{
				TransactionCompletedEventArgs e = new TransactionCompletedEventArgs();
				try
				{
					e.TransactionResponse = Transaction(type, amount);
				}
				catch (TimException te)
				{
					e.TimError = te;
				}
				TransactionCompleted?.Invoke(this, e);
			}) { IsBackground = true }.Start();
		}

		public void Commit()
		{
			Request("COMMIT");
		}

		public void CommitAsync()
		{
			new Thread(() =>
			{
				CommitCompletedEventArgs e = new CommitCompletedEventArgs();
				try
				{
					e.PrintData = Receipts(Request("COMMIT"));
				}
				catch (TimException te)
				{
					e.TimError = te;
					e.Cancelled = te.ResultCode == Constants.ResultCode.OPERATION_CANCELED;
				}
				CommitCompleted?.Invoke(this, e);
			}) { IsBackground = true }.Start();
		}

		public TransactionResponse Balance()
		{
			return new TransactionResponse { PrintData = Receipts(Request("BALANCE")) };
		}

		public void BalanceAsync()
		{
			new Thread(() =>
			{
				BalanceCompletedEventArgs e = new BalanceCompletedEventArgs();
				try
				{
					e.BalanceResponse = Balance();
				}
				catch (TimException te)
				{
					e.Error = te;
					e.TimError = te;
				}
				BalanceCompleted?.Invoke(this, e);
			}) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Breaks off the running request; it ends with OPERATION_CANCELED.
		/// </summary>
		public void Cancel()
		{
			link.Abort();
		}
	}
}
