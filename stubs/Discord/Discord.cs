// Stand-in for the Discord Game SDK (namespace Discord): no Discord client is reached. The activity
// manager prints each presence change and queues its callback with Result.Ok for the next RunCallbacks.
using System;
using System.Collections.Generic;

namespace Discord
{
    public enum CreateFlags
    {
        Default
    }

    public enum Result
    {
        Ok
    }

    public struct ActivityTimestamps
    {
        public long Start;
    }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
    }

    public struct Activity
    {
        public string State;
        public string Details;
        public ActivityTimestamps Timestamps;
        public ActivityAssets Assets;
    }

    public class Discord
    {
        private readonly Queue<Action> callbacks = new Queue<Action>();
        private readonly ActivityManager activityManager;

        /// <summary>
        /// clientId and flags are ignored here, where the real SDK uses them to reach a running
        /// Discord client.
        /// </summary>
        public Discord(long clientId, ulong flags)
        {
            activityManager = new ActivityManager(callbacks);
        }

        public ActivityManager GetActivityManager() => activityManager;

        public void RunCallbacks()
        {
            while (callbacks.Count > 0)
            {
                callbacks.Dequeue()();
            }
        }
    }

    public class ActivityManager
    {
        private readonly Queue<Action> callbacks;

        internal ActivityManager(Queue<Action> callbacks)
        {
            this.callbacks = callbacks;
        }

        public void UpdateActivity(Activity activity, Action<Result> callback)
        {
            Console.WriteLine($"[discord] presence: {activity.State}, {activity.Details}, since {activity.Timestamps.Start}, {activity.Assets.LargeImage} \"{activity.Assets.LargeText}\"");
            // The callback always gets Result.Ok here, where the real SDK passes on the client's
            // reply.
            callbacks.Enqueue(() => callback(Result.Ok));
        }

        public void ClearActivity(Action<Result> callback)
        {
            Console.WriteLine("[discord] presence cleared");
            callbacks.Enqueue(() => callback(Result.Ok));
        }
    }
}
