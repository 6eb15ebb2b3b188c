/*
 * Fills one player's row on a scorecard: one text cell per hole, a total cell and a name label.
 * UpdateForPlayerCourse walks the course's holes in order and writes each finished hole's score,
 * as raw strokes or as a difference from par depending on ShowTotalScores. It then writes the
 * total and blanks every cell after the last hole the player reached. HighlightPlayer and
 * SetColorHighlight only restyle the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParBoard : MonoBehaviour {
  public Text [] ScoreItems;
  public GameObject PlayerNameBackground;
  public Text PlayerNameText;
  public Text TotalScoreText;
  [System.NonSerialized] public bool ShowTotalScores = false;

  public void UpdateForPlayer(PlayerInfo Player) {
    UpdateForPlayerCourse(Player, GameScene.CurrentCourse, GameScene.CurrentHole);
  }

  public void HighlightPlayer(bool highlight) {
    if (PlayerNameBackground != null) {
      PlayerNameBackground.gameObject.SetActive(highlight);
      PlayerNameText.color = highlight ? Color.black : Color.white;
      PlayerNameText.GetComponent<Shadow>().enabled = !highlight;
    }
  }

  public void UpdateForPlayerCourse(PlayerInfo Player, CourseData Course, HoleData CurrentHole = null) {
    int parForCompleted = 0;
    int totalScore = 0;
    int currentItem = -1;

    for (int i = 0; i < Course.Holes.Length; ++i) {
      if (Course.Holes[i].IsSecret)
        continue;

      int score = Player.ChampionshipScores[i];
      if (currentItem == -1 && Player.NumHolesPlayed > i) {
        parForCompleted += Course.Holes[i].Par;
      }
      // A zero score marks the first unplayed hole. This test runs before the current-hole test,
      // so a current hole still scored zero ends the row at the hole before it.
      if (score == 0 && currentItem == -1) {
        //  I'm not playing this hole, but I just played the previous one
        currentItem = i - 1;
      }
      else if (Course.Holes[i] == CurrentHole) {
        //  This is our current hole
        currentItem = i;
        if (i < ScoreItems.Length) {
          totalScore += score;
          if (ShowTotalScores) {
            ScoreItems[i].text = string.Format("{0}", score);
          }
          else {
            int diff = score - Course.Holes[i].Par;
            // Example: par 4 with score 5 gives "+1", score 3 gives "-1" from the number's own
            // sign, and an equal score gives "0".
            ScoreItems[i].text = string.Format("{0}{1}", diff > 0 ? "+" : string.Empty, diff);
          }
        }
      }
      else if (currentItem == -1 && i < ScoreItems.Length) {
        //  This is a hole we've already played
        totalScore += score;
        if (ShowTotalScores) {
          ScoreItems[i].text = string.Format("{0}", score);
        }
        else {
          int diff = score - Course.Holes[i].Par;
          ScoreItems[i].text = string.Format("{0}{1}", diff > 0 ? "+" : string.Empty, diff);
        }
      }
    }
    if (TotalScoreText != null) {
      if (ShowTotalScores) {
        TotalScoreText.text = string.Format("{0}", totalScore);
      }
      else {
        int diff = totalScore - parForCompleted;
        TotalScoreText.text = string.Format("{0}{1}", diff > 0 ? "+" : string.Empty, diff);
      }
    }
    // If no zero score and no current hole ended the walk and nine holes are played, index 8
    // becomes the stop point. Otherwise -1 stays, and the loop below blanks every cell.
    if (currentItem == -1 && Player.NumHolesPlayed == 9) {
      currentItem = 8;
    }

    // A stop point at or beyond the number of holes played moves back one. For example,
    // NumHolesPlayed 3 with current index 3 keeps cells 0 to 2.
    if (Player.NumHolesPlayed <= currentItem) {
      --currentItem;
    }

    for (int i = currentItem + 1; i < ScoreItems.Length; ++i) {
      ScoreItems[i].text = string.Empty;
    }

    if (PlayerNameText != null) {
      PlayerNameText.text = Player.PlayerName;
    }
  }

  public void SetColorHighlight(Color color) {
    if (TotalScoreText != null) {
      TotalScoreText.color = color;
    }
    for (int i = 0; i < ScoreItems.Length; ++i) {
      ScoreItems[i].color = color;
    }
  }
}
