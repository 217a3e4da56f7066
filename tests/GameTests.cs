/*
 * Drives the game through xUnit without a window: each test starts a scene with Host, advances it
 * with Engine.Frame, sends player commands, and checks objects found by type or name. Helpers
 * build common starting points (Joined, then Solo), put balls straight into PongManager.balls, and
 * capture console output so logged sounds, boosts and presence messages can be asserted. Since
 * scores and other static state carry over between tests, score checks compare against values read
 * at the start of the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The game keeps static state (scores, PongManager.balls, the spawner's switch), so tests run one by one
// and each holds whatever ran before it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Rounds the requested time to a whole number of frames. Math.Round rounds halves to even, so
    /// if a frame lasted 0.02 s, Run(0.05f) would give 2.5 and run 2 frames. A zero or negative
    /// time runs nothing.
    /// </summary>
    private static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
        {
            Engine.Frame();
        }
    }

    private static string Output(Action act)
    {
        // The old writer is restored in finally, so a failed assertion inside act still leaves
        // console output working for later tests.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            act();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // "Game" past its intro, with One joined and, after their three seconds, the bots.
    private static void Joined()
    {
        Host.Start("Game");
        Run(2.5f);
        Host.Command("join");
        // 3.1 s rather than 3 leaves a margin, so the last bot, due at the three-second mark, is
        // in place when this returns.
        Run(3.1f);
    }

    // One alone on a field with no balls.
    private static void Solo()
    {
        Joined();
        // Only Player.One's paddle is kept, so no bot chases or returns the balls a test creates.
        foreach (Paddle bot in Object.FindObjectsOfType<Paddle>().Where(p => p.player != Paddle.Player.One))
        {
            Object.Destroy(bot.gameObject);
        }
        ClearBalls();
    }

    private static void ClearBalls()
    {
        // A cluster that breaks in the last frame leaves new neutrons.
        while (PongManager.balls.Any(b => b))
        {
            // Loops on Any(b => b) rather than on the count, because destroyed entries stay in the
            // list and compare as false.
            PongManager.balls.ForEach(b => Object.Destroy(b));
            Engine.Frame();
        }
    }

    /// <summary>
    /// Single throws on zero or several matches, so this also checks that each side is filled
    /// exactly once.
    /// </summary>
    private static Paddle Side(Paddle.Player player) => Object.FindObjectsOfType<Paddle>().Single(p => p.player == player);

    private static Transform Named(string name) => Object.FindObjectsOfType<Transform>().Single(t => t.gameObject.name == name);

    /// <summary>
    /// Direction the transform's x axis points after rotation, in the degrees that Angle.GetAngle
    /// returns.
    /// </summary>
    private static float Heading(Quaternion rotation) => Angle.GetAngle(rotation * Vector2.right);

    private static GameObject Ball(string kind, float x, float y, float vx, float vy)
    {
        GameObject ball = Object.Instantiate(Resources.Load<GameObject>(kind), new Vector3(x, y, 0), Quaternion.identity);
        ball.GetComponent<Rigidbody2D>().velocity = new Vector2(vx, vy);
        // Registering the ball lets bots, ClearBalls and NextSpawn treat it like one the game
        // spawned.
        PongManager.balls.Add(ball);
        return ball;
    }

    [Fact]
    public void Title_LettersSlideApartAndFade_CameraZooms_ThenGameLoads()
    {
        Host.Start("Title");
        Transform left = Named("Top0");
        Camera cam = Object.FindObjectsOfType<Camera>().Single();
        Run(2.5f);
        Assert.True(left.position.x < -5);
        Assert.InRange(left.position.z, 0.1f, 0.9f);
        Run(3);
        Assert.Equal(0, left.position.z);
        Assert.InRange(cam.orthographicSize, 3.2f, 10);
        // At 7.1 s in total the switch has happened: TitleScreen is gone and Game's CameraManager
        // exists, without Game being started here.
        Run(1.6f);
        Assert.Empty(Object.FindObjectsOfType<TitleScreen>());
        Assert.Single(Object.FindObjectsOfType<CameraManager>());
    }

    [Fact]
    public void Camera_ZoomsOutAndTwists_ThenAWeakerShakeDoesNotCutAStrongerOne()
    {
        Host.Start("Game");
        Camera cam = Object.FindObjectsOfType<Camera>().Single();
        Run(1);
        Assert.InRange(cam.orthographicSize, 3.2f, 10);
        Assert.InRange(Heading(cam.transform.rotation), 5, 85);
        Run(1.5f);
        Assert.Equal(10.5f, cam.orthographicSize);
        Assert.Equal(Vector2.zero, (Vector2)cam.transform.position);

        CameraManager.Shake(0.2f, 0.5f);
        // The second call has the smaller first argument and the longer duration. The camera must
        // still shake at 0.2 s yet be centred by 1 s, so the second call neither cut the first
        // short nor kept the camera shaking for two seconds.
        CameraManager.Shake(0.1f, 2);
        Run(0.2f);
        Assert.NotEqual(Vector2.zero, (Vector2)cam.transform.position);
        Run(0.8f);
        Assert.Equal(Vector2.zero, (Vector2)cam.transform.position);
    }

    [Fact]
    public void Join_FillsTheFourSidesOneASecond_FadesThePrompt_SetsPresence()
    {
        Host.Start("Game");
        Run(2.5f);
        string output = Output(() =>
        {
            Host.Command("join");
            Run(1.5f);
            // Two paddles at 1.5 s after the join: One, plus the first bot a second later.
            Assert.Equal(2, Object.FindObjectsOfType<Paddle>().Length);
            Run(1.6f);
        });
        (Paddle.Player player, float x, float y, string colour)[] sides =
        {
            (Paddle.Player.One, 0, -9.5f, "Red"), (Paddle.Player.Two, 0, 9.5f, "Blue"),
            (Paddle.Player.Three, -9.5f, 0, "Green"), (Paddle.Player.Four, 9.5f, 0, "Yellow"),
        };
        foreach (var side in sides)
        {
            Paddle paddle = Side(side.player);
            Vector2 at = paddle.transform.position;
            Assert.Equal((int)side.player, (int)paddle.team);
            Assert.Equal(side.colour, paddle.transform.Find("Sprite").GetComponent<SpriteRenderer>().material.name);
            // Compares the coordinate that points away from the centre: y for the top and bottom
            // sides, x for left and right, to three decimals.
            Assert.Equal(side.y == 0 ? side.x : side.y, side.y == 0 ? at.x : at.y, 3);
        }
        Assert.Equal(new Vector2(0, -9.5f), (Vector2)Side(Paddle.Player.One).transform.position);
        string[] pitches = { "0.90", "1.00", "1.10", "1.20" };
        Assert.Equal(pitches.OrderBy(p => output.IndexOf("Join pitch " + p)), pitches);
        // A missing pitch has index -1 and sorts first, so if only "0.90" were missing the order
        // check above would still pass; this check requires every sound to appear.
        Assert.DoesNotContain(-1, pitches.Select(p => output.IndexOf("Join pitch " + p)));
        Assert.Contains("[discord] presence: Playing Local", output);
        Assert.InRange(Named("Top").GetComponent<Text>().alpha, 0, 0.1f);
        Assert.InRange(Named("ScoreOne").GetComponent<Text>().alpha, 0.9f, 1);
    }

    [Fact]
    public void Control_MovesWithAccelerationAndWraps_DashesWithMovementOnCooldown_SwingsOnCooldown()
    {
        Solo();
        Transform one = Side(Paddle.Player.One).transform;
        Image wedge = one.Find("Wedge").GetComponent<Image>();
        GameObject blade = one.Find("Pivot").gameObject;

        Host.Command("dash");
        // Dashing while standing still spends no cooldown (the wedge stays empty) and does not
        // move the paddle.
        Run(0.1f);
        Assert.Equal(0, wedge.fillAmount);
        Assert.Equal(0, one.position.x);

        Host.Command("move -1 0");
        Engine.Frame();
        // One frame of input moves the paddle only 0.04, because it accelerates from rest.
        Assert.Equal(-0.04f, one.position.x, 3);
        bool Wraps(float from)
        {
            for (int i = 0; i < 120; i++)
            {
                float before = one.position.x;
                Engine.Frame();
                // A wrap shows as a jump across the field between two frames. With from = -1, x
                // going from -8.6 to 8.6 gives before * from = 8.6 > 8.5 and x * from = -8.6 <
                // -8.5.
                if (before * from > 8.5f && one.position.x * from < -8.5f)
                {
                    return true;
                }
            }
            return false;
        }
        Assert.True(Wraps(-1));

        float x = one.position.x;
        Host.Command("dash");
        Engine.Frame();
        Assert.True(x - one.position.x > 0.6f);
        Run(1);
        // This dash comes while the first is still on cooldown. The readings 0.75 to 0.8 here, 0
        // after four more seconds and nearly 1 right after a fresh dash fit a wedge that shows how
        // much of the cooldown is left.
        Host.Command("dash");
        Engine.Frame();
        Assert.InRange(wedge.fillAmount, 0.75f, 0.8f);
        Run(4);
        Assert.Equal(0, wedge.fillAmount);
        Host.Command("dash");
        Engine.Frame();
        Assert.InRange(wedge.fillAmount, 0.99f, 1);

        Host.Command("attack");
        Engine.Frame();
        Assert.True(blade.activeSelf);
        Run(0.5f);
        // This attack, 0.5 s after the first, does not restart the swing: the blade is down 0.3 s
        // later. An attack 1.1 s after the first works again.
        Host.Command("attack");
        Run(0.3f);
        Assert.False(blade.activeSelf);
        Run(0.3f);
        Host.Command("attack");
        Engine.Frame();
        Assert.True(blade.activeSelf);

        Host.Command("move 1 0");
        // The paddle still wraps after moving left, so it turns around and builds speed the other
        // way.
        Assert.True(Wraps(1));
    }

    [Fact]
    public void Bots_ChaseTheBallHeadingForTheirGoal_AndStopWhenThereIsNone()
    {
        Joined();
        ClearBalls();
        Run(0.5f);
        Transform two = Side(Paddle.Player.Two).transform;
        Vector2 four = Side(Paddle.Player.Four).transform.position;
        // The ball moves up at x = 5 toward Two's goal at the top. No ball heads for Four, whose
        // position after the idle half second must not change.
        Ball("Balls/Pong", 5, 0, 0, 4);
        Run(1);
        Assert.InRange(two.position.x, 4.3f, 5.7f);
        Assert.Equal(four, (Vector2)Side(Paddle.Player.Four).transform.position);
    }

    [Fact]
    public void Bots_SkipDestroyedBalls_AndIgnorePlayerInput()
    {
        Joined();
        ClearBalls();
        Run(0.5f);
        Paddle two = Side(Paddle.Player.Two);
        Vector2 at = two.transform.position;
        // Still, a ball draws no bot; once destroyed, it heads for Two's goal, four away from Two and clear of the side paddles.
        GameObject ghost = Ball("Balls/Pong", at.x > 0 ? at.x - 4 : at.x + 4, 0, 0, 0);
        Object.Destroy(ghost);
        Engine.Frame();
        ghost.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 4);
        // Input sent straight to the bot's PlayerInput must have no effect: it neither moves nor
        // swings.
        two.GetComponent<PlayerInput>().Send("Move", new Vector2(1, 0));
        two.GetComponent<PlayerInput>().Send("Attack");
        Run(1);
        Assert.Equal(at, (Vector2)two.transform.position);
        Assert.False(two.transform.Find("Pivot").gameObject.activeSelf);
    }

    [Fact]
    public void Spawning_EveryTenSecondsAtTheCentre_GrowsIn_LaunchesOffAnAxis_SpeedsUp()
    {
        // As before anyone has joined.
        typeof(PongManager).GetField("active", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Host.Start("Game");
        Run(2.5f);
        Assert.Empty(Object.FindObjectsOfType<Pong>());
        Host.Command("join");
        GameObject ball = NextSpawn(out float first);
        // The first ball appears in the very frame of the join.
        Assert.Equal(0, first);
        Assert.Equal(Vector2.zero, (Vector2)ball.transform.position);
        Run(1);
        Rigidbody2D rb = ball.GetComponent<Rigidbody2D>();
        Assert.InRange(ball.transform.localScale.x, 0.2f, 0.5f);
        Assert.Equal(Vector2.zero, rb.velocity);
        // The ball stays still through 1.9 s and is moving by 2.1 s.
        Run(0.9f);
        Assert.Equal(Vector2.zero, rb.velocity);
        Run(0.2f);
        // Maps the angle to the range 0 to 90 even when it is negative. For example, -100 gives
        // -10, then 80, then 80, and min(80, 10) = 10 degrees from the nearest axis.
        float offAxis = ((Angle.GetAngle(rb.velocity) % 90) + 90) % 90;
        Assert.InRange(Math.Min(offAxis, 90 - offAxis), 9.9f, 30.1f);
        float launch = rb.velocity.magnitude;
        Run(1);
        Assert.True(rb.velocity.magnitude > launch * 2);
        NextSpawn(out float waited);
        // This test has run 1 + 0.9 + 0.2 + 1 = 3.1 s since the first spawn, so the two spawns are
        // about ten seconds apart.
        Assert.InRange(3.1f + waited, 9.95f, 10.05f);
    }

    private static GameObject NextSpawn(out float waited)
    {
        var before = PongManager.balls.ToList();
        // waited is 0 when the ball appears in the first frame, because it is increased only after
        // each check. The search gives up after 11 simulated seconds.
        for (waited = 0; waited < 11; waited += Time.deltaTime)
        {
            Engine.Frame();
            // Balls with a Neutron component are skipped, so cluster fragments never count as a
            // spawn.
            GameObject spawned = PongManager.balls.Except(before).FirstOrDefault(b => b.GetComponent<Neutron>() == null);
            if (spawned)
            {
                return spawned;
            }
        }
        throw new Exception("no ball spawned");
    }

    [Fact]
    public void Contact_BouncesAwayFromTheAnchorAndColours_LongContactOrADashHitBoosts()
    {
        Solo();
        GameObject ball = Ball("Balls/Pong", 0.5f, -8.5f, 0, -4);
        string output = Output(() => Engine.Frame());
        Vector2 velocity = ball.GetComponent<Rigidbody2D>().velocity;
        // The ball hits right of the paddle's centre, so it bounces right, but mostly upward: vy
        // is more than four times vx.
        Assert.True(velocity.x > 0 && velocity.y > velocity.x * 4);
        Assert.Equal("Red", ball.GetComponent<SpriteRenderer>().material.name);
        Assert.Contains("Paddle: Clip", output);
        // Staying in contact for longer logs a boost.
        output = Output(() => Run(0.3f));
        Assert.Contains("Paddle: Boost", output);
        Run(1);

        Ball("Balls/Pong", 3, -8.5f, 0, 0);
        Host.Command("move 1 0");
        Run(0.1f);
        Host.Command("dash");
        // Within 0.04 s of the dash the paddle reaches the still ball at x = 3, logs a boost and
        // moves the camera off centre.
        output = Output(() => Run(0.04f));
        Assert.Contains("Paddle: Boost", output);
        Assert.NotEqual(Vector2.zero, (Vector2)Object.FindObjectsOfType<Camera>().Single().transform.position);
    }

    [Fact]
    public void Scoring_CreditsTheLastHitter_NotThroughItsOwnGoal_AndHighlightsTheLeaders()
    {
        Solo();
        int before = CanvasManager.ScoreOne;
        // Hit in its first seconds, the ball slows again for its launch before it leaves at the top.
        Ball("Balls/Pong", 0, -8.5f, 0, -4);
        Run(4.5f);
        // A goal at the top adds 5 to the last hitter, One.
        Assert.Equal(before + 5, CanvasManager.ScoreOne);
        Assert.Equal(CanvasManager.ScoreOne.ToString(), Named("ScoreOne").GetComponent<Text>().text);
        int[] scores = { CanvasManager.ScoreOne, CanvasManager.ScoreTwo, CanvasManager.ScoreThree, CanvasManager.ScoreFour };
        string[] texts = { "ScoreOne", "ScoreTwo", "ScoreThree", "ScoreFour" };
        for (int i = 0; i < 4; i++)
        {
            // Every side tied for the highest score gets the highlight; the other sides keep
            // Text's default red of 0.196.
            Assert.Equal(scores[i] == scores.Max() ? 0.302f : 0.196f, Named(texts[i]).GetComponent<Text>().color.r);
        }

        GameObject own = Ball("Balls/Pong", 0, -8.5f, 0, -4);
        Engine.Frame();
        Assert.Equal("Red", own.GetComponent<SpriteRenderer>().material.name);
        // The ball last hit by One is placed past One's own goal at y = -9.5 and sent outward. It
        // must be destroyed without adding to One's score.
        own.GetComponent<Rigidbody2D>().position = new Vector2(5, -10.9f);
        own.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -4);
        Run(0.5f);
        Assert.False(own);
        Assert.Equal(before + 5, CanvasManager.ScoreOne);
    }

    [Fact]
    public void Acceleration_SpeedIsClipsPlusOne_ArrowTurnsToTheHeadingInAFifthOfASecond()
    {
        Solo();
        GameObject ball = Ball("Balls/Acceleration", 0, -5, 1, 0);
        Rigidbody2D rb = ball.GetComponent<Rigidbody2D>();
        Transform arrow = ball.transform.Find("Arrow");
        Run(0.3f);
        // With no clips the speed is 1 (zero plus one), and the arrow points along the ball's
        // rightward path.
        Assert.Equal(1, rb.velocity.magnitude, 3);
        Assert.Equal(0, Heading(arrow.rotation), 1);

        rb.position = new Vector2(0, -8.5f);
        Engine.Frame();
        Assert.Equal(2, rb.velocity.magnitude, 3);
        Run(0.08f);
        // Halfway through the turn after a clip the arrow is between the old and new headings. By
        // 0.22 s it matches the velocity.
        Assert.InRange(Heading(arrow.rotation), 20, 70);
        Run(0.14f);
        Assert.Equal(Angle.GetAngle(rb.velocity), Heading(arrow.rotation), 1);
    }

    [Fact]
    public void Cluster_SpinsWithSpeed_BreaksIntoFiveFannedNeutronsCreditedToItsLastHitter()
    {
        Solo();
        GameObject cluster = Ball("Balls/Cluster", 0, 0, 3, 0);
        Rigidbody2D rb = cluster.GetComponent<Rigidbody2D>();
        Run(0.2f);
        // After 0.2 s at speed 3 the icon has turned 54 degrees.
        Assert.Equal(54, Heading(cluster.transform.Find("Icon").rotation), 0);

        // The cluster is put back on One's paddle every frame, up to 100 frames, until it breaks.
        for (int i = 0; i < 100 && cluster; i++)
        {
            rb.position = new Vector2(0, -8.5f);
            Engine.Frame();
        }
        Assert.False(cluster);
        Neutron[] neutrons = Object.FindObjectsOfType<Neutron>();
        // The destroyed cluster's Rigidbody2D still holds its last velocity, so it serves as the
        // reference heading for the neutrons.
        float heading = Angle.GetAngle(rb.velocity);
        // Five neutrons fan out 5 degrees apart, from -10 to 10 around that heading.
        Assert.Equal(new[] { -10f, -5, 0, 5, 10 }, neutrons.Select(n => MathF.Round(Angle.GetAngle(n.GetComponent<Rigidbody2D>().velocity) - heading)).OrderBy(a => a));

        int before = CanvasManager.ScoreOne;
        foreach (Neutron neutron in neutrons)
        {
            // All neutrons are placed past the top goal. Together they add 5 to One, the cluster's
            // last hitter.
            neutron.GetComponent<Rigidbody2D>().position = new Vector2(0, 10.9f);
        }
        Run(0.2f);
        Assert.Equal(before + 5, CanvasManager.ScoreOne);
    }

    [Fact]
    public void Discord_PresenceOnJoin_EscapeClearsItLogsAndQuits()
    {
        TextReader input = Console.In;
        // The script waits past the title into Game, joins, presses escape 0.1 s later, then joins
        // again.
        Console.SetIn(new StringReader("wait 7.5\njoin\nwait 0.1\nesc\nwait 0.2\njoin\n"));
        string output = Output(Host.Main);
        Console.SetIn(input);
        int set = output.IndexOf("[discord] presence: Playing Local");
        int cleared = output.IndexOf("[discord] presence cleared");
        Assert.True(set >= 0 && set < cleared && cleared < output.IndexOf("Success!"));
        // Escape comes 0.1 s after the join, before the second side's 1.00 sound at one second.
        // Because that sound never appears, no further side was added after escape, even with the
        // final join.
        Assert.DoesNotContain("Join pitch 1.00", output);
    }
}
