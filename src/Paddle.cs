using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// One side's paddle: movement with wrap-around, dash, swing, bot aiming and ball contact.
/// </summary>
public class Paddle : MonoBehaviour
{
    public Player player;
    public Team team;

    public enum Player
    {
        /// <summary>
        /// Enum starts at 1 so a join count casts straight to a player.
        /// </summary>
        One = 1, Two, Three, Four, Five, Six, Seven, Eight
    }
    public enum Team
    {
        One = 1, Two, Three, Four
    }

    [SerializeField] private float maxSpeed = 10;
    [SerializeField] private float accel = 100;
    [SerializeField] private float fric = 75;
    [SerializeField] private float dashCooldown = 5;
    [SerializeField] private float dashSpeed = 35;
    [SerializeField] private float attackCooldown = 1;
    [SerializeField] private float swingSpeed = 0.75f;

    [SerializeField] private Transform anchor;
    [SerializeField] private Transform pivot;
    [SerializeField] private Transform sprite;
    // spriteLeft and Right reflect the movement of the boo boo outwards, no data logic
    [SerializeField] private Transform spriteLeft;
    [SerializeField] private Transform spriteRight;
    [SerializeField] private Image dashWedge;
    [SerializeField] private AudioClip clipSound;
    [SerializeField] private AudioClip boostSound;
    [SerializeField] private AudioClip sheathSound;
    [SerializeField] private AnimationCurve slideAnim;
    [SerializeField] private AnimationCurve swingAnim;
    [SerializeField] private AnimationCurve fadeAnim;

    [SerializeField] private bool bot = false;
    private Rigidbody2D rb;
    private AudioSource emitter;

    private float speed;
    private float move;
    private float dash;
    private float attack;
    private float swing;
    private bool swingSide;

    private GameObject closest;
    private float offset; // random aiming
    private float timeToGoal = Mathf.Infinity;
    private float timeToPaddle = Mathf.Infinity;
    private float timer; // animation preparedness

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        emitter = GetComponent<AudioSource>();
        // Sprite starts slid out and the intro animation brings it in over the first second.
        sprite.localPosition = new Vector3(-2, 0, 0);
        pivot.gameObject.SetActive(false);
    }

    private void Update()
    {
        // animation garbage
        if (timer < 1f)
        {
            timer += Time.deltaTime;
            sprite.localPosition = new Vector3(slideAnim.Evaluate(timer) - 1, 0, 0) * 1.5f;
        }

        // dash code dump
        if (dash > 0)
        {
            dash = Mathf.Max(0, dash - Time.deltaTime);
            // The wedge shows the remaining fraction of the dash cooldown.
            dashWedge.fillAmount = dash / dashCooldown;
        }

        // attack code dump
        if (attack > 0)
        {
            attack = Mathf.Max(0, attack - Time.deltaTime);
        }
        if (swing > 0)
        {
            swing = Mathf.Max(0, swing - Time.deltaTime);
            // Animation runs on swing counting down from swingSpeed to 0.
            float deg = 360 * swingAnim.Evaluate(swing / swingSpeed);
            deg *= swingSide ? 1 : -1;
            // Player One mirrors the others' swing direction.
            deg *= player == Player.One ? 1 : -1;
            pivot.localRotation = Quaternion.Euler(0, 0, deg);
            pivot.localPosition = new Vector3(0, 0, 1 - fadeAnim.Evaluate(swing / swingSpeed));
            if (swing == 0)
            {
                pivot.gameObject.SetActive(false);
            }
        }
        else if (speed != 0)
        {
            // While idle, swing side tracks the current movement direction.
            swingSide = speed < 0;
        }

        // world boundary wrap code dump
        Vector2 pos = transform.position;
        // Paddles wrap at ±9 to the opposite side, an 18 unit span.
        if (pos.x > 9 && IsHorizontal() || pos.y > 9 && IsVertical())
        {
            pos -= GetVec() * 18;
        }
        if (pos.x < -9 && IsHorizontal() || pos.y < -9 && IsVertical())
        {
            pos += GetVec() * 18;
        }
        transform.position = pos;

        if (bot) // ai cheater script code dump
        {
            closest = null;
            timeToGoal = Mathf.Infinity;
            timeToPaddle = Mathf.Infinity;
            // Entries may be destroyed objects, which compare equal to null in Unity.
            foreach (GameObject ball in PongManager.balls)
            {
                if (ball == null)
                {
                    continue; // skip destroyed balls
                }
                Rigidbody2D ballRb = ball.GetComponent<Rigidbody2D>();
                Vector2 vel = ballRb.velocity;
                float currentTimeToGoal = 0;
                float currentTimeToPaddle = 0;
                switch (player) {
                    case Player.One:
                        // Only balls heading toward this player's goal are considered.
                        if (vel.y >= 0) // when it's leaving the target goal area
                        {
                            continue;
                        }
                        // Positions and velocity are negated for players One and Three so the same
                        // formula measures toward their goal at 10.
                        currentTimeToGoal = TimeToGoal(-vel.y, -ballRb.position.y);
                        // 9.5 is the paddle line, giving time until the ball reaches the paddle.
                        currentTimeToPaddle = TimeToGoal(-vel.y, -ballRb.position.y, 9.5f);
                        break;
                    case Player.Two:
                        if (vel.y <= 0) // when it's leaving the target goal area
                        {
                            continue;
                        }
                        currentTimeToGoal = TimeToGoal(vel.y, ballRb.position.y);
                        currentTimeToPaddle = TimeToGoal(vel.y, ballRb.position.y, 9.5f);
                        break;
                    case Player.Three:
                        if (vel.x >= 0) // when it's leaving the target goal area
                        {
                            continue;
                        }
                        currentTimeToGoal = TimeToGoal(-vel.x, -ballRb.position.x);
                        currentTimeToPaddle = TimeToGoal(-vel.x, -ballRb.position.x, 9.5f);
                        break;
                    case Player.Four:
                        if (vel.x <= 0) // when it's leaving the target goal area
                        {
                            continue;
                        }
                        currentTimeToGoal = TimeToGoal(vel.x, ballRb.position.x);
                        currentTimeToPaddle = TimeToGoal(vel.x, ballRb.position.x, 9.5f);
                        break;
                }
                // The ball that reaches the goal soonest is chased.
                if (currentTimeToGoal > 0 && currentTimeToGoal < timeToGoal)
                {
                    closest = ball;
                    timeToGoal = currentTimeToGoal;
                    timeToPaddle = currentTimeToPaddle;
                }
            }
            if (closest)
            {
                // Linear prediction of where the ball crosses the paddle line, ignoring walls.
                Vector2 prediction = (Vector2)closest.transform.position + closest.GetComponent<Rigidbody2D>().velocity * timeToPaddle;
                if (player == Player.One || player == Player.Two)
                {
                    float x = prediction.x;
                    if (Mathf.Abs(x) > 9) // ball is wrapping before it hits the paddle
                    {
                        x = closest.transform.position.x;
                    }
                    x += offset;
                    float target = x - transform.position.x;
                    // Past 9 units the wrapped way round is shorter, so the direction flips.
                    if (Mathf.Abs(target) > 9) // botty on wrap too
                    {
                        target = -target;
                    }
                    // Proportional control: move 8 times the distance, capped at maxSpeed.
                    move = Mathf.Clamp(target * 8, -maxSpeed, maxSpeed);
                }
                else if (player == Player.Three || player == Player.Four)
                {
                    float y = prediction.y;
                    if (Mathf.Abs(y) > 9) // ball is wrapping before it hits the paddle
                    {
                        y = closest.transform.position.y;
                    }
                    y += offset;
                    float target = y - transform.position.y;
                    if (Mathf.Abs(target) > 9) // botty on wrap too
                    {
                        target = -target;
                    }
                    move = Mathf.Clamp(target * 8, -maxSpeed, maxSpeed);
                }
            }
            else
            {
                move = 0;
            }
        }
    }

    private void FixedUpdate()
    {
        // mathfy movement code dump
        float dir = Mathf.Sign(move);
        if (dir * speed < dir * move)
        {
            speed += dir * accel * Time.fixedDeltaTime;
        }
        else if (dir * speed > dir * move)
        {
            speed -= dir * fric * Time.fixedDeltaTime;
        }
        // precision fix code dump
        if (Mathf.Abs(move - speed) < accel * Time.fixedDeltaTime)
        {
            speed = move;
        }

        rb.MovePosition(rb.position + speed * GetVec() * Time.fixedDeltaTime);

        float mulFix = (player == Player.Two || player == Player.Three) ? 1 : -1; // inverse angles for second and third player
        // Tilt is 8 degrees at max speed, more during a dash.
        sprite.localRotation = Quaternion.Euler(0, 0, (speed / maxSpeed) * 8 * mulFix); // fun size
        spriteLeft.localRotation = Quaternion.Euler(0, 0, (speed / maxSpeed) * 8 * mulFix); // fun size
        spriteRight.localRotation = Quaternion.Euler(0, 0, (speed / maxSpeed) * 8 * mulFix); // fun size

        // Int Random.Range excludes 60, giving a 1 in 59 chance each fixed step.
        if (bot && Random.Range(1, 60) == 1) // 1 in 59 chance to pick a new random offset
        {
            offset = Random.Range(-0.5f, 0.5f);
        }
    }

    // joystick event methods down here
    private void OnMove(InputValue value)
    {
        if (bot) // stop controlling if the player like left
        {
            return;
        }
        if (player == Player.One || player == Player.Two)
        {
            // Paddles One and Two slide along x; Three and Four along y.
            move = value.Get<Vector2>().x * maxSpeed;
        }
        else
        {
            move = value.Get<Vector2>().y * maxSpeed;
        }
    }

    private void OnDash()
    {
        // A dash needs stick input; it is off for bots and during the cooldown.
        if (dash > 0 || move == 0 || bot) // guh it needs movement
        {
            return;
        }
        dash = dashCooldown;
        // Dash direction follows current speed; at zero speed Mathf.Sign gives +1.
        speed = Mathf.Sign(speed) * dashSpeed; // procs with max speed in the last framve of movementt if you are moving
    }

    private void OnAttack()
    {
        if (bot) // guh it needs to actually be for human player
        {
            return;
        }
        Attack();
    }

    private void Attack()
    {
        if (attack > 0)
        {
            return; // still attack cooldown
        }
        pivot.gameObject.SetActive(true); // enable boo boo
        attack = attackCooldown;
        swing = swingSpeed;
        if (speed != 0) // choose swing angle with direction at the start
        {
            swingSide = speed < 0;
        }
    }

    // collision code dump
    private void OnTriggerStay2D(Collider2D col)
    {
        Rigidbody2D ballRb = col.GetComponent<Rigidbody2D>();
        if (ballRb == null)
        {
            return;
        }
        // further, check for boost clipping
        Pong ball = ballRb.gameObject.GetComponent<Pong>();
        // Faster than maxSpeed is only reachable by dashing, so this is a dash hit.
        if (Mathf.Abs(speed) > maxSpeed)
        {
            ball.Boost();
        }
        // The bounce direction is set only on first contact; staying in contact keeps it.
        if (!ball.Clipped) // add normal velocity if not already clipped (continuously clipping should be regular)
        {
            Vector2 center = anchor.position;
            // The ball leaves radially from the anchor; Pong.Update restores its magnitude.
            ballRb.velocity = ballRb.position - center; // ball direction is based off paddle center now
            ball.GetComponent<SpriteRenderer>().material = sprite.GetComponent<SpriteRenderer>().material;
            emitter.pitch = Random.Range(0.8f, 1.2f);
            emitter.PlayOneShot(clipSound, Random.Range(0.9f, 1.1f)); // normal boop
            // Int Random.Range(1, 3) gives 1 or 2, hence 50/50.
            if (bot && Random.Range(1, 3) == 1) // 50/50 chance to attack after clipping 
            {
                Attack();
            }
        }
        if (ball.Clip(player))
        {
            emitter.pitch = Random.Range(0.8f, 1.2f);
            emitter.PlayOneShot(boostSound, Random.Range(0.9f, 1.1f)); // true boost
        }
    }

    public void SetColor(Material mat)
    {
        sprite.GetComponent<SpriteRenderer>().material = mat;
        spriteLeft.GetComponent<SpriteRenderer>().material = mat;
        spriteRight.GetComponent<SpriteRenderer>().material = mat;
    }

    public void SetBot(bool bot)
    {
        this.bot = bot;
    }

    private Vector2 GetVec()
    {
        if (IsHorizontal())
        {
            return Vector2.right;
        }
        if (IsVertical())
        {
            return Vector2.up;
        }
        // Players Five to Eight move on no axis.
        return Vector2.zero;
    }

    private bool IsHorizontal()
    {
        return player == Player.One || player == Player.Two;
    }

    private bool IsVertical()
    {
        return player == Player.Three || player == Player.Four;
    }

    /// <summary>
    /// Distance from position to goalPos divided by speed, e.g. (10 - 4) / 3 = 2s.
    /// </summary>
    private float TimeToGoal(float speed, float position, float goalPos=10)
    {
        // goalPos 10 assumes bot is one of the two top bots, so it measures between it and max y bound
        return (goalPos - position) / speed;
    }
}
