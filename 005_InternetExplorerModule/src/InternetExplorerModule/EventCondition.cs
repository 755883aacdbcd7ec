/*
 * Defines three named integer values, 0 through 2, for choosing which subscribers an event
 * reaches.
 */
namespace InternetExplorerModule
{
	public enum EventCondition
	{
		FireToNoSubscriber = 0,
		FireToCurrentSubscriber = 1,
		FireToAllSubscribers = 2
	}
}
