/*
 * Lighter ball spawned by Cluster, worth 1 point at speed 6, skipping the accretion effect, zero
 * scale and spawn-in so its given velocity applies immediately.
 */
using UnityEngine;

public class Neutron : Pong
{
    protected override void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        spark = Resources.Load<GameObject>("Spark");
        boost = Resources.Load<GameObject>("Boost");
        shower = Resources.Load<GameObject>("Shower");
        spawning = false; // neutrons skip the spawn-in
    }

    private void Awake()
    {
        points = 1;
        speed = 6;
    }
}
