/*
 * A list entry for one multiplayer match. Init fills the name, status text and course icon from a
 * MatchData, then calls UpdateDisplay to set the elapsed-time text and frame color. Update repeats
 * that refresh every ten seconds. When the entry is clicked, OnGameSelected shows an
 * accept/decline popup for invitations; for any other match it passes the match to the static
 * OnShowInfo handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MPGameButton : MonoBehaviour
{
	public Button Button;
	public Color YourTurnColor = Color.green;
	public Color TheirTurnColor = Color.red;
	public Color NormalColor = Color.black;
	public Color FinishedColor = Color.yellow;

	[NonSerialized]
	public MatchData Match;

	public Text PlayerLabel;
	public Text HolesLabel;
	public Text TimeSince;
	public Sprite InvitationSprite;
	float _lastUpdateTime;
	public Color InvitationColor;
	public Color SelectedColor;

	public Image Image;
	public Image Frame;

	public Text ScoreDiffText;

	/// <summary>
	/// OnShowInfo is static, so every button shares one handler, and assigning it replaces the
	/// handler for all of them.
	/// </summary>
	public delegate void ShowGameInfoDelegate(MatchData match,MPGameButton button);
	public static ShowGameInfoDelegate OnShowInfo;

	public void Init(MatchData match)
	{
		Match = match;
		// Shows "..." when there is no competitor yet, such as a match still waiting for an
		// opponent.
		PlayerLabel.text = (Match.Match != null && Match.Match.Competitor != null) ? Match.Match.Competitor.DisplayName : "...";
		ScoreDiffText.text = string.Empty;

		if (match.HasData())
		{
            if (match.Match.Status == UM_TBM_MatchStatus.Complete)
            {
                int localScore = 0;
                int opponentScore = 0;
                // Adds up the scores of the first nine holes for each player, and the lower total
                // wins. For example, 36 against 40 shows the win text, and equal totals show the
                // tie text.
                for (var hole = 0; hole < 9; hole++)
                {
                    localScore += match.PlayerData[match.LocalPlayerIdx].Turns[hole].Score;
                    opponentScore += match.PlayerData[match.OpponentPlayerIdx].Turns[hole].Score;
                }

                if (localScore < opponentScore)
                {
                    HolesLabel.text = Localization.Get("LOC_MultiplayerYouWin");
                }
                else if (localScore > opponentScore)
                {
                    HolesLabel.text = Localization.Get("LOC_MultiplayerYouLost");
                }
                else
                {
                    HolesLabel.text = Localization.Get("LOC_MultiplayerWinTied");
                }
            }
            else if (match.Match.Competitor != null && match.Match.Competitor.Outcome == UM_TBM_Outcome.Quit)
            {
                HolesLabel.text = Localization.Get("LOC_MultiplayerOpponentQuit");
            }
            else
            {
                HolesLabel.text = string.Format(Localization.Get("LOC_Game_HoleNumber"),match.HoleInPlay);
            }

            // An out-of-range course index leaves the current icon unchanged instead of indexing
            // past the array.
            if (match.Course < GameScene.Instance.GameData.Courses.Length)
			{
				Image.sprite = GameScene.Instance.GameData.Courses[match.Course].IconSource;
            }
		}
		else if (match.IsInvitation)
		{
			PlayerLabel.text = Match.Invitation.Inviter != null ? Match.Invitation.Inviter.DisplayName : "Invitation";
			HolesLabel.text = Localization.Get("LOC_MultiplayerInvitation");
			Image.sprite = InvitationSprite;
			Image.color = InvitationColor;
		}
		else
		{
			HolesLabel.text = Localization.Get("LOC_MultiplayerStartGame");
		}

		UpdateDisplay();
		// Starts the ten-second refresh clock from now, so Update does not refresh again right
		// away.
		_lastUpdateTime = Time.time;
	}

	void UpdateDisplay()
	{
		if (Match != null)
		{
			// Uses the largest whole unit reached. For example, 26 hours gives 1.08 days, shown as
			// 1 day, and 100 minutes gives 1.67 hours, shown as 2. In the minutes branch, Max(0,
			// …) shows a last-turn time in the future as 0.
			var timeSince = DateTime.UtcNow - Match.LastTurnTime;
			if (timeSince.TotalDays >= 1)
			{
				TimeSince.text = string.Format(Localization.Get("LOC_MultiplayerGameDaysSince"), Mathf.RoundToInt(Mathf.Max(0,(float)timeSince.TotalDays)));
			}
			else if (timeSince.TotalHours >= 1)
			{
				TimeSince.text = string.Format(Localization.Get("LOC_MultiplayerGameHoursSince"), Mathf.RoundToInt(Mathf.Max(0, (float)timeSince.TotalHours)));
			}
			else
			{
				TimeSince.text = string.Format(Localization.Get("LOC_MultiplayerGameMinutesSince"), Mathf.RoundToInt(Mathf.Max(0, (float)timeSince.TotalMinutes)));
            }
            
            // Invitations keep the frame color they already have; only real matches are tinted.
            if (!Match.IsInvitation)
			{
				if (Match.Match.Status == UM_TBM_MatchStatus.Complete)
				{
					Frame.color = FinishedColor;
				}
				else 
				{
					// An opponent who quit gets the same finished color as a completed match, even
					// though the status is not Complete.
					if (Match.Match.Competitor != null && Match.Match.Competitor.Outcome == UM_TBM_Outcome.Quit)
					{
						Frame.color = FinishedColor;
					} else if (Match.Match.IsLocalPlayerTurn)
					{
						Frame.color = YourTurnColor;
					}
					else
					{
						Frame.color = TheirTurnColor;
					}
				}
			}
		}
	}

	void Update()
	{
		var tNow = Time.time;
		// Limits refreshes to once every ten seconds, because the elapsed text changes at most
		// once a minute.
		if (tNow > _lastUpdateTime + 10f)
		{
			_lastUpdateTime = tNow;
			UpdateDisplay();
		}
	}

	void AcceptInvite()
	{
		Multiplayer.AcceptInvite(Match);
	}

	void DeclineInvite()
	{
		Multiplayer.CancelInvite(Match);
	}

	public void OnGameSelected()
	{
		if (Match != null && Match.IsInvitation)
		{
			// Yes runs AcceptInvite and No runs DeclineInvite, which cancels the invite.
			GameUI.Instance.ShowPopupUI(string.Format(Localization.Get("LOC_MultiplayerAcceptInvite"),Match.Invitation.Inviter != null ? Match.Invitation.Inviter.DisplayName : "Invitation"), "LOC_ButtonYes", "LOC_ButtonNo", AcceptInvite, DeclineInvite);
		}
		else
		{
			if (OnShowInfo != null)
			{
				OnShowInfo(Match,this);
			}
		}
	}
}
