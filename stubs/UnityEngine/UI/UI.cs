// Stand-in for Unity's UI (UnityEngine.UI): Text keeps its text, colour and drawn alpha, and CrossFadeAlpha
// moves that alpha to its target over the given seconds, frame by frame; Image keeps its fill amount.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
        public Color color = new Color(0.196f, 0.196f, 0.196f);
        public float alpha = 1;
        private float fadeTo = 1;
        private float fadeRate;

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeTo = alpha;
            fadeRate = duration > 0 ? Mathf.Abs(alpha - this.alpha) / duration : Mathf.Infinity;
        }

        private void Update()
        {
            alpha += Mathf.Clamp(fadeTo - alpha, -fadeRate * Time.deltaTime, fadeRate * Time.deltaTime);
        }
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
    }
}
