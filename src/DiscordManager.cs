/*
 * Wraps one static Discord client created when the class initialises. Start fetches its activity
 * manager, Update pumps its callbacks each frame, and Escape clears the activity and then quits.
 * StartActivity depends on Start having set activityManager.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Discord;

public class DiscordManager : MonoBehaviour
{
    private const long APPLICATION_ID = 0; // YOUR_DISCORD_APPLICATION_ID
    static Discord.Discord discord = new Discord.Discord(APPLICATION_ID, (ulong)CreateFlags.Default);
    private static ActivityManager activityManager;
    
    private void Start()
    {
        activityManager = discord.GetActivityManager();
    }

    private void Update()
    {
        // Callbacks, including the ClearActivity one that quits, run only from here.
        discord.RunCallbacks();
        
        if (Keyboard.current.escapeKey.isPressed)
        {
            activityManager.ClearActivity((result) =>
            {
                if (result == Result.Ok)
                {
                    Debug.Log("Success!");
                }
                else
                {
                    Debug.Log("Failed!");
                }
                // The quit happens whether or not clearing succeeded.
                Application.Quit();
            });
        }
    }

    public static void StartActivity()
    {
        // The start timestamp is taken on each call, so each new join restarts the shown elapsed
        // time.
        var activity = new Activity
        {
            State = "Playing Local",
            Details = "Testing new features",
            Timestamps =
                {
                    Start = System.DateTimeOffset.Now.ToUnixTimeSeconds(),
                },
            Assets =
                {
                    LargeImage = "default",
                    LargeText = "Paddle Effect",
                },
        };

        activityManager.UpdateActivity(activity, result =>
        {
        });
    }
}
