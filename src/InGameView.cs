/// <summary>
/// The in-game screen, shown by GameUI while a hole is loaded. In pass-and-play it holds a
/// scorecard for each player of the round, against par, the current player's highlighted.
/// </summary>
public class InGameView : View
{
	public ParBoard[] PlayerBoards;

	void Start()
	{
		GameScene.OnHolePostWon += OnHolePostWon;
		UpdateBoards();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameScene.OnHolePostWon -= OnHolePostWon;
	}

	// The hole's score is recorded by now.
	private void OnHolePostWon(GolfHole hole)
	{
		UpdateBoards();
	}

	private void UpdateBoards()
	{
		for (int i = 0; i < PlayerBoards.Length; ++i)
		{
			bool shown = GameScene.InPassAndPlay && i < GameScene.NumPlayers;
			PlayerBoards[i].gameObject.SetActive(shown);
			if (shown)
			{
				PlayerBoards[i].UpdateForPlayer(GameScene.Players[i]);
				PlayerBoards[i].HighlightPlayer(i == GameScene.CurrentPlayerIdx);
			}
		}
	}
}
