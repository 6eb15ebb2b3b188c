using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;

/// <summary>
/// Lives in the boot scene and is kept across scene loads. Holds the round being played, sets the
/// current course and hole on every load, and moves on to the next scene once a hole is won.
/// </summary>
public class GameScene : MonoBehaviour
{
	public const int MAX_PLAYERS = 4;

	/// <summary>
	/// Seconds between sinking the ball and the fade to the next scene.
	/// </summary>
	private const float NEXT_SCENE_DELAY = 2f;

	public static GameScene Instance { get; private set; }

	public GameData GameData;

	public bool InChampionshipMode;
	public bool InTimedMode;

	/// <summary>
	/// Null outside a course's scenes. CourseIndex is its index in GameData.Courses.
	/// </summary>
	public static CourseData CurrentCourse;
	/// <summary>
	/// Null outside a hole's scene. HoleIndex is its 0-based index in CurrentCourse.Holes.
	/// </summary>
	public static HoleData CurrentHole;
	public static int CourseIndex;
	public static int HoleIndex;
	/// <summary>
	/// Strokes on the current hole.
	/// </summary>
	public static int CurrentScore;
	/// <summary>
	/// Seconds spent on the current hole, until it is won.
	/// </summary>
	public static float CurrentHoleTime;

	public static List<PlayerInfo> Players = new List<PlayerInfo>();
	public static int CurrentPlayerIdx;
	public static int NumPlayers = 1;

	public static bool InPassAndPlay;
	public static bool InOnlineGame;
	public static bool WatchingReplay;
	public static bool IsFadingOutScene;

	public static bool InMultiplayerGame
	{
		get { return InPassAndPlay || InOnlineGame; }
	}

	/// <summary>
	/// Raised by others: GolfBall (hole, null), the replay (hole, null) and SecretObjectController
	/// (null, unlocked hole). Either argument may be null.
	/// </summary>
	public static Action<GolfHole, HoleData> OnHoleWon;
	/// <summary>
	/// Raised by GolfBall right after OnHoleWon, so the hole's scores are already recorded.
	/// </summary>
	public static Action<GolfHole> OnHolePostWon;

	public static event Action OnSceneChanged;
	public static event Action OnCompletedCourse;
	public static event Action OnResetMap;

	private bool _holeWon;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);

		// A new GameScene starts a new session.
		Players = new List<PlayerInfo>();
		for (int i = 0; i < MAX_PLAYERS; ++i)
		{
			Players.Add(new PlayerInfo());
		}
		CurrentPlayerIdx = 0;
		NumPlayers = 1;
		CurrentCourse = null;
		CurrentHole = null;
		InPassAndPlay = InOnlineGame = WatchingReplay = IsFadingOutScene = false;

		Localization.Language = GameData.Language;

		// The handlers are static and act on Instance, so removing first keeps one of each.
		OnHoleWon -= HandleHoleWon;
		OnHoleWon += HandleHoleWon;
	}

	void Start()
	{
		AndroidRotationHelper.UpdateAutoRotation();

		PlayerData.Load();
		UpdateAudioVolume();

		for (int i = 0; i < GameData.Achievements.Length; ++i)
		{
			GameData.Achievements[i].Register();
		}

		Multiplayer.Init();

		GolfBall.OnLaunched -= CountStroke;
		GolfBall.OnLaunched += CountStroke;

		// Subscribed after the boot scene's own load: GameUI builds its first screen after the logo.
		SceneManager.sceneLoaded -= HandleSceneLoaded;
		SceneManager.sceneLoaded += HandleSceneLoaded;
	}

	void OnDestroy()
	{
		if (Instance != this)
		{
			return;
		}
		OnHoleWon -= HandleHoleWon;
		SceneManager.sceneLoaded -= HandleSceneLoaded;
		GolfBall.OnLaunched -= CountStroke;
	}

	void Update()
	{
		if (CurrentHole != null && !_holeWon)
		{
			CurrentHoleTime += Time.deltaTime;
		}
	}

	private static void CountStroke()
	{
		CurrentScore++;
	}

	public static void SetCurrentScore(int score)
	{
		CurrentScore = score;
	}

	public static void UpdateAudioVolume()
	{
		MasterAudio.MixerMuted = !GameData.AudioOn;
	}

	/// <summary>
	/// Shows or hides the flag of every GolfHole in the scene that has one.
	/// </summary>
	public void SetFlagActive(bool active)
	{
		GolfHole[] holes = FindObjectsOfType<GolfHole>();
		for (int i = 0; i < holes.Length; ++i)
		{
			if (holes[i].FlagPole != null)
			{
				holes[i].SetFlagActive(active);
			}
		}
	}

	/// <summary>
	/// Players taking part in this round: all of them in pass-and-play, otherwise one.
	/// </summary>
	private static int PlayersInRound
	{
		get { return InPassAndPlay ? Mathf.Clamp(NumPlayers, 1, MAX_PLAYERS) : 1; }
	}

	#region Scene loads

	private static void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (Instance != null)
		{
			Instance.OnLoadedScene(scene.name);
		}
	}

	/// <summary>
	/// A hole's scene makes it the current hole and starts it. Any other scene clears the hole;
	/// a course's own scene (its hole selector) keeps that course current.
	/// </summary>
	private void OnLoadedScene(string sceneName)
	{
		_holeWon = false;
		CurrentHole = null;
		CurrentCourse = null;

		CourseData[] courses = GameData.Courses;
		for (int c = 0; c < courses.Length && CurrentHole == null; ++c)
		{
			for (int h = 0; h < courses[c].Holes.Length; ++h)
			{
				if (courses[c].Holes[h].Scene == sceneName)
				{
					CurrentCourse = courses[c];
					CurrentHole = courses[c].Holes[h];
					CourseIndex = c;
					HoleIndex = h;
					break;
				}
			}
		}

		if (CurrentHole != null)
		{
			CurrentScore = 0;
			CurrentHoleTime = 0f;
			IsFadingOutScene = false;
			GA.Reset();
			GA.StartHole();
		}
		else
		{
			for (int c = 0; c < courses.Length; ++c)
			{
				if (courses[c].Scene == sceneName)
				{
					CurrentCourse = courses[c];
					CourseIndex = c;
					break;
				}
			}
			// Back in a menu, the game mode of the last round is over; the menu sets the next one.
			InChampionshipMode = false;
			InTimedMode = false;
		}

		if (OnSceneChanged != null)
		{
			OnSceneChanged();
		}
	}

	#endregion

	#region Hole won

	private static void HandleHoleWon(GolfHole hole, HoleData secretHole)
	{
		if (Instance != null && hole != null)
		{
			Instance.OnWonHole(hole);
		}
	}

	private void OnWonHole(GolfHole hole)
	{
		if (_holeWon)
		{
			return;
		}
		_holeWon = true;

		// The replay of the opponent's hole records nothing; the local player plays next.
		if (!WatchingReplay)
		{
			if (CurrentHole != null)
			{
				RecordHole();
			}
			if (hole.SecretHole != null)
			{
				hole.SecretHole.SecretFound = true;
			}
			if (hole.UnlocksAllHolesCheat)
			{
				GameData.HasUnlockedAllByCheat = true;
			}
			PlayerData.Save();

			if (InOnlineGame && CurrentHole != null && Multiplayer.CurrentMatch != null)
			{
				Multiplayer.CurrentMatch.EndTurn();
				if (NextHole() == null)
				{
					GA.FinishMultiplayer();
				}
			}
		}

		StartCoroutine(LoadNextScene());
	}

	/// <summary>
	/// The strokes become the hole's score for this round, its best score (lower wins, 0 is none)
	/// and the current player's card.
	/// </summary>
	private void RecordHole()
	{
		HoleData hole = CurrentHole;
		int score = CurrentScore;

		hole.ScoreThisRound = score;
		bool firstTime = hole.BestScore == 0;
		bool beatScore = firstTime || score < hole.BestScore;
		int starsBefore = hole.GetNumStars();
		if (beatScore)
		{
			hole.BestScore = score;
		}
		int starsGained = hole.GetNumStars() - starsBefore;

		GameData.Stats.HolesWon += 1;
		GameData.Stats.TotalScoreDiff += score - hole.Par;

		PlayerInfo player = Players[CurrentPlayerIdx];
		if (HoleIndex < player.ChampionshipScores.Length)
		{
			player.ChampionshipScores[HoleIndex] = score;
		}
		// Like MatchData.CopyIntoPlayerInfo: the number of the last hole played.
		player.NumHolesPlayed = HoleIndex + 1;
		player.TotalScore += score;
		player.TotalCourseTime += CurrentHoleTime;

		GA.FinishHole(beatScore, firstTime, starsGained);
	}

	/// <summary>
	/// The next non-secret hole of the current course after the current one, or null.
	/// </summary>
	private static HoleData NextHole()
	{
		for (int h = HoleIndex + 1; h < CurrentCourse.Holes.Length; ++h)
		{
			if (!CurrentCourse.Holes[h].IsSecret)
			{
				return CurrentCourse.Holes[h];
			}
		}
		return null;
	}

	private IEnumerator LoadNextScene()
	{
		yield return new WaitForSeconds(NEXT_SCENE_DELAY);

		GameUI.Instance.LoadSceneWithFade(NextScene());
	}

	/// <summary>
	/// Picks the scene after a won hole and moves the round on to it.
	/// </summary>
	private string NextScene()
	{
		if (CurrentCourse == null || CurrentHole == null)
		{
			return GameData.CourseSelectorScene;
		}

		if (WatchingReplay)
		{
			MatchData match = Multiplayer.CurrentMatch;
			WatchingReplay = false;
			if (match == null)
			{
				return GameData.CourseSelectorScene;
			}
			CurrentPlayerIdx = match.LocalPlayerIdx;
			int idx = match.NextHoleToPlay - 1;
			return idx < CurrentCourse.Holes.Length ? CurrentCourse.Holes[idx].Scene : GameData.CourseSelectorScene;
		}

		if (InOnlineGame)
		{
			return GameData.CourseSelectorScene;
		}

		if (InPassAndPlay || InChampionshipMode || InTimedMode)
		{
			// Every player plays a hole before the round moves to the next one.
			if (CurrentPlayerIdx + 1 < PlayersInRound)
			{
				CurrentPlayerIdx++;
				return CurrentHole.Scene;
			}

			HoleData next = NextHole();
			if (next != null)
			{
				CurrentPlayerIdx = 0;
				return next.Scene;
			}

			CompleteCourse();
			return GameData.CourseSelectorScene;
		}

		// Free play goes back to the course's hole selector; a hidden course has none to show.
		return CurrentCourse.IsHidden() ? GameData.CourseSelectorScene : CurrentCourse.Scene;
	}

	/// <summary>
	/// Records the round's best total and time on the course (from every player of the round),
	/// raises OnCompletedCourse and reports the finish.
	/// </summary>
	private void CompleteCourse()
	{
		CourseData course = CurrentCourse;
		int champStarsBefore = course.GetNumChampionshipStars();
		int timedStarsBefore = course.GetNumTimedModeStars();
		bool firstScore = course.BestScore == 0;
		bool firstTime = course.BestTime == 0;
		bool beatScore = false;
		bool beatTime = false;

		for (int p = 0; p < PlayersInRound; ++p)
		{
			PlayerInfo player = Players[p];
			if (InChampionshipMode && (course.BestScore == 0 || player.TotalScore < course.BestScore))
			{
				course.BestScore = player.TotalScore;
				beatScore = true;
			}

			// Whole seconds, rounded up, so a time counts as within a target only when it is.
			int seconds = Mathf.Max(1, Mathf.CeilToInt(player.TotalCourseTime));
			if (InTimedMode && (course.BestTime == 0 || seconds < course.BestTime))
			{
				course.BestTime = seconds;
				beatTime = true;
			}
		}

		if (OnCompletedCourse != null)
		{
			OnCompletedCourse();
		}

		if (InPassAndPlay)
		{
			GA.FinishMultiplayer();
		}
		else if (InTimedMode)
		{
			GA.FinishTimedMode(beatTime, firstTime, course.GetNumTimedModeStars() - timedStarsBefore);
		}
		else if (InChampionshipMode)
		{
			GA.FinishChampionship(beatScore, firstScore, course.GetTotalPar(), course.GetNumChampionshipStars() - champStarsBefore);
		}

		PlayerData.Save();
	}

	#endregion
}
