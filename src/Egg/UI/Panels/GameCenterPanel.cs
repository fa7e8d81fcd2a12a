/*
 * Game-service menu panel: Init activates the leaderboard, achievement and invite buttons and
 * wires each to a GameServerManager call, while the close button hides the panel.
 */
using DG.Tweening;
using Egg.Messages;
using Egg.UI.Buttons;
using UnityEngine;

namespace Egg.UI.Panels
{
    public class GameCenterPanel : BasePanel
    {
        public BasicButton btnLeaderboards;
        public BasicButton btnAchievements;
        public BasicButton btnInviteFriends;
        public BasicButton btnClose;

        public override void Init()
        {
            base.Init();

            // These three buttons are forced active on each Init, regardless of their state in the
            // scene.
            btnLeaderboards.gameObject.SetActive(true);
            btnAchievements.gameObject.SetActive(true);
            btnInviteFriends.gameObject.SetActive(true);

            btnLeaderboards.OnClickDelayed += OnClickLeaderboardsHandler;
            btnAchievements.OnClickDelayed += OnClickAchievementsHandler;
            btnInviteFriends.OnClickDelayed += OnClickInviteFriendsHandler;

            btnClose.OnClickDelayed += OnClickCloseHandler;
        }

        private void OnClickLeaderboardsHandler(BasicButton btn)
        {
            // An empty string is passed as the leaderboard argument.
            Managers.GameServerManager.ShowLeaderboard(string.Empty);
        }

        private void OnClickAchievementsHandler(BasicButton btn)
        {
            Managers.GameServerManager.ShowAchievements();
        }

        private void OnClickInviteFriendsHandler(BasicButton btn)
        {
            Managers.GameServerManager.InviteFriends();
        }

        private void OnClickCloseHandler(BasicButton btn)
        {
            // Calls the BasePanel hide with its default delay and no callback.
            Hide();
        }
    }
}
