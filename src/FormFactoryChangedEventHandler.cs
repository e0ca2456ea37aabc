/*
 * Delegate for handlers that take a sender and FormFactoryChangedEventArgs.
 */
namespace EvroVio.UI
{
	public delegate void FormFactoryChangedEventHandler(object sender, FormFactoryChangedEventArgs e);
}
