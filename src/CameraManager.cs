using UnityEngine;

/// <summary>
/// Runs the opening zoom and twist, then the shared screen shake.
/// </summary>
public class CameraManager : MonoBehaviour
{
    [SerializeField] private AnimationCurve zoomAnim;
    [SerializeField] private AnimationCurve twistAnim;

    private static float str;
    private static float dur;
    /// <summary>
    /// Static so any script can call Shake without a reference.
    /// </summary>
    private static float timer; // unlike clip boosting, if camera shake is overloaded it resets timer
    private float introDur = 2f;
    private float intro;

    public static void Shake(float strength, float duration)
    {
        // Weaker shakes are ignored while a stronger one is still running; equal ones restart it.
        if (strength < str)
        {
            return; // don't interrupt a hit of higher magnitude (like x2.0 speed hit when clipping too fast) with a lower mag hit (like clipping normally)
        }
        // otherwise, reset timer and set new duration, and take in the new strength however high or low because we checked it.
        timer = 0;
        str = strength;
        dur = duration;
    }

    private void Update()
    {
        if (intro < introDur) // animate the camera zooming out and whatever in the overviey enter
        {
            intro += Time.deltaTime;
            // Curve value is scaled by 5000 on top of a 10.5 base size, which fits the 11 unit
            // field bound.
            GetComponent<Camera>().orthographicSize = zoomAnim.Evaluate(intro / introDur) * 5000 + 10.5f;
            transform.rotation = Quaternion.Euler(0, 0, twistAnim.Evaluate(intro / introDur) * 90);
            return;
        }
        else if (str == 0) // there is 0 camera shake currently, no point in overriding position
        {
            return;
        }
        // do some mafs
        float currentMag = Mathf.Max(str * (dur - timer), 0);
        timer += Time.deltaTime;
        // random offset and twist scaled by the current magnitude
        Vector3 shakePos = transform.position;
        shakePos.x = Random.Range(-currentMag, currentMag);
        shakePos.y = Random.Range(-currentMag, currentMag);
        transform.position = shakePos;
        transform.rotation = Quaternion.Euler(0, 0, Random.Range(-currentMag, currentMag) * 5);

        // Once magnitude hits zero the shake stops and the camera stays at its last offset, which
        // is zero.
        if (currentMag == 0)
        {
            str = 0; // shake finished, reset
        }
    }
}
