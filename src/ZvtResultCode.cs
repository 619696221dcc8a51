/*
 * Declares ZvtResultCode; none is first and is the zero default.
 */
namespace Kassa
{
	internal enum ZvtResultCode
	{
		none,
		OK,
		Unknown,
		Error,
		Abbruch,
		Disconnected,
		Status,
		TID,
		Currency,
		CardHolder,
		Merchant,
		LinePrint,
		LineMerchant
	}
}
