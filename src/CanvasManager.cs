/*
 * Fades a join prompt out and four per-player score texts in once a player joins, and keeps static
 * running totals for each player whose highest values are shown in a lighter colour. The static
 * methods reach the scene instance through cm, which is set only in Start, so AddScore needs Start
 * to have run first. Scores are static and Start does not reset them.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour
{
    [SerializeField] private Text topText;
    [SerializeField] private Text bottomText;

    [SerializeField] private Text scoreOneText;
    [SerializeField] private Text scoreTwoText;
    [SerializeField] private Text scoreThreeText;
    [SerializeField] private Text scoreFourText;

    public static int ScoreOne { get; private set; } = 0;
    public static int ScoreTwo { get; private set; } = 0;
    public static int ScoreThree { get; private set; } = 0;
    public static int ScoreFour { get; private set; } = 0;
    private static bool showJoinPrompt = true;
    private static Color defaultColor = new Color(0.196f, 0.196f, 0.196f);
    private static Color topColor = new Color(0.302f, 0.302f, 0.302f);

    private static CanvasManager cm;

    private void Start()
    {
        cm = this;
        // A zero duration hides the score texts at once, so only the prompt is visible before
        // anyone joins.
        scoreOneText.CrossFadeAlpha(0, 0, false);
        scoreTwoText.CrossFadeAlpha(0, 0, false);
        scoreThreeText.CrossFadeAlpha(0, 0, false);
        scoreFourText.CrossFadeAlpha(0, 0, false);
    }

    private void Update()
    {
        // The prompt gets this alpha and the scores get its complement, so the two groups always
        // fade in opposite directions over 0.25 s.
        float target = showJoinPrompt ? 1 : 0;
        topText.CrossFadeAlpha(target, 0.25f, false);
        bottomText.CrossFadeAlpha(target, 0.25f, false);
        scoreOneText.CrossFadeAlpha(1 - target, 0.25f, false);
        scoreTwoText.CrossFadeAlpha(1 - target, 0.25f, false);
        scoreThreeText.CrossFadeAlpha(1 - target, 0.25f, false);
        scoreFourText.CrossFadeAlpha(1 - target, 0.25f, false);
    }

    public static void ToggleJoinPrompt()
    {
        showJoinPrompt = !showJoinPrompt;
    }
    public static void ToggleJoinPrompt(bool state)
    {
        showJoinPrompt = state;
    }

    /// <summary>
    /// Players Five to Eight match no case, so no total changes for them, but the highlight is
    /// still recomputed.
    /// </summary>
    public static void AddScore(Paddle.Player player, int score)
    {
        switch (player)
        {
            case Paddle.Player.One:
                ScoreOne += score;
                cm.scoreOneText.text = ScoreOne + "";
                break;
            case Paddle.Player.Two:
                ScoreTwo += score;
                cm.scoreTwoText.text = ScoreTwo + "";
                break;
            case Paddle.Player.Three:
                ScoreThree += score;
                cm.scoreThreeText.text = ScoreThree + "";
                break;
            case Paddle.Player.Four:
                ScoreFour += score;
                cm.scoreFourText.text = ScoreFour + "";
                break;
        }

        // Because top starts at 0, it stays 0 when every score is 0 or less. For example, with
        // scores 5, 3, 5 and 0, top is 5.
        int top = 0;
        if (ScoreOne > top)
        {
            top = ScoreOne;
        }
        if (ScoreTwo > top)
        {
            top = ScoreTwo;
        }
        if (ScoreThree > top)
        {
            top = ScoreThree;
        }
        if (ScoreFour > top)
        {
            top = ScoreFour;
        }
        // Resetting every text first removes the highlight from a player who has lost the lead.
        // Ties are all highlighted, so 5, 3, 5, 0 lights One and Three, and all zeros light all
        // four.
        cm.scoreOneText.color = defaultColor;
        cm.scoreTwoText.color = defaultColor;
        cm.scoreThreeText.color = defaultColor;
        cm.scoreFourText.color = defaultColor;
        if (ScoreOne == top)
        {
            cm.scoreOneText.color = topColor;
        }
        if (ScoreTwo == top)
        {
            cm.scoreTwoText.color = topColor;
        }
        if (ScoreThree == top)
        {
            cm.scoreThreeText.color = topColor;
        }
        if (ScoreFour == top)
        {
            cm.scoreFourText.color = topColor;
        }
    }
}
