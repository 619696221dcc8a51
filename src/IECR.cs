/*
 * Declares the ECRArt operation kinds and the IECR contract. Amounts are passed as long. Sync
 * variants hand back a message through an out string. Async variants return only a bool, and
 * isInProgress and IsRunning report the state afterwards.
 */
using System.Collections.Generic;

namespace Kassa
{
	public enum ECRArt { Kauf, Reversal, Refund, PreAuth, PrePartial, PreCapture, PreCancel }

	interface IECR
	{
		bool DllExists();
		bool canReverse
		{
			get;
		}

		string getReverse
		{
			get;
		}

		string strReceiptNo { get; set; }
		string strTransactionID { get; set; }
		long getTip
		{
			get;
		}

		bool isInProgress
		{
			get;
		}

		bool PurchaseSync(long nBetrag, out string strMeldung);
		bool PurchaseAsync(long nBetrag);

		bool ReversalAsync(long nBetrag);
		/// <summary>
		/// This overload names the receipt to reverse in addition to the amount.
		/// </summary>
		bool ReversalAsync(string strReceipt, long nBetrag);

		bool RefundSync(long nBetrag, out string strMeldung);
		bool RefundAsync(long nBetrag);

		bool PreAuthAsync(long nBetrag, string strTxId);
		bool PreAuthPartialAsync(long nBetrag, string strTxId);
		bool PreAuthCaptureAsync(long nBetrag, string strTxId);
		bool PreAuthCancleAsync(long nBetrag, string strTxId);

		/// <summary>
		/// Returns both a message and a list of receipt lines through out parameters.
		/// </summary>
		bool BalanceSync(out string strMeldung, out List<string> listBeleg);
		bool BalanceAsync();

		bool Abort(out string strMeldung);

		void Exit(string reason);
		void Stop();

		bool IsRunning();
	}
}
