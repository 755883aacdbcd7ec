/*
 * Declares the handler type used by PluginEvent: a method that returns nothing and takes one
 * string.
 */
namespace InternetExplorerModule
{
	public delegate void PluginDelegate(string text);
}
