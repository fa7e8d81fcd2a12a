/*
 * A panel that, once Init has run, routes each of its four buttons' delayed-click events to a
 * handler. Sign-in toggles on the current connection state, two buttons open GameServerManager
 * screens, and close hides the panel.
 */
using Egg.Managers;
using Egg.UI.Buttons;

namespace Egg.UI.Panels
{
    /// <summary>
    /// The Play Services panel: sign in or out, leaderboards and achievements.
    /// </summary>
    public class PlayServicesPanel : BasePanel
    {
        public BasicButton btnSignInOut;
        public BasicButton btnLeaderboards;
        public BasicButton btnAchievements;
        public BasicButton btnClose;

        public override void Init()
        {
            // The base Init runs first and then the handlers are added. Each call to Init adds
            // them again, so a second call would make every click run its handler twice.
            base.Init();

            btnSignInOut.OnClickDelayed += OnClickSignInOutHandler;
            btnLeaderboards.OnClickDelayed += OnClickLeaderboardsHandler;
            btnAchievements.OnClickDelayed += OnClickAchievementsHandler;
            btnClose.OnClickDelayed += OnClickCloseHandler;
        }

        private void OnClickSignInOutHandler(BasicButton btn)
        {
            if (GameServerManager.IsConnectedToGameServices)
                GameServerManager.Disconnect();
            else
                GameServerManager.Connect();
        }

        private void OnClickLeaderboardsHandler(BasicButton btn)
        {
            GameServerManager.ShowLeaderboard(string.Empty);
        }

        private void OnClickAchievementsHandler(BasicButton btn)
        {
            GameServerManager.ShowAchievements();
        }

        private void OnClickCloseHandler(BasicButton btn)
        {
            Hide();
        }
    }
}
