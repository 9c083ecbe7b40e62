/*
 * Shows the top three prize amounts. Awake blanks both texts, then Configure fills a localized
 * prize list and a rich-text headline for first place.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPrize : MonoBehaviour
{
    public Text PrizeList;
    public Text TopPrize;

    void Awake()
    {
        PrizeList.text = string.Empty;
        TopPrize.text = string.Empty;
    }

    public void Configure(System.Collections.Generic.List<int> prizes)
    {
        // prizes needs at least three entries, indexes 0 to 2, which fill the {0} to {2} slots of
        // the localized format in place order.
        PrizeList.text = string.Format(ScriptLocalization.Get("Leaderboard/Leaderboard_PrizeList"), Utils.IntToFormattedString(prizes[0], true), Utils.IntToFormattedString(prizes[1], true), Utils.IntToFormattedString(prizes[2], true));
        TopPrize.text = string.Format("<size=25>{0}</size>\n<size=45>{1}</size>", ScriptLocalization.Get("Leaderboard/Leaderboard_1stPrize"), Utils.IntToFormattedString(prizes[0], true));
    }
}
