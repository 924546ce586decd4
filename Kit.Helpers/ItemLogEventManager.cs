/*
 * Static event hub: subscribers to OnLog receive every batch of item logs passed to Invoke,
 * together with the content id. With no subscribers, Invoke does nothing.
 */
namespace Kit.Helpers
{
    public class ItemLogEventManager
    {
        public delegate void EventHandler(object contentId, IEnumerable<ItemLog> itemLog);

        public static event EventHandler OnLog;

        public static void Invoke(object contentId, IEnumerable<ItemLog> itemLogs)
        {
            OnLog?.Invoke(contentId, itemLogs);
        }
    }
}
