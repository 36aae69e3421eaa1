/*
 * Delegate for reporting iTunes database errors with iTunesDBErrorEventArgs.
 */
namespace MobileTrans
{
	public delegate void iTunesDBErrorHandler(object sender, iTunesDBErrorEventArgs e);
}
