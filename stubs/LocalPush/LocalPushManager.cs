// Stands in for the LocalPush plugin (local notifications): it keeps the notifications scheduled
// and shows none. src/ imports LocalPush (SpringSaleActivityMainUI, SpringTreeAddWaterPromptUI) and
// calls nothing of it; the game schedules through its own NotificationManager.
using System.Collections.Generic;

namespace LocalPush
{
    public static class LocalPushManager
    {
        internal static readonly Dictionary<int, string> Scheduled = new Dictionary<int, string>();

        public static void Schedule(int id, string message, long delaySeconds)
        {
            Scheduled[id] = message;
        }

        public static void Cancel(int id)
        {
            Scheduled.Remove(id);
        }
    }
}
