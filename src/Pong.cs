using System.Collections.Generic;
using UnityEngine;

// this base class is also used by the neutron

public class Pong : MonoBehaviour
{
    public bool Clipped { get; private set; } // to know whether the player is still touching you
    public bool ClipBoosted { get; private set; } // set to true when clipped at a fast enough speed

    private const float minSpeed = 1.0f;
    private const float maxSpeed = 10.0f;

    // clip boosting
    private float clipTimer;
    private const float clipThreshold = 0.1f;
    protected int clipCount;

    // boost
    private float boostTimer;
    private const float boostLength = 0.5f;
    private const float boostMult = 2; // speed multiplier when boosting

    protected Rigidbody2D rb;
    protected GameObject accretion; // black hole big explosion
    protected GameObject spark; // smol explosion
    protected GameObject boost; // fast speed explosion
    protected GameObject shower; // outside area particle shower
    protected Paddle.Player lastHit;

    protected int points = 5;
    protected float speed = 4;
    protected bool spawning = true;

    private float timer; // responsible for processing goalies
    private float age; // time since spawn, which paddle contact doesn't reset

    protected virtual void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        accretion = Resources.Load<GameObject>("Accretion");
        spark = Resources.Load<GameObject>("Spark");
        boost = Resources.Load<GameObject>("Boost");
        shower = Resources.Load<GameObject>("Shower");

        Destroy(Instantiate(accretion, transform.position, Quaternion.identity), 2);
        transform.localScale = Vector3.zero;
    }

    protected virtual void Update()
    {
        // Velocity keeps direction but its length is rebuilt each frame: e.g. speed 4,
        // clip-boosted, boostTimer 0.5 gives 4*1.5*2 = 12, clamped to 10.
        rb.velocity = rb.velocity.normalized * Mathf.Clamp(speed * (ClipBoosted ? 1.5f : 1) * (1 + boostTimer * boostMult), minSpeed, maxSpeed); // recalc velocity
        // timer is reset to zero by every Clip, so it measures time since the last paddle contact.
        timer += Time.deltaTime;
        age += Time.deltaTime;

        if (spawning)
        {
            // expoldes out from nothing
            transform.localScale = Vector3.one * Mathf.Clamp((age / 1.5f) - 0.333f, 0, 1);
            if (age >= 2f)
            {
                // Zero velocity means no one hit it during spawn, so a random launch is picked.
                if (rb.velocity == Vector2.zero)
                {
                    // maxSpeed (10) is used as the minimum tilt here, so the launch is 10 to 30
                    // degrees off one of the four axes, either side.
                    float angle = Random.Range(maxSpeed, 30) * (Random.Range(0, 2) == 1 ? -1 : 1) + 90 * Random.Range(0, 4);
                    rb.velocity = CreateVelocity(angle);
                    transform.localScale = Vector3.one;
                }
                // Velocity ramps from 1% to full over the second after spawn; the clamp in the
                // next frame's recalc keeps at least minSpeed.
                rb.velocity *= Mathf.Clamp(age - 2, 0.01f, 1); // spawn slow
                if (age >= 3)
                {
                    spawning = false;
                }
            }
        }

        // boost timer (update before you see whether it's toggled off)
        boostTimer = Mathf.Max(boostTimer - Time.deltaTime, 0);

        // No Clip call for over 0.25s means contact has ended.
        if (timer > 0.25f)
        {
            Clipped = false; // the player is for sure not clipping, because there's been no clipCount update for a while
            clipTimer = 0;
        }

        Vector3 pos = transform.position;
        // The field bound is 11 on each axis, past paddles at 9.5.
        if (pos.y > 11 || pos.y < -11 || pos.x > 11 || pos.x < -11)
        {
            // exploded outside, create exit shower, add score and destroy
            Quaternion rot = Quaternion.Euler(0, 0, Angle.GetAngle(rb.velocity) + 180f); // idk a lil bit of graphical force on it
            GameObject newShower = Instantiate(shower, pos, rot);
            newShower.GetComponent<ParticleSystemRenderer>().material = GetComponent<SpriteRenderer>().material;
            Destroy(newShower, 2);

            // create a fake detachable child that will leave a dot outside game area
            Transform trailTransform = transform.Find("Trail");
            // The trail is detached so it outlives the ball for one second.
            trailTransform.parent = null; // unchild
            Destroy(trailTransform.gameObject, 1);

            // No points when a ball leaves through the goal of the player who last hit it.
            if (GetPlayerGoal() != lastHit)
            {
                CanvasManager.AddScore(lastHit, points);
            }

            PongManager.balls.Remove(gameObject);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Called while a paddle moving faster than its max speed touches the ball.
    /// </summary>
    public void Boost()
    {
        // Primes clipTimer so the next Clip exceeds the threshold and can boost at once.
        clipTimer = clipThreshold; // make future clips trigger the effect immediately
        boostTimer = 0f; // remove boosting so animation keeps going i guess
        CameraManager.Shake(0.2f, 0.5f); // make camera shake
    }

    /// <summary>
    /// Called every physics frame of paddle contact; returns true only when this call started a
    /// boost.
    /// </summary>
    public virtual bool Clip(Paddle.Player player)
    {
        // switch clipping player
        if (lastHit != player)
        {
            Clipped = false; // when switching players, assume they arent touching you
            clipTimer = 0; // clip timer is meaningless when they're not clipping
            ClipBoosted = false; // when being hit by a new player, reset boost
            lastHit = player; // your new overloard
            boostTimer = 0; // remove boost effect
        }
        // clipCount rises once per fresh contact, not per frame.
        if (!Clipped)
        {
            clipCount++;
        }

        timer = 0; // still hasnt exited area as far as the game is concerned
        // Accumulates contact time; every 0.1s of steady contact counts an extra clip.
        clipTimer += Time.deltaTime;
        Clipped = true;
        Quaternion rot = Quaternion.Euler(0, 0, Angle.GetAngle(rb.velocity));
        Destroy(Instantiate(spark, transform.position, rot), 0.5f); // spark effect

        // clip boost
        bool boosted = false;
        if (clipTimer > clipThreshold)
        {
            clipCount++;
            clipTimer -= clipThreshold;
            // A new boost starts only after the previous one has fully drained.
            if (boostTimer == 0)
            {
                boosted = true; // only for sound

                // the consequence is that you can move pong into paddle, and then move back out of
                // pong, and then move in, then move out, then move in agian, it would count as a 
                // new boost every time.
                ClipBoosted = true;
                boostTimer = boostLength;
                Destroy(Instantiate(boost, transform.position, rot), 0.75f); // fast effect
                CameraManager.Shake(clipThreshold, 0.5f); // make camera shake
            }
        }
        return boosted;
    }

    // specifically made for neutron i guess, any clips that never emit sparks and don't add to
    // clipCount and don't reset clipTimer when colliding with new
    public void SilentClip(Paddle.Player player)
    {
        // switch clipping player
        if (lastHit != player)
        {
            clipTimer = 0; // clip timer is meaningless when they're not clipping
            ClipBoosted = false; // when being hit by a new player, reset boost
            lastHit = player; // your new overloard
            boostTimer = 0; // remove boost effect
        }

        timer = 0; // still hasnt exited area as far as the game is concerned
        Clipped = true;
    }

    private Vector2 CreateVelocity(float angle)
    {
        // Angle is degrees from +y, turning clockwise, because sin feeds x and cos feeds y.
        angle = (angle / 360) * 3.14159f * 2;
        float x = Mathf.Sin(angle);
        float y = Mathf.Cos(angle);
        return new Vector2(x, y);
    }

    /// <summary>
    /// Maps the side the ball left through to the player defending it: bottom One, top Two, left
    /// Three, right Four.
    /// </summary>
    private Paddle.Player GetPlayerGoal()
    {
        // players mess with their own paddlez
        Vector3 pos = transform.position;
        if (pos.y < -11)
        {
            return Paddle.Player.One;
        }
        if (pos.y > 11)
        {
            return Paddle.Player.Two;
        }
        if (pos.x < -11)
        {
            return Paddle.Player.Three;
        }
        if (pos.x > 11)
        {
            return Paddle.Player.Four;
        }
        // Only reached when the ball is still inside the bounds; it matches lastHit so nothing is
        // scored.
        return lastHit; // fallback null thing
    }
}
