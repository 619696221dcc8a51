using System;
using System.Security.Cryptography.X509Certificates;
using SCard;
using Kassa.SmartCard;

namespace DEP
{
	/// <summary>
	/// The reader with the signature card: Check looks through the readers for a card, reads its
	/// certificate and raises ReaderEvent when a card was put in or taken out; Sign lets the card
	/// sign a SHA-256 hash (ES256, R and S).
	/// </summary>
	public class CardReader
	{
		public event ReaderEventHandler ReaderEvent;

		public string Reader = "";
		public string CardSerial = "";
		public string Anbieter = "";
		public string strATR = "";
		public X509Certificate2 Cert = null;

		/// <summary>
		/// Returns true when a card is in one of the readers. A card taken out or put in (another
		/// certificate) since the last call raises ReaderEvent.
		/// </summary>
		public bool Check()
		{
			string strReader = "";
			X509Certificate2 cert = null;
			SCard_ReaderState state = new SCard_ReaderState();
			foreach (string r in SignaturKarte.ListReaders())
			{
				state = SignaturKarte.GetStatus(r);
				if ((state.m_dwEventState & (uint)CARD_STATE.PRESENT) == 0) continue;
				try
				{
					cert = new X509Certificate2(SignaturKarte.ReadCertificate(r));
					strReader = r;
					break;
				}
				catch (Exception)
				{
					// the card does not answer: it counts as not present
				}
			}
			string strSerial = cert != null ? cert.SerialNumber : "";
			if (strSerial == CardSerial) return Reader.Length > 0;

			if (CardSerial.Length > 0) Raise(false);
			Reader = strReader;
			CardSerial = strSerial;
			Cert = cert;
			Anbieter = cert != null ? SignaturKarte.Anbieter : "";
			strATR = cert != null ? new ATR(state).strAttribute() : "";
			if (CardSerial.Length > 0) Raise(true);
			return Reader.Length > 0;
		}

		void Raise(bool bInserted)
		{
			var handler = ReaderEvent;
			if (handler != null)
				handler(new ReaderEventArgs { Inserted = bInserted, Reader = Reader, CardSerial = CardSerial });
		}

		/// <summary>
		/// Throws when there is no card or the card fails.
		/// </summary>
		public byte[] Sign(byte[] hash)
		{
			return SignaturKarte.Sign(Reader, hash);
		}
	}
}
