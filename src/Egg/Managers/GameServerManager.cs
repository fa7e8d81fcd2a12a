/*
 * Wraps the platform game service (sign-in, leaderboards, achievements) and a backend HTTP
 * endpoint. Init restores a persisted opt-out flag and subscribes to service events; while that
 * flag is set, automatic connects, score submissions and achievement unlocks are skipped. Requests
 * made while signed out record what to show and call Connect, and OnPlayerConnected replays them
 * and starts backend authentication. Backend calls run as coroutines that wait for a connection
 * and a session id, then post with page and session headers, re-authenticating on a 401 code. Game
 * ids map to service ids by adding a fixed prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SollaVik;
using Egg.Messages;
using SimpleJSON;
using SA.Pattern;

namespace Egg.Managers
{

    public static class GameServerManager
    {

        /// <summary>
        /// Every backend request goes to this one endpoint; the page name travels in the p header
        /// rather than the path.
        /// </summary>
        private const string BACKEND = "http://api.backend.example";
        private const string ID_PREFIX = "eggggg.";
        /// <summary>
        /// Both waits in BackendRoutine share this limit, measured in real time from the start of
        /// the routine.
        /// </summary>
        private const int backendTimeout = 300; //seconds

        private static bool showAchievementsAfterInit;
        private static bool showLeaderboardAfterInit;
        private static string showLeaderboardID = string.Empty;
        private static string sessionID = string.Empty;
        /// <summary>
        /// Mirrors the PlayerDisconnected PlayerPrefs key. While true, scores and achievements are
        /// not sent and Init does not connect.
        /// </summary>
        private static bool didDisconnect;
        private static bool _isLicensed = true;
        /// <summary>
        /// While set, HideLoadingIndicator leaves the activity indicator running.
        /// </summary>
        public static bool isPreloadingGame;

        public static bool IsConnectedToGameServices
        {
            get { return UM_GameServiceManager.Instance.IsConnected; }
        }

        public static bool IsLisenced
        {
            get { return _isLicensed; }
        }

        public static void ShowLeaderboard(string leaderboard = "")
        {
            // The signed-out branch converts the id back before storing it, so the replayed call
            // after connecting adds the prefix exactly once.
            leaderboard = GameToServiceID(leaderboard);
            D.Log("Starting leaderboard window");

            if (!IsConnectedToGameServices)
            {
                D.Log("Not signed in, will try init");
                HideLoadingIndicator();
                showLeaderboardAfterInit = true;
                showLeaderboardID = ServiceToGameID(leaderboard);
                Connect();
                return;
            }

            // An empty id, which is the default argument, opens the list of all leaderboards.
            if (leaderboard == string.Empty)
            {
                D.Log("Show global highscore");
                UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
                return;
            }

            UM_Leaderboard board = UM_GameServiceManager.Instance.GetLeaderboard(leaderboard);

            if (board != null)
            {
                D.Log("Show highscore for level " + leaderboard);
                UM_GameServiceManager.Instance.ShowLeaderBoardUI(leaderboard);
            }
            else
            {
                D.Err("Trying to show leaderboards for non existing leaderboard " + leaderboard + ", falling back to global leaderboard");
                UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
            }
        }

        public static void SubmitHighscore(float score, string leaderboard)
        {
            leaderboard = GameToServiceID(leaderboard);

            // With the opt-out saved, the score is dropped rather than queued.
            if (didDisconnect)
            {
                D.Log("Will not submit score, because player is not connected");
                return;
            }

            if (!IsConnectedToGameServices)
            {
                D.Log("Trying to submit score, but needs to sign in first");
                // Only sign-in is started here; this score is not resubmitted after connecting.
                Connect();
                return;
            }

            D.Log("Is reporting score " + score + " for level " + leaderboard);
            UM_Leaderboard board = UM_GameServiceManager.Instance.GetLeaderboard(leaderboard);

            if (board != null)
            {
                // Scores are sent in thousandths, floored: 12.3456 becomes 12345.6 and then 12345.
                long s = System.Convert.ToInt64((int)Mathf.Floor(score * 1000));
                D.Log("Will send formatted score: " + s);
                UM_GameServiceManager.Instance.SubmitScore(board, s);
            }
            else
            {
                D.LogError("No leaderboard is registered for " + leaderboard);
            }
        }

        public static void GiveAchievement(string id)
        {
            if (didDisconnect)
            {
                D.Log("Will not submit score, because player is not connected");
                return;
            }

            // Unlike leaderboards, being signed out does not start a connect here.
            if (!IsConnectedToGameServices)
            {
                return;
            }

            UM_GameServiceManager.Instance.UnlockAchievement(GameToServiceID(id));
        }

        public static void ShowAchievements()
        {
            if (!IsConnectedToGameServices)
            {
                HideLoadingIndicator();
                showAchievementsAfterInit = true;
                Connect();
                return;
            }

            UM_GameServiceManager.Instance.ShowAchievementsUI();
        }

        public static void Init()
        {
            // A missing key or any value other than 1 leaves didDisconnect false, so the service
            // connects automatically.
            if (PlayerPrefs.HasKey("PlayerDisconnected"))
            {
                if (PlayerPrefs.GetInt("PlayerDisconnected") == 1)
                {
                    didDisconnect = true;
                }
            }

            D.Log("INITIALIZING GAME CENTER");

            // Each call adds these handlers again, so the subscriptions depend on Init running
            // once.
            UM_GameServiceManager.ActionScoreSubmitted += OnScoreSubmitted;
            AN_LicenseManager.OnLicenseRequestResult += LicenseRequestResult;
            UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
            GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

            if (!didDisconnect)
            {
                UM_GameServiceManager.Instance.Connect();
            }
        }

        private static void LicenseRequestResult(AN_LicenseRequestResult result)
        {
            // Only a don't-allow result clears the flag. It starts out true and any other status
            // leaves it unchanged.
            if (result.Status == AN_LicenseStatusCode.RESULT_DONTALLOW)
            {
                _isLicensed = false;
            }
        }

        private static void ActionConnectionResultReceived(GooglePlayConnectionResult result)
        {
            if (result.IsSuccess)
            {
                D.Log("Connected!");
            }
            else
            {
                D.Log("Cnnection failed with code: " + result.code.ToString());
            }
        }

        public static void Connect()
        {
            if(IsConnectedToGameServices)
            {
                return;
            }
          
            ActivateGameCenter();
        }

        public static void Disconnect()
        {
            // The opt-out is persisted before disconnecting, so it is already saved when the
            // disconnect event arrives.
            SavePlayerDisconnect();
            UM_GameServiceManager.Instance.Disconnect();
        }

        public static void SavePlayerDisconnect()
        {
            didDisconnect = true;
            PlayerPrefs.SetInt("PlayerDisconnected", 1);
            PlayerPrefs.Save();
        }

        public static void SavePlayerConnect()
        {
            didDisconnect = false;
            PlayerPrefs.SetInt("PlayerDisconnected", 0);
            PlayerPrefs.Save();
        }

        public static void InviteFriends()
        {
            D.Log("TODO: NEED TO IMPLEMENT INVITING OF FRIENDS ON iOS");
        }

        public static void AskForReview()
        {
            // Choosing Rated or Declined sets this key and stops the popup for good; Remind
            // schedules the next one instead.
            if (PlayerPrefs.HasKey("StopShowingRatePopups"))
            {
                return;
            }

            if (PlayerPrefs.HasKey("NextRatePopup"))
            {
                // NextRatePopup holds seconds since the Unix epoch, and the popup is skipped while
                // that time is still in the future.
                if (PlayerPrefs.GetFloat("NextRatePopup") > UnixTimeNow())
                {
                    return;
                }
            }

            MobileNativeRateUs r = new MobileNativeRateUs("Enjoying the game?", "Please rate to support future updates!", "Yes", "Later", "No");
            r.SetAndroidAppUrl("https://play.google.com/store/apps/details?id=no.sollavik.eggggg");
            r.OnComplete += OnRatePopUpClose;
            r.Start();
        }

        private static void OnRatePopUpClose(MNDialogResult result)
        {
            switch (result)
            {
                case MNDialogResult.RATED:
                    D.Log("Rate Option picked");
                    PlayerPrefs.SetInt("StopShowingRatePopups", 1);
                    GoogleAnalytics.Client.SendEventHit("RatePopup", "Rate", string.Empty, -1, false);
                    break;
                case MNDialogResult.REMIND:
                    D.Log("Remind Option picked");
                    GoogleAnalytics.Client.SendEventHit("RatePopup", "Remind", string.Empty, -1, false);
                    // Remind postpones the popup by 10000 seconds, about 2.8 hours.
                    PlayerPrefs.SetFloat("NextRatePopup", UnixTimeNow() + 10000);
                    PlayerPrefs.Save();
                    break;
                case MNDialogResult.DECLINED:
                    GoogleAnalytics.Client.SendEventHit("RatePopup", "Declined", string.Empty, -1, false);
                    PlayerPrefs.SetInt("StopShowingRatePopups", 1);
                    PlayerPrefs.Save();
                    D.Log("Declined Option picked");
                    break;
            }
        }

        private static void ActivateGameCenter()
        {
            D.Log("Activating game center");
            ShowLoadingIndicator();
            UM_GameServiceManager.Instance.Connect();
        }

        public static float UnixTimeNow()
        {
            // Between 2^30 and 2^31 seconds a float can only represent multiples of 128, so this
            // time is coarse but close enough for the reminder delay.
            return (float)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        //--------------------------------------
        //  EVENTS
        //--------------------------------------

        private static void OnAuthFinished(ISN_Result res)
        {
            HideLoadingIndicator();

            if (res.IsSucceeded)
            {
                D.Log("Succeeded connecting to GameKit");
            }
            else
            {
                D.Err("Failed connecting to GameKit");

                if (res.Error != null)
                {
                    D.Log(res.Error.Code + " : " + res.Error.Description);
                }

                // A failed sign-in is handled as a disconnect, which persists the opt-out so Init
                // will not connect automatically next launch.
                OnPlayerDisconnected();
            }
        }

        private static void OnPlayerDisconnected()
        {
            D.Log("DISCONNECTED GAMECENTER");
            SavePlayerDisconnect();
            HideLoadingIndicator();
            Messenger.Dispatch(new NDisconnectedGameService());
        }

        private static void OnGameCenterViewDismissed()
        {
            HideLoadingIndicator();
        }

        /// <summary>
        /// Replays a request that was deferred while signed out. A pending achievements view wins,
        /// and a pending leaderboard stays flagged until a later connect.
        /// </summary>
        private static void OnPlayerConnected()
        {
            SavePlayerConnect();
            HideLoadingIndicator();
                
            if (IsConnectedToGameServices)
            {
                D.Log("PLAYER CONNECTED TO GAMECENTER");
                HideLoadingIndicator();
                // Every connect starts a new backend session, and BackendRoutine waits for the
                // resulting session id.
                StartAuth();

                if (showAchievementsAfterInit)
                {
                    showAchievementsAfterInit = false;
                    ShowAchievements();
                }
                else if (showLeaderboardAfterInit)
                {
                    showLeaderboardAfterInit = false;
                    ShowLeaderboard(showLeaderboardID);
                    showLeaderboardID = string.Empty;
                }

                Messenger.Dispatch(new NConnectedGameService());
            }
        }

        //--------------------------------------
        //  PRIVATE METHODS
        //--------------------------------------

        private static void ShowLoadingIndicator()
        {
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
            Handheld.StartActivityIndicator();
            // The indicator is hidden after 3 seconds, even if the connect is still pending.
            CoroutineHelper.instance.StartCoroutine(IndicatorTimeout());
        }

        private static void HideLoadingIndicator()
        {
            if (!isPreloadingGame)
            {
                Handheld.StopActivityIndicator();
            }
        }

        private static IEnumerator IndicatorTimeout()
        {
            yield return new WaitForSeconds(3);
            HideLoadingIndicator();
        }

        private static void OnScoreSubmitted(UM_LeaderboardResult result)
        {
            // The || short-circuits, so Error is read only for a failed submission, and error code
            // 4 is reported the same way as success.
            if (result.IsSucceeded || result.Error.Code == 4)
            {
                // The service id is mapped back to the level id before listeners are notified.
                D.Log("Successfully submitted score, will notify with id " + ServiceToGameID(result.Leaderboard.IOSId));
                Messenger.Dispatch(new NScoreSubmittedSuccessfully() { levelID = ServiceToGameID(result.Leaderboard.IOSId) });
            }
            else
            {
                D.LogError("Failed submitting score to " + result.Leaderboard.IOSId + " " + result.Error.Code + ":" + result.Error.Description);
            }
        }

        private static string GameToServiceID(string levelID)
        {
            // An empty id stays empty so that it still means the global leaderboard.
            if (levelID == string.Empty)
            {
                return levelID;
            }

            return ID_PREFIX + levelID;
        }

        private static string ServiceToGameID(string gameCenterID)
        {
            // Replace removes the prefix wherever it appears in the id, not only at the start.
            return gameCenterID.Replace(ID_PREFIX, string.Empty);
        }

        private static void ActionServerAuthCodeLoaded(GooglePlayResult result, string raw)
        {
        }

        private static void ActionOAuthTokenLoaded(string token)
        {
        }

        private static IEnumerator AuthRoutine(WWW request)
        {
            yield return request;

            if (!String.IsNullOrEmpty(request.error))
            {
                D.LogError("auth ::: " + request.error + " " + request.text);
            }

            // A failed request may leave an empty body, which parses to null.
            JSONNode response = JSON.Parse(request.text) ?? new JSONClass();

            // A non-200 code is only logged, and a sid in the same response is still stored.
            if (response["code"].AsInt != 200)
            {
                D.LogError("Did not manage to authenticate. " + request.text);
            }

            if (response["sid"] != null)
            {
                sessionID = response["sid"].Value;
            }
        }

        public static string UniqueID()
        {
            // This epoch is eight hours past the Unix epoch. The id joins three hex parts with
            // dashes: those seconds, Time.time in microseconds, and a random number below
            // 1000000000 (255 would appear as FF).
            System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
            double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
            System.Random r = new System.Random();
            return string.Format("{0:X}", Convert.ToInt32(timestamp)) + "-" + string.Format("{0:X}", Convert.ToInt64(Time.time * 1000000)) + "-" + string.Format("{0:X}", r.Next(1000000000));
        }

        public static void BackendCall(string page, WWWForm form, Action<JSONNode> response = null)
        {
            BackendCall(page, form.headers, form.data, response);
        }

        public static void BackendCall(string page, Dictionary<string, string> headers, byte[] rawData, Action<JSONNode> response = null)
        {
            CoroutineHelper.instance.StartCoroutine(BackendRoutine(page, headers, rawData, response));
        }

        private static void StartAuth()
        {
            // Posts UniqueID as the body with only the p header set to auth; AuthRoutine stores
            // the sid it returns.
            CoroutineHelper.instance.StartCoroutine(AuthRoutine(new WWW(BACKEND, System.Text.Encoding.UTF8.GetBytes(UniqueID()), new Dictionary<string, string> { { "p", "auth" } })));
        }

        public static IEnumerator BackendRoutine(
                                     string page,
                                     Dictionary<string, string> headers = null,
                                     byte[] rawData = null,
                                     Action<JSONNode> response = null)
        {
            float startTime = Time.realtimeSinceStartup;

            // With the opt-out saved and no live connection, the routine ends at once and the
            // callback is never invoked.
            if (!IsConnectedToGameServices && didDisconnect)
            {
                yield break;
            }

            if (!IsConnectedToGameServices)
                UM_GameServiceManager.Instance.Connect();

            // Polls once per frame; on timeout the routine ends without invoking the callback.
            while (!IsConnectedToGameServices)
            {
                if (Time.realtimeSinceStartup - startTime > backendTimeout)
                {
                    yield break;
                }

                yield return null;
            }

            if (sessionID == string.Empty && IsConnectedToGameServices)
            {
                // Waits for AuthRoutine to fill sessionID, and ends the routine if the connection
                // is lost or the limit passes.
                while (IsConnectedToGameServices && sessionID == string.Empty)
                {
                    if (Time.realtimeSinceStartup - startTime > backendTimeout)
                    {
                        yield break;
                    }

                    yield return null;
                }

                if (!IsConnectedToGameServices || sessionID == string.Empty)
                {
                    yield break;
                }
            }

            {
                // The caller's dictionary is changed in place and gains the p and SessionID
                // entries.
                if (headers == null)
                {
                    headers = new Dictionary<string, string>();
                }

                headers["p"] = page;
                headers["SessionID"] = sessionID;

                WWW request = new WWW(BACKEND, rawData, headers);

                yield return request;

                // An error is only logged; the body is still parsed and handed to the callback.
                if (!string.IsNullOrEmpty(request.error))
                {
                    D.LogError("backend error:::" + request.error + " " + request.text);
                }
                else
                {
                    D.Log(request.text);
                }

                // A failed request may leave an empty body, which parses to null; the callback then
                // gets an empty node.
                JSONNode node = JSON.Parse(request.text) ?? new JSONClass();

                // The callback still receives this 401 node, and the request itself is not
                // retried.
                if (node["code"].AsInt == 401)
                {
                    sessionID = string.Empty; // Forces a new session key before the next call
                    StartAuth();
                }

                if (response != null)
                {
                    response(node);
                }
            }
        }

        /// <summary>
        /// Builds one buffer with no separators: UTF-8 player id, UTF-8 bundle id, the timestamp as
        /// 8 big-endian bytes, then the base64-decoded salt.
        /// </summary>
        private static byte[] ConcatSignature(string playerId, string bundleId, ulong timestamp, string salt)
        {
            List<byte> payload = new List<byte>();
            payload.AddRange(System.Text.Encoding.UTF8.GetBytes(playerId));
            payload.AddRange(System.Text.Encoding.UTF8.GetBytes(bundleId));
            payload.AddRange(ToBigEndian(timestamp));
            payload.AddRange(System.Convert.FromBase64String(salt));
            return payload.ToArray();
        }

        /// <summary>
        /// Writes the lowest byte last, so 0x0102 becomes 00 00 00 00 00 00 01 02.
        /// </summary>
        private static byte[] ToBigEndian(ulong value)
        {
            byte[] b = new byte[8];

            for (int i = 0; i < 8; i++)
            {
                b[7 - i] = (byte)(value & 0xff);
                value >>= 8;
            }

            return b;
        }

    }
}
