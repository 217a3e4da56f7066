using UnityEngine;

/// <summary>
/// Ball kind whose speed grows by one per counted clip, with an arrow showing its heading.
/// </summary>
public class Acceleration : Pong
{
    [SerializeField] private GameObject arrow;

    private Quaternion rot = Quaternion.identity; // variable for saving previous rot back up
    private float currentAngle; // the angle the arrow was moving to, set when finished (0.2s)
    private float timer; // to check if rotation finished

    private void Awake()
    {
        speed = 1;
    }

    protected override void Update()
    {
        float targetAngle = Angle.GetAngle(rb.velocity);
        // A new turn only starts once the previous 0.2s turn has finished, so a heading change
        // mid-turn waits.
        if (targetAngle != currentAngle && timer >= 0.2f)
        {
            timer = 0; // reset timer on movement change
        }
        // Lerp parameter is timer * 5, reaching 1 after 0.2s; it clamps past that.
        Quaternion targetRot = Quaternion.Lerp(rot, Quaternion.Euler(0, 0, targetAngle), timer * 5); // so animation is 0.2s
        arrow.transform.rotation = targetRot;
        timer += Time.deltaTime;

        // finished animation, save as current for back up
        if (timer >= 0.2f)
        {
            rot = targetRot;
            currentAngle = targetAngle;
        }
        // Each clip adds one to speed, e.g. 3 clips give speed 4; Pong.Update clamps the result to
        // 1..10.
        speed = clipCount + 1;
        base.Update();
    }
}
