using UnityEngine;

/// <summary>
/// One number's box on the cricket scoreboard (20 to 15, and 25 for the bull). It shows the marks
/// the player has on that number: one mark is a slash, two a cross, three the closed circle.
/// </summary>
public class CricketScoreItem : MonoBehaviour
{
    public int Number;

    public GameObject OneMark;
    public GameObject TwoMarks;
    public GameObject ThreeMarks;

    /// <summary>
    /// Shows the symbol for hitCount marks; 0 shows none. A number holds at most three marks.
    /// </summary>
    public void MarkScore(int hitCount)
    {
        OneMark.SetActive(hitCount == 1);
        TwoMarks.SetActive(hitCount == 2);
        ThreeMarks.SetActive(hitCount >= 3);
    }
}
