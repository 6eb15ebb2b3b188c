/*
 * Holds the state of a nine-hole online turn-based golf match with a local and an opponent side,
 * and moves it to and from the byte payload carried by a UM_TBM_Match. Load either deserializes
 * received bytes through a binder limited to the match types and then calls InitFromData, or
 * builds a fresh instance with InitData; both find the local and opponent participant indices and
 * settle the turn flag through UpdateLocalPlayerTurn. During play AddShot files shots under the
 * current player and hole, and EndTurn copies scores in, works out each side's next hole,
 * serializes and then passes the turn, keeps it or ends the match. NonSerialized fields are not in
 * the payload and are rebuilt from the match object after each load.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class MatchData
{
#region Data struct defs

    /// <summary>
    /// Keeps a Vector3 as three serializable floats; FromVector3 overwrites an existing value in
    /// place, the constructor builds a new one.
    /// </summary>
    [Serializable]
    public struct InternalVector3
    {
        public float x;
        public float y;
        public float z;
        
        public void FromVector3(Vector3 source)
        {
            x = source.x;
            y = source.y;
            z = source.z;
        }
        
        public Vector3 ToVector3()
        {
            return new Vector3(x,y,z);        
        }
        
        public InternalVector3(Vector3 source)
        {
            x = source.x;
            y = source.y;
            z = source.z;
        }
    }
    
    /// <summary>
    /// One sample recorded during a shot; AddShotTimeData stores the velocity it is given in Dir.
    /// </summary>
    [Serializable]
    public class ShotTimeData
    {
        public InternalVector3 Pos;
        public InternalVector3 Dir;
        
        public ShotTimeData(Vector3 pos, Vector3 dir)
        {
            Pos = new InternalVector3(pos);
            Dir = new InternalVector3(dir);
        }
    }
    
    /// <summary>
    /// One shot as sent to the other player, with flags packed into Strength and codes stored as
    /// bytes to keep the payload small.
    /// </summary>
    [Serializable]
    public class ShotData
    {
        public InternalVector3 BallPos;
        /// <summary>
        /// Raw strength plus 10 when putting and plus 100 when risky, as set by MakeShot; e.g. a
        /// risky putt of 4.5 is stored as 114.5.
        /// </summary>
        public float Strength;
        /// <summary>
        /// Surface index as a byte, with 255 standing for -1; TileIndex turns 255 back into -1.
        /// </summary>
        public byte TileIdx;
        public InternalVector3 Velocity;
        /// <summary>
        /// 0 for no event, 1 for holed, 2 for water, 3 for out of bounds, as written by
        /// AddShotEvent.
        /// </summary>
        public byte Event;
        public List<ShotTimeData> TimeData = new List<ShotTimeData>();
        
        public ShotData()
        {
            Event = 0;
            TileIdx = 0;
        }
        
        public int TileIndex
        {
            get 
            {
                int index = TileIdx;
                if(index == 255)
                    index = -1;
                return index;
            }
        }
        
        /// <summary>
        /// Tests the code passed in rather than the Event field; 2 is the water code from
        /// AddShotEvent.
        /// </summary>
        public bool HitWater(int eventInt)
        {
            return eventInt == 2;
        }
        
        /// <summary>
        /// Any value carrying the +100 risky flag is at least 100, so it passes this test.
        /// </summary>
        public bool IsRisky()
        {
            return Strength >= 99f;
        }
        
        public bool IsPutting()
        {
            // strength is more than 9, and not risky
            return !IsRisky() && Strength >= 9f;
        }
        
        /// <summary>
        /// Removes the flags largest first: 114.5 becomes 14.5 and then 4.5, giving back the raw
        /// strength.
        /// </summary>
        public float ActualStrength()
        {
            float str = Strength;
            if(str >= 100f)
                str -= 100f;
            if(str >= 10f)
                str -= 10f;
            return str;
        }
        
        public void MakeShot(Vector3 ballPos, Vector3 velocity, float strength, bool isRiskyShot, bool isPutting, int blockSurfaceIndex)
        {
            BallPos.FromVector3(ballPos);
            Strength = strength + (isPutting ? 10 : 0) + (isRiskyShot ? 100 : 0);
            // Convert.ToByte throws OverflowException for any index outside 0..255 other than -1,
            // which is mapped to 255.
            TileIdx = Convert.ToByte(blockSurfaceIndex == -1 ? 255 : blockSurfaceIndex);
            Velocity.FromVector3(velocity);
            
            // Empties any earlier samples so the shot starts with no flight data.
            TimeData.Clear();
        }
        
        /// <summary>
        /// Only one code is kept, with holed taking priority over water and water over out of
        /// bounds; all false leaves 0.
        /// </summary>
        public void AddShotEvent(bool hasHole, bool inWater, bool OOB)
        {
            int eventCode = 0;
            if(hasHole)
                eventCode = 1;
            else if(inWater)
                eventCode = 2;
            else if(OOB)
                eventCode = 3;
                
            Event = Convert.ToByte(eventCode);        
        }
        
        public void AddShotTimeData(Vector3 pos, Vector3 velocity)
        {
            ShotTimeData std = new ShotTimeData(pos, velocity);
            TimeData.Add(std);
        }
    }
    
    /// <summary>
    /// One hole for one player; a Score of 0 means the hole is not played yet, which every hole
    /// count in this class relies on.
    /// </summary>
    [Serializable]
    public class TurnData
    {
        public int Score;
        public List<ShotData> Shots = new List<ShotData>();
        public string Extra = string.Empty;
        
        public TurnData()
        {
        }
    }
    
    /// <summary>
    /// Per-participant record; Participant and Player are left out of the payload and reattached by
    /// InitFromData or InitData.
    /// </summary>
    [Serializable]
    public class MatchPlayerData
    {
        [NonSerialized]
        public UM_TBM_Participant Participant;
        [NonSerialized]
        public PlayerInfo Player;
        /// <summary>
        /// One entry per hole, indexed by hole number minus one, all filled by the constructor so
        /// callers never meet a null turn.
        /// </summary>
        public TurnData[] Turns = new TurnData[9];
        public string Extra = string.Empty;
    
        public MatchPlayerData()
        {
            for(int i = 0; i < 9; ++i)
            {
                Turns[i] = new TurnData();
            }        
        }
    }
    
#endregion    

    public string Version;
    [NonSerialized]
    public int NumPlayers = 0;
    [NonSerialized]
    private int _localPlayerIdx = 0;
    [NonSerialized]
    public UM_TBM_Match Match;
    public DateTime LastTurnTime;
    [NonSerialized]
    private int _currentHole; // this is the next hole we should play. ie, if we could start play on hole 7, current hole is 7, and HoleInPlay is 6
    [NonSerialized]
    private int _opponentsCurrentHole;
    public int Course = -1;
    /// <summary>
    /// Sized for the most players GameScene allows; only the first slots, one per participant, are
    /// filled in.
    /// </summary>
    public MatchPlayerData[] PlayerData = new MatchPlayerData[GameScene.MAX_PLAYERS];
    [NonSerialized]
    private int _opponentPlayerIdx = 0;
    [NonSerialized]
    private bool _waitForOpponent = false;
    public int OpponentPlayerIdx { get { return _opponentPlayerIdx; } }
    public int LocalPlayerIdx { get { return _localPlayerIdx; } }
    /// <summary>
    /// The lower of the two sides' next holes, so the hole the trailing side still has to play.
    /// </summary>
    public int HoleInPlay { get { return Mathf.Min(_currentHole, _opponentsCurrentHole); } }
    public int NextHoleToPlay { get { return _currentHole; } }
    public bool WaitForOpponent { get { return _waitForOpponent; } }
    public bool IsLocalPlayerTurn;
    [NonSerialized]
    public bool IsInvitation = false;
    [NonSerialized]
    public UM_TBM_Invite Invitation;
  
    /// <summary>
    /// Course starts at -1, so this is true only once a course index has been stored.
    /// </summary>
    public bool HasData()
    {
        return Course >= 0;
    }
    
    /// <summary>
    /// Reattaches a deserialized instance to its match: reuses existing player slots, creates
    /// missing ones and pairs each with GameScene.Players by the same index.
    /// </summary>
    public void InitFromData(UM_TBM_Match match)
    {
        Match = match;
        NumPlayers = match.Participants.Count;
        
        for(int i = 0; i < match.Participants.Count; ++i)
        {
            MatchPlayerData md = PlayerData[i];
            if(md == null)
            {
                md = new MatchPlayerData();
                PlayerData[i] = md;
            }
            
            md.Participant = match.Participants[i];
            md.Player = GameScene.Players[i];
            
            // With one participant the else branch never runs, so the opponent index stays 0, the
            // local index, until someone joins.
            if(match.LocalParticipant.Playerid == md.Participant.Playerid)
                _localPlayerIdx = i;
            else
                _opponentPlayerIdx = i;
        }
        _waitForOpponent = NumPlayers == 1;
        
        _currentHole = 1;
        _opponentsCurrentHole = 1;
        
        // The next hole is two past the last scored hole index; e.g. scores at indices 0 to 3 give
        // 5, and a gap does not stop a later score from counting.
        for(int i = 0; i < 9; ++i)
        {            
            if(PlayerData[_localPlayerIdx].Turns[i].Score > 0)
                _currentHole = i + 2;

            if(!_waitForOpponent && PlayerData[_opponentPlayerIdx].Turns[i].Score > 0)
                _opponentsCurrentHole = i + 2;
        }

        // Starts from the match's own turn flag, which UpdateLocalPlayerTurn may then clear.
        IsLocalPlayerTurn = Match.IsLocalPlayerTurn;
        UpdateLocalPlayerTurn();
    }

    /// <summary>
    /// Needs Participant and Player set, so it runs only after InitFromData or InitData.
    /// </summary>
    public void CopyIntoPlayerInfo()
    {
        for(int i = 0; i < Match.Participants.Count; ++i)
        {
            MatchPlayerData pd = PlayerData[i];
            pd.Player.Reset();
            pd.Player.TotalScore = 0;
            
            // NumHolesPlayed ends as the last scored hole number and TotalScore as the sum of
            // positive scores; e.g. 4, 5, 0 gives 2 holes and 9.
            for(int h = 0; h < 9; ++h)
            {
                int score = PlayerData[i].Turns[h].Score;
                pd.Player.ChampionshipScores[h] = score;
                if(score > 0)
                {
                    pd.Player.NumHolesPlayed = h + 1;
                    pd.Player.TotalScore += score;
                }
            }
            // The local player is shown with a localized label while the real display name is kept
            // in ActualPlayerName.
            pd.Player.PlayerName = (LocalPlayerIdx == i) ? Localization.Get("LOC_MultiplayerYou") : pd.Participant.DisplayName;
            pd.Player.ActualPlayerName = pd.Participant.DisplayName;
        }
    }
    
    /// <summary>
    /// Sets the global game flags for an online championship round, and when asked loads the scene
    /// of the course's first hole.
    /// </summary>
    public void PlayMatch(bool loadScene)
    {
        GameScene.CurrentPlayerIdx = Match.IsLocalPlayerTurn ? _localPlayerIdx : _opponentPlayerIdx;
        CopyIntoPlayerInfo();

        GameScene.InPassAndPlay = false;
        GameScene.InOnlineGame = true;
        GameScene.Instance.InChampionshipMode = true;
        
        CourseData course = Course < GameScene.Instance.GameData.Courses.Length ? GameScene.Instance.GameData.Courses[Course] : null;
        GameScene.NumPlayers = Match.Participants.Count;        
        if(loadScene)
            GameUI.Instance.LoadSceneWithFade(course.Holes[ 0 ].Scene, 0.0f);                        
    }
    
    /// <summary>
    /// Takes the local side's scores from its PlayerInfo into Turns, then repeats the next-hole
    /// count of InitFromData; the opponent side is read only from Turns.
    /// </summary>
    private void UpdateCurrentHoles()
    {
        // this is the next hole we should play
        _currentHole = 1; // reset it first, and we'll recalculate it
        _opponentsCurrentHole = 1;
        for(int i = 0; i < 9; ++i)
        {
            PlayerData[_localPlayerIdx].Turns[i].Score = PlayerData[_localPlayerIdx].Player.ChampionshipScores[i];
            if(PlayerData[_localPlayerIdx].Turns[i].Score > 0)
                _currentHole = i + 2;
                
            if(!WaitForOpponent && PlayerData[_opponentPlayerIdx].Turns[i].Score > 0)
                _opponentsCurrentHole = i + 2;
        }
    }
    
    /// <summary>
    /// Files the shot under GameScene.CurrentPlayerIdx and GameScene.HoleIndex and returns that
    /// same stored object, so events and samples added later go into the payload.
    /// </summary>
    public ShotData AddShot(Vector3 ballPos, Vector3 velocity, float strength, bool isRiskyShot, bool isPutting, int blockSurfaceIndex)
    {
        ShotData sd = new ShotData();

        sd.MakeShot(ballPos, velocity, strength, isRiskyShot, isPutting, blockSurfaceIndex);

        TurnData td = PlayerData[GameScene.CurrentPlayerIdx].Turns[GameScene.HoleIndex]; 

        td.Shots.Add(sd);
        
        return sd;
    }
    
    public void EndTurn()
    {
        for(int i = 0; i < 9; ++i)
        {
            // Scores are copied first so that the clearing below and UpdateCurrentHoles see this
            // turn's results.
            PlayerData[GameScene.CurrentPlayerIdx].Turns[i].Score = GameScene.Players[GameScene.CurrentPlayerIdx].ChampionshipScores[i];
            
            // Uses the next hole from before this turn; e.g. with _currentHole 5, indices 0 to 2
            // are cleared for slots 0 and 1 and only index 3 keeps its shots.
            if(i < _currentHole - 2)
            {
                PlayerData[0].Turns[i].Shots.Clear();
                if( !_waitForOpponent && PlayerData[1] != null)
                    PlayerData[1].Turns[i].Shots.Clear();
            }
            // Opponent shots are cleared, so the data sent carries only the local side's recent
            // shots. While the match waits for an opponent the only player is the local one.
            if(!_waitForOpponent)
                PlayerData[_opponentPlayerIdx].Turns[i].Shots.Clear();
        }
        // Must come after the score copy, since it reads the local PlayerInfo scores.
        UpdateCurrentHoles();
        
        LastTurnTime = DateTime.UtcNow; 
        // Serialized after the clearing and the timestamp so the payload carries both.
        byte[] data = ConvertToByteArray();
        
        // if I've caught up to the opponent, it's their turn
        // otherwise, it's my turn
        
        if(_currentHole > _opponentsCurrentHole)
        {            
            // Finds the current participant and moves one past it, wrapping to 0; e.g. current 1
            // of 2 becomes 2 and then 0. While waiting there is no wrap and null is passed
            // instead.
            int nextPlayer = -1;
            for(int i = 0; i < NumPlayers; ++i)
            {
                if(Match.CurrentParticipant.Playerid == Match.Participants[i].Playerid)
                    nextPlayer = i;
            }

            ++nextPlayer;
            if(nextPlayer >= Match.Participants.Count && !WaitForOpponent)
                nextPlayer = 0;

            // The local flag is cleared before the turn is handed over.
            IsLocalPlayerTurn = false;
            UpdateLocalPlayerTurn();

            Match.TakeTrun(data, WaitForOpponent ? null : Match.Participants[nextPlayer]);
        }
        else if(_currentHole == _opponentsCurrentHole && _currentHole == 10)
        {
            // we've both finished
            int localScore = 0;
            int oppScore = 0;
            // Hole 10 on both sides means all nine holes are scored; the lower total wins, e.g. 36
            // against 38 calls Win.
            for(int i = 0; i < 9; ++i)
            {
                localScore += PlayerData[_localPlayerIdx].Turns[i].Score;
                oppScore += PlayerData[_opponentPlayerIdx].Turns[i].Score;
            }
            
            if(localScore < oppScore)
                Match.Win(data);
            else if(localScore > oppScore)
                Match.Lose(data);
            else
                Match.Tie(data);
        }
        else
        {
            // we're caught up to the last player, but they haven't gone. end our turn
            IsLocalPlayerTurn = true;
            // The turn is handed back to the local participant, so the data is submitted while the
            // local player keeps playing.
            UpdateLocalPlayerTurn();
            
            Match.TakeTrun(data, Match.LocalParticipant);
        }
    }
    
    /// <summary>
    /// Serializes the whole object graph, skipping every NonSerialized field.
    /// </summary>
    public byte[] ConvertToByteArray()
    {
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        formatter.Serialize(stream, this);
        return stream.ToArray();
    }

    public void ConvertFromByteArray()
    {
    }
    
    /// <summary>
    /// Null or empty data starts a new match; a SerializationException, including one thrown by the
    /// binder, gives null, while other exceptions are not caught here.
    /// </summary>
    public static MatchData Load(UM_TBM_Match matchObj)
    {
        if(matchObj.Data != null && matchObj.Data.Length > 0)
        {
            Debug.Log("load data " + matchObj.Data.Length);
            MemoryStream memStream = new MemoryStream(); 
            BinaryFormatter binForm = new   BinaryFormatter();
            binForm.Binder = new MatchDataBinder();
            memStream.Write(matchObj.Data, 0, matchObj.Data.Length); 
            // Write leaves the position at the end, so the stream is rewound before reading.
            memStream.Seek(0, SeekOrigin.Begin); 
            try
            {
                var matchData = (MatchData)binForm.Deserialize(memStream);
                matchData.InitFromData(matchObj);
                memStream.Close();
                return matchData;
            } 
            catch (SerializationException serEx)
            {
                Debug.Log("Failed to serialize. Reason: " + serEx.Message);
                memStream.Close();
                return null;
            }
        }
        else
        {
            var matchData = new MatchData();
            matchData.Match = matchObj;
            matchData.InitData();
            return matchData;
        }
    }
    
    // only lets the match data types through when reading data received from other players
    private sealed class MatchDataBinder : SerializationBinder
    {
        private static readonly Type[] AllowedTypes = new Type[]
        {
            typeof(MatchData),
            typeof(MatchPlayerData),
            typeof(MatchPlayerData[]),
            typeof(TurnData),
            typeof(TurnData[]),
            typeof(ShotData),
            typeof(ShotData[]),
            typeof(ShotTimeData),
            typeof(ShotTimeData[]),
            typeof(InternalVector3),
            typeof(InternalVector3[]),
            typeof(List<ShotData>),
            typeof(List<ShotTimeData>),
            typeof(DateTime),
            typeof(string)
        };

        /// <summary>
        /// Accepts a type only on an exact full-name match, and for types from this assembly also
        /// requires the sender's assembly name to match; any other type stops deserialization with
        /// a SerializationException.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            string localAssembly = typeof(MatchData).Assembly.GetName().Name;
            // Keeps only the simple assembly name, dropping everything after the first comma.
            string asm = assemblyName == null ? string.Empty : assemblyName.Split(',')[0].Trim();
            string name = typeName ?? string.Empty;

            foreach(Type t in AllowedTypes)
            {
                if(t.FullName != name)
                    continue;
                if(t.Assembly == typeof(MatchData).Assembly && asm != localAssembly)
                    continue;
                return t;
            }

            throw new SerializationException("Unexpected type in match data: " + name);
        }
    }
    
    /// <summary>
    /// Sets up a new match; a fresh instance has only null slots, so each gets a new record bound
    /// to its participant and player.
    /// </summary>
    public void InitData()
    {
        Version = GameScene.Instance.GameData.BuildNumber;
        NumPlayers = Match.Participants.Count;
        
        for(int i = 0; i < NumPlayers; ++i)
        {
            MatchPlayerData md = PlayerData[i];
            if(md == null)
            {
                md = new MatchPlayerData();
                PlayerData[i] = md;
                md.Participant = Match.Participants[i];
                md.Player = GameScene.Players[i];
            }
            
            if(Match.LocalParticipant.Playerid == md.Participant.Playerid)
                _localPlayerIdx = i;
            else
                _opponentPlayerIdx = i;
        }
        LastTurnTime = DateTime.UtcNow;
        IsLocalPlayerTurn = Match.IsLocalPlayerTurn;
        _waitForOpponent = NumPlayers == 1;
        UpdateLocalPlayerTurn();
    }
    
    /// <summary>
    /// Can only clear the flag, never set it: a local side with more scored holes than the opponent
    /// loses the turn, e.g. 3 against 2. While waiting both indices point at the same player, so
    /// the counts are equal and the flag stays.
    /// </summary>
    private void UpdateLocalPlayerTurn()
    {
        // if we've played more holes than the opponent, it's not local
        // if we've played the same or less, it stays local
        if(IsLocalPlayerTurn)
        {
            int localHolesScored = 0;
            int opponentHolesScored = 0;
            for(int i = 0; i < 9; ++i)
            {
                if(PlayerData[_localPlayerIdx].Turns[i].Score > 0)
                    ++localHolesScored;
                    
                if(PlayerData[_opponentPlayerIdx].Turns[i].Score > 0)
                    ++opponentHolesScored;
            }
            
            if(localHolesScored <= opponentHolesScored)                
                return;
            Debug.Log("should be local but data says no");
        }
        
        IsLocalPlayerTurn = false;
    }
}
