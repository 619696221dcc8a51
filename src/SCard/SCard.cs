#region Using Directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace SCard
{
	#region Enums

	/// <summary>
	/// The explicit values are passed as numbers, so they must not be renumbered.
	/// </summary>
	public enum DISCONNECT
	{
		/// <summary>
		/// Don't do anything special on close.
		/// </summary>
		Leave = 0,
		/// <summary>
		/// Reset the card on close.
		/// </summary>
		Reset = 1,
		/// <summary>
		/// Power down the card on close.
		/// </summary>
		Unpower = 2,
		/// <summary>
		/// Eject the card on close.
		/// </summary>
		Eject = 3,
    };

	/// <summary>
	/// Identifies whether the calling application needs to share
	/// the card with other applications.
	/// </summary>
	public enum SHARE
	{
		/// <summary>
		/// This application is not willing to share this card with other
		/// applications.
		/// </summary>
		Exclusive = 1,
		/// <summary>
		/// This application is willing to share this card with other
		/// applications.
		/// </summary>
		Shared = 2,
		/// <summary>
		/// Direct control of the reader, even without a card.
		/// </summary>
		Direct = 3,
    };

	
	/// <summary>
	/// Defined the desired protocol to use in the connection.
	/// </summary>
	public enum PROTOCOL
	{
		/// <summary>
		/// No protocol is acceptable.
		/// </summary>
		Undefined = 0,
		/// <summary>
		/// The T=0 protocol is acceptable
		/// </summary>
		T0 = 1,
		/// <summary>
		/// The T=1 protocol is acceptable
		/// </summary>
		T1 = 2,
		/// <summary>
		/// Raw protocol is acceptable.
		/// </summary>
		Raw = 0x00010000,		
		/// <summary>
		/// Use the default transmission parameter from the card.
		/// </summary>
		// We need 0x80000000 but C# doesn't like that, so we do it the ugly way
		Default = -2147483647-1, 
		/// <summary>
		/// T=0 or T=1 protocol is acceptable.
		/// </summary>
		T0orT1 = T0 | T1
    };
	
	/// <summary>
	/// Identifies the scope of the context (see SCardEstablishContext()).
	/// </summary>
	public enum SCOPE
	{
		/// <summary>
		/// The scope is in userspace.
		/// </summary>
		User = 0,
		/// <summary>
		/// The scope is in terminal, which means dependent on
		/// the calling user.
		/// </summary>
		Terminal = 1,
		/// <summary>
		/// The scope is in the operating system.
		/// </summary>
		System = 2
	}

	/// <summary>
	/// These are bit flags and can be combined: PRESENT | INUSE gives 0x0120.
	/// </summary>
	internal enum CARD_STATE
	{
		UNAWARE     = 0x0000, // App wants status
		IGNORE      = 0x0001, // Ignore the card
		CHANGED     = 0x0002, // State has changed
		UNKNOWN     = 0x0004, // Reader unknown
		UNAVAILABLE = 0x0008, // Status unavailable
		EMPTY       = 0x0010, // Card removed
		PRESENT     = 0x0020, // Card inserted
		ATRMATCH    = 0x0040, // ATR matches card
		EXCLUSIVE   = 0x0080, // Exclusive Mode
		INUSE       = 0x0100, // Shared Mode
		MUTE        = 0x0200, // Unresponsive card
		UNPOWERED   = 0x0400 // Unpowered card
	};
	
	#endregion

	#region Delegates

	public delegate void CardRemovedEventHandler();
	public delegate void CardInsertedEventHandler();

	#endregion

	#region Structures
	
	/// <summary>
	/// Field order and uint sizes define the native layout, so fields must not be reordered.
	/// </summary>
	public struct SCard_IO_Request // SCARD_IO_REQUEST = SCardIoRequest C++ class
	{ 
		public uint m_dwProtocol;
		public uint m_cbPciLength; 
	}


	/// <summary>
	/// Field order matters for marshalling. m_rgbAtr must hold exactly 32 bytes, because SizeConst
	/// fixes the marshalled size.
	/// </summary>
	public struct SCard_ReaderState
    { // SCARD_READERSTATE = ReaderState C++ class
		public string m_szReader; // The reader name
		public IntPtr m_pvUserData; // User defined data
		public uint m_dwCurrentState; // Current state of the reader
		public uint m_dwEventState; // State of the reader after the state change
		public uint m_cbAtr; // Number of bytes in the returned ATR
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=32/*ATR_SIZE*/)]
		public byte[] m_rgbAtr; // Buffer containing the smart card's ATR
	}

	#endregion
}
