/*
 * Declares a void callback signature that receives a single ReaderEventArgs argument.
 */
namespace DEP
{
	public delegate void ReaderEventHandler(ReaderEventArgs ev);
}
