// Stand-in for Stan's Assets Ultimate Mobile and iOS Native: sign-in, leaderboards and achievements kept in memory, and result types (no network).
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Pattern;
using UnityEngine;

public enum UM_ConnectionState { UNDEFINED, CONNECTING, CONNECTED, DISCONNECTED }

public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;
    public static event Action OnPlayerDisconnected;
    public static event Action<UM_LeaderboardResult> ActionScoreSubmitted;

    private readonly Dictionary<string, UM_Leaderboard> leaderboards = new Dictionary<string, UM_Leaderboard>();
    private readonly HashSet<string> achievements = new HashSet<string>();

    static UM_GameServiceManager() { Engine.OnReset += () => { OnPlayerConnected = OnPlayerDisconnected = null; ActionScoreSubmitted = null; }; }

    public UM_ConnectionState ConnectionState { get; private set; }
    public bool IsConnected { get { return ConnectionState == UM_ConnectionState.CONNECTED; } }

    /// <summary>Signs the player in; the answer arrives on the next frame.</summary>
    public void Connect()
    {
        if (ConnectionState == UM_ConnectionState.CONNECTED || ConnectionState == UM_ConnectionState.CONNECTING) return;
        Debug.Log("UM_GameServiceManager: connecting");
        ConnectionState = UM_ConnectionState.CONNECTING;
        // Sign-in always succeeds one frame later, with no account prompt or network call. On
        // every platform it is also reported as a Google Play connection with code 0.
        NextFrame.Post(() =>
        {
            if (ConnectionState != UM_ConnectionState.CONNECTING) return;
            ConnectionState = UM_ConnectionState.CONNECTED;
            Debug.Log("UM_GameServiceManager: player connected");
            GooglePlayConnection.Report(new GooglePlayConnectionResult(0));
            OnPlayerConnected?.Invoke();
        });
    }

    public void Disconnect()
    {
        if (ConnectionState != UM_ConnectionState.CONNECTED && ConnectionState != UM_ConnectionState.CONNECTING) return;
        ConnectionState = UM_ConnectionState.DISCONNECTED;
        Debug.Log("UM_GameServiceManager: player disconnected");
        OnPlayerDisconnected?.Invoke();
    }

    public UM_Leaderboard GetLeaderboard(string id)
    {
        UM_Leaderboard board;
        if (!leaderboards.TryGetValue(id, out board)) leaderboards[id] = board = new UM_Leaderboard(id);
        return board;
    }

    /// <summary>Takes the score while signed in; ActionScoreSubmitted reports the outcome on the next frame.</summary>
    public void SubmitScore(UM_Leaderboard leaderboard, long score)
    {
        bool ok = IsConnected;
        Debug.Log("UM_GameServiceManager: submit score " + score + " to " + leaderboard.Id + (ok ? "" : " refused, not signed in"));
        var result = new UM_LeaderboardResult(leaderboard, ok ? null : new Error(2, "Player is not signed in"));
        NextFrame.Post(() => ActionScoreSubmitted?.Invoke(result));
    }

    public void UnlockAchievement(string id)
    {
        if (!IsConnected) { Debug.Log("UM_GameServiceManager: achievement " + id + " not unlocked, not signed in"); return; }
        // Unlocks are kept only in this in-memory set and raise no event or report.
        if (achievements.Add(id)) Debug.Log("UM_GameServiceManager: achievement " + id + " unlocked");
    }

    public void ShowLeaderBoardsUI() { Open("leaderboards"); }
    public void ShowLeaderBoardUI(string id) { Open("leaderboard:" + id); }
    public void ShowAchievementsUI() { Open("achievements"); }

    /// <summary>
    /// This only logs the view's name, where the real service opens a native leaderboard or
    /// achievements screen.
    /// </summary>
    private void Open(string view)
    {
        Debug.Log("UM_GameServiceManager: show " + view);
    }
}

public class UM_Leaderboard
{
    public UM_Leaderboard(string id) { Id = IOSId = id; }

    public string Id { get; private set; }
    public string IOSId { get; private set; }
}

public class UM_LeaderboardResult
{
    public UM_LeaderboardResult(UM_Leaderboard leaderboard, Error error) { Leaderboard = leaderboard; Error = error; }

    public UM_Leaderboard Leaderboard { get; private set; }
    public Error Error { get; private set; }
    public bool IsSucceeded { get { return Error == null; } }
}

public class ISN_Result
{
    public Error Error { get; private set; }
    public bool IsSucceeded { get { return Error == null; } }
}

namespace SA.Common.Models
{
    public class Error
    {
        public Error(int code, string description) { Code = code; Description = description; }

        public int Code { get; private set; }
        public string Description { get; private set; }
        public override string ToString() { return Code + ": " + Description; }
    }
}
