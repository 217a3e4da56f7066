/*
 * A ball that spins its icon faster the faster it moves. After a random number of clip counts it
 * bursts into five neutron balls fanned around its heading, shakes the camera and destroys itself.
 */
using UnityEngine;

public class Cluster : Pong
{
    [SerializeField] private GameObject icon;
    [SerializeField] private GameObject ball;

    private float timer;
    private int breakCount = 1;

    private void Awake()
    {
        speed = 3;
        // The integer Random.Range excludes its upper bound, giving 2 to 9.
        breakCount = Random.Range(2, 10);
    }

    protected override void Update()
    {
        // At velocity magnitude equal to speed, the icon turns 270 degrees per second.
        timer += Time.deltaTime * (rb.velocity.magnitude / speed);
        icon.transform.rotation = Quaternion.Euler(0, 0, timer * 270); // set svg rotation
        base.Update();
    }

    public override bool Clip(Paddle.Player player)
    {
        bool output = base.Clip(player);
        // clipCount also rises on clip boosts, so a single long contact can reach breakCount.
        if (clipCount >= breakCount)
        {
            float currentAngle = Angle.GetAngle(rb.velocity);
            // spawn neutrons at the cluster position, fanned out around the current direction
            for (int i = -2; i <= 2; i++)
            {
                GameObject newBall = Instantiate(ball, transform.position, Quaternion.identity);
                PongManager.balls.Add(newBall);
                Neutron neutron = newBall.GetComponent<Neutron>();
                // With i from -2 to 2, the offsets are -10, -5, 0, 5 and 10 degrees. The unit
                // vector only sets direction, and Pong.Update rescales the magnitude.
                neutron.GetComponent<Rigidbody2D>().velocity = Quaternion.Euler(0, 0, currentAngle + 5 * i) * Vector2.right; // rotate the current direction by 5 degrees per i
                neutron.GetComponent<SpriteRenderer>().material = GetComponent<SpriteRenderer>().material; // copy sprite material
                // This hands over the last hitter without adding clipCount or sparks, so neutron
                // points go to the player who broke the cluster.
                neutron.SilentClip(lastHit);
            }

            CameraManager.Shake(0.2f, 0.5f);
            Destroy(gameObject);
        }
        return output;
    }
}
