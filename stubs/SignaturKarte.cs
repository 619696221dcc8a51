// Stand-in for the RKSV signature card in its PC/SC smart-card reader (signature creation device).
// DEP.CardReader reaches the reader and the card only through this class. The card creates its own
// P-256 key and a self-signed certificate on first use, keeps both in a file, and signs SHA-256
// hashes with ES256 (BouncyCastle; Mono has no ECDsa). Ausgefallen makes every signature fail,
// Eingesteckt = false takes the card out of the reader.
using System;
using System.IO;
using BcX509 = Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;

namespace SCard
{
	public static class SignaturKarte
	{
		public const string ReaderName = "Signaturkarte Leser 0";

		/// <summary>Provider code the card's certificate belongs to (AT8 = simulation).</summary>
		public static string Anbieter = "AT8";
		public static bool Eingesteckt = true;
		public static bool Ausgefallen = false;
		/// <summary>File holding the card's key and certificate; created on first use.</summary>
		public static string KeyFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Signaturkarte.key");

		static readonly byte[] atr = { 0x3B, 0x82, 0x80, 0x01, 0x31, 0x4B };
		static ECPrivateKeyParameters key;
		static byte[] cert;
		static string keyFileGeladen;

		public static string[] ListReaders() { return new[] { ReaderName }; }

		/// <summary>Reader state with PRESENT or EMPTY and the card's answer-to-reset.</summary>
		public static SCard_ReaderState GetStatus(string reader)
		{
			SCard_ReaderState st = new SCard_ReaderState { m_szReader = reader, m_rgbAtr = new byte[32] };
			if (reader != ReaderName) { st.m_dwEventState = (uint)CARD_STATE.UNKNOWN; return st; }
			st.m_dwEventState = (uint)(Eingesteckt ? CARD_STATE.PRESENT : CARD_STATE.EMPTY);
			if (Eingesteckt)
			{
				Array.Copy(atr, st.m_rgbAtr, atr.Length);
				st.m_cbAtr = (uint)atr.Length;
			}
			return st;
		}

		/// <summary>The card's certificate (DER).</summary>
		public static byte[] ReadCertificate(string reader)
		{
			Karte(reader);
			return (byte[])cert.Clone();
		}

		/// <summary>ES256 over a SHA-256 hash: R and S, 32 bytes each.</summary>
		public static byte[] Sign(string reader, byte[] hash)
		{
			Karte(reader);
			if (Ausgefallen) throw new IOException("Signaturkarte antwortet nicht");
			ECDsaSigner signer = new ECDsaSigner(new HMacDsaKCalculator(new Sha256Digest()));
			signer.Init(true, key);
			BigInteger[] rs = signer.GenerateSignature(hash);
			byte[] ret = new byte[64];
			rs[0].ToByteArrayUnsigned().CopyTo(ret, 32 - rs[0].ToByteArrayUnsigned().Length);
			rs[1].ToByteArrayUnsigned().CopyTo(ret, 64 - rs[1].ToByteArrayUnsigned().Length);
			return ret;
		}

		static void Karte(string reader)
		{
			if (reader != ReaderName || !Eingesteckt) throw new IOException("Keine Karte im Leser " + reader);
			if (key != null && keyFileGeladen == KeyFile) return;
			if (File.Exists(KeyFile))
			{
				string[] l = File.ReadAllLines(KeyFile);
				key = (ECPrivateKeyParameters)PrivateKeyFactory.CreateKey(Convert.FromBase64String(l[0]));
				cert = Convert.FromBase64String(l[1]);
			}
			else
			{
				ECKeyPairGenerator gen = new ECKeyPairGenerator();
				gen.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
				AsymmetricCipherKeyPair kp = gen.GenerateKeyPair();
				key = (ECPrivateKeyParameters)kp.Private;

				BcX509.X509V3CertificateGenerator cg = new BcX509.X509V3CertificateGenerator();
				X509Name name = new X509Name("CN=Signaturkarte " + Anbieter + ", O=Kassa Stand-in");
				cg.SetSerialNumber(new BigInteger(63, new SecureRandom()).Add(BigInteger.One));
				cg.SetIssuerDN(name);
				cg.SetSubjectDN(name);
				cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
				cg.SetNotAfter(DateTime.UtcNow.AddYears(5));
				cg.SetPublicKey(kp.Public);
				cert = cg.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", key)).GetEncoded();

				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(KeyFile)));
				File.WriteAllLines(KeyFile, new[] {
					Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key).GetEncoded()),
					Convert.ToBase64String(cert) });
			}
			keyFileGeladen = KeyFile;
		}
	}
}
