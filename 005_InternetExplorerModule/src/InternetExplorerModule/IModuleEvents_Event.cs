/*
 * Declares an interface with one event, PluginEvent, whose handlers each receive a single string.
 */
namespace InternetExplorerModule
{
	public interface IModuleEvents_Event
	{
		event PluginDelegate PluginEvent;
	}
}
