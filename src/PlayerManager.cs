/*
 * Handles each join by numbering the paddle 1 to 4 in order, seating it on its own side with a
 * colour and facing, and scheduling a bot join one second later until the fourth seat. The first
 * join also activates the game and hides the prompt, and every join starts the Discord activity.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerManager : MonoBehaviour
{
    [SerializeField] private Material red;
    [SerializeField] private Material blue;
    [SerializeField] private Material green;
    [SerializeField] private Material yellow;

    private int players = 0;
    [SerializeField] private GameObject paddlePrefab;

    private void OnPlayerJoined(PlayerInput player)
    {
        PongManager.Activate();
        CanvasManager.ToggleJoinPrompt(false);
        DiscordManager.StartActivity();

        Paddle paddle = player.GetComponent<Paddle>();
        // The pre-increment makes the first joiner Player.One, and the team number matches the
        // player number.
        paddle.player = (Paddle.Player)(++players);
        paddle.team = (Paddle.Team)players;

        Transform transform = player.transform;

        switch (players)
        {
            case 1:
                transform.position = new Vector3(0, -9.5f, 0);
                transform.rotation = Quaternion.Euler(0, 0, 90);
                paddle.SetColor(red);
                // Only the first seat sets bot explicitly. Later paddles keep the bot value
                // serialised on their prefab.
                paddle.SetBot(false);
                Invoke("JoinBot", 1); // fill the next spot
                break;
            case 2:
                transform.position = new Vector3(0, 9.5f, 0);
                transform.rotation = Quaternion.Euler(0, 0, -90);
                paddle.SetColor(blue);
                Invoke("JoinBot", 1); // fill the next spot
                break;
            case 3:
                transform.position = new Vector3(-9.5f, 0, 0);
                transform.rotation = Quaternion.Euler(0, 0, 0);
                paddle.SetColor(green);
                Invoke("JoinBot", 1); // fill the next spot
                break;
            case 4:
                transform.position = new Vector3(9.5f, 0, 0);
                transform.rotation = Quaternion.Euler(0, 0, 180);
                paddle.SetColor(yellow);
                break;
        }
        
        // The pitch rises with each join: 0.9, 1.0, 1.1, then 1.2.
        GetComponent<AudioSource>().pitch = 0.8f + players / 10f;
        GetComponent<AudioSource>().Play();
    }

    private void JoinBot()
    {
        // The bot enters through the same OnPlayerJoined path, so it gets the next seat and
        // schedules the following bot.
        OnPlayerJoined(Instantiate(paddlePrefab).AddComponent<PlayerInput>());
    }
}
