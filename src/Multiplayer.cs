/*
 * Keeps a static list of matches in step with TBM.Matchmaker events. Init must run first so the
 * handlers are subscribed. LoadMatches starts a list load, and its handler rebuilds Matches from
 * the invitations and then the loaded matches before raising OnMatchDataLoaded. A match-found
 * result becomes CurrentMatch, using an entry already in Matches, else MatchData.Load, else a
 * fresh initialised MatchData. Accepting an invite records its id in MatchIdToAutoPlay, removes it
 * locally and reloads; declining removes it and raises the loaded event at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class Multiplayer {
    public delegate void OnMatchDataLoadedDelegate();
    public static OnMatchDataLoadedDelegate OnMatchDataLoaded;

    public delegate void OnMatchDataFoundDelegate(MatchData match);
    public static OnMatchDataFoundDelegate OnMatchFound;
            
    public delegate void OnMatchDataBeginUpdatingDelegate();
    public static OnMatchDataBeginUpdatingDelegate OnMatchDataBeginUpdating;

    /// <summary>
    /// Rebuilt on each list-load result, with invitation entries first and then matches.
    /// </summary>
    public static List<MatchData> Matches = new List<MatchData>();
    public static MatchData CurrentMatch = null;
    
    private static string _matchIdToAutoPlay;

    public static string MatchIdToAutoPlay {
        get {
            return _matchIdToAutoPlay;
        }
    }

    public static void Init() {
        TBM.Matchmaker.MatchesListLoadedEvent += HandleActionMatchesInfoLoaded;
        TBM.Matchmaker.InvitationAccepted += OnInviteAccepted;
        TBM.Matchmaker.MatchUpdatedEvent += HandleMatchUpdatedEvent;
        TBM.Matchmaker.MatchFoundEvent += HandleActionMatchFound;
    }

    public static void LoadMatches() {
        TBM.Matchmaker.LoadMatchesInfo();
    }

    public static void UpdateMatch(MatchData match) {
        TBM.Matchmaker.LoadMatch(match.Match.Id);
    }

    public static void StartRandomMatch() {
        TBM.Matchmaker.FindMatch(2, 2, null);
    }

    public static void StartMatch() {
        GooglePlayTBM.Instance.StartSelectOpponentsView(1, 1, true);
    }

    private static void HandleActionMatchFound(UM_TBM_MatchResult res) {
        if (res.IsSucceeded) {
            MatchData loadedMatch = null;
            // The loop does not break, so if several entries hold the same match, the last one is
            // used.
            for (var v = 0; v < Matches.Count; v++) {
                if (Matches[v].Match == res.Match) {
                    loadedMatch = Matches[v];
                }
            }
            if (loadedMatch == null) {
                loadedMatch = MatchData.Load(res.Match);
            }
            // MatchData.Load can give null (the list handler treats that as an empty match), so a
            // new entry is built and initialised instead.
            if (loadedMatch == null) {
                loadedMatch = new MatchData();
                loadedMatch.Match = res.Match;
                loadedMatch.InitData();
            }
            CurrentMatch = loadedMatch;
            if (OnMatchFound != null)
                OnMatchFound(loadedMatch);
        }
    }

    public static void PlayMatch(MatchData match, bool loadScene = false) {
        CurrentMatch = match;
        CurrentMatch.PlayMatch(loadScene);
    }

    static void HandleMatchUpdatedEvent(UM_TBM_MatchResult res) {
        // Only results with non-empty data are reloaded, and only entries already in Matches are
        // replaced; nothing new is added here.
        if (res.IsSucceeded && res.Match.Data != null && res.Match.Data.Length > 0) {
            MatchData loadedMatch = MatchData.Load(res.Match);
            for (var v = 0; v < Matches.Count; v++) {
                if (Matches[v].Match == res.Match) {
                    Matches[v] = loadedMatch;
                }
            }
        }
    }

    static void HandleActionMatchesInfoLoaded(UM_TBM_MatchesLoadResult res) {
        // The list is cleared before the success check, so a failed load leaves Matches empty but
        // still raises OnMatchDataLoaded.
        Matches.Clear();
        if (res.IsSucceeded) {
            foreach(var iterMatch in res.Matches) {
                Debug.Log(iterMatch.Id);
            }
            for (var v = 0; v < res.Invitations.Count; v++) {
                MatchData invitation = new MatchData();
                invitation.IsInvitation = true;
                invitation.Invitation = res.Invitations[v];
                // An invitation's creation time stands in as its last turn time.
                invitation.LastTurnTime = invitation.Invitation.CreationTimestamp;
                Matches.Add(invitation);
            }
            for (var v = 0; v < res.Matches.Count; v++) {
                MatchData mp = MatchData.Load(res.Matches[v]);
                if (mp == null) // match was empty!
                    continue;
                Matches.Add(mp);
            }
        }
        if (OnMatchDataLoaded != null)
            OnMatchDataLoaded();
        // The id is cleared after the event fires, so OnMatchDataLoaded handlers can still read
        // the id that AcceptInvite set.
        _matchIdToAutoPlay = string.Empty;
    }

    public static void AcceptInvite(MatchData match) {
        // Set before the reload so that the next OnMatchDataLoaded callback can see which match to
        // play.
        _matchIdToAutoPlay = match.Invitation.Id;
        TBM.Matchmaker.AcceptInvite(match.Invitation);
        Matches.Remove(match);
        // Listeners are told an update has begun; OnMatchDataLoaded follows when the reload result
        // arrives.
        if (OnMatchDataBeginUpdating != null)
            OnMatchDataBeginUpdating();
        LoadMatches();
    }

    public static void CancelInvite(MatchData match) {
        TBM.Matchmaker.DeclineInvite(match.Invitation);
        Matches.Remove(match);
        if (OnMatchDataBeginUpdating != null)
            OnMatchDataBeginUpdating();
        // Declining does not reload, because the local list already reflects the removal.
        if (OnMatchDataLoaded != null)
            OnMatchDataLoaded();
    }

    /// <summary>
    /// Subscribed in Init, but the handler has no body.
    /// </summary>
    static void OnInviteAccepted(UM_TBM_MatchResult res) {
    }
}
