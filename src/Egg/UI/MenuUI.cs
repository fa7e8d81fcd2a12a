/*
 * Sets up the main menu buttons and opens the matching panel through UIController when one is
 * clicked. Init hides the menu's own GameObject, then initialises, rewires and shows each button
 * whose own GameObject is active; inactive buttons are left alone. The trailer button mutes audio
 * and opens a web page, and Update then waits for a click at least two seconds later to restore
 * the audio snapshot.
 */
using Egg.UI.Buttons;
using UnityEngine;
using Egg.UI.Panels;

namespace Egg.UI
{
    public class MenuUI : MonoBehaviour
    {
        public BasicButton btnSettings;
        public BasicButton btnGameCenter;        
        public BasicButton btnPlayServices;
        public BasicButton btnInfo;
        public BasicButton btnTrailer;

        /// <summary>
        /// Holds the time of the trailer click, or -1 when audio is not muted; Update only acts
        /// while it is non-negative.
        /// </summary>
        private float _mutedTime = -1;

        public void Init()
        {
            gameObject.SetActive(false);

            // setup buttons
            if (btnSettings.gameObject.activeSelf)
            {
                btnSettings.Initialise();
                // Clearing the delegate before adding the handler keeps repeated Init calls from
                // stacking handlers.
                btnSettings.OnClickDelayed = null;
                btnSettings.OnClickDelayed += OnClickSettingsHandler;
                btnSettings.Show();
            }

            if (btnGameCenter.gameObject.activeSelf)
            {
                btnGameCenter.Initialise();
                btnGameCenter.OnClickDelayed = null;
                btnGameCenter.OnClickDelayed += OnClickGameCenterHandler;
                btnGameCenter.Show();
            }

            if (btnPlayServices.gameObject.activeSelf)
            {
                btnPlayServices.Initialise();
                btnPlayServices.OnClickDelayed = null;
                btnPlayServices.OnClickDelayed += OnClickPlayServicesHandler;
                btnPlayServices.Show();
            }

            if (btnInfo.gameObject.activeSelf)
            {
                btnInfo.Initialise();
                btnInfo.OnClickDelayed = null;
                btnInfo.OnClickDelayed += OnClickInfoHandler;
                btnInfo.Show();
            }

            if (btnTrailer.gameObject.activeSelf)
            {
                btnTrailer.Initialise();
                btnTrailer.OnClickDelayed = null;
                btnTrailer.OnClickDelayed += OnClickTrailerHandler;
                btnTrailer.Show();
            }

            // Doubles the trailer button's scale on menu cameras wider than 1.6:1; for example,
            // 16:9 is about 1.78.
            if (MainController.HasInstance && MainController.instance.menuCamera.aspect > 1.6f)
            {
                btnTrailer.transform.localScale = Vector3.one * 2;
            }
        }

        private void Update()
        {
            if (_mutedTime < 0)
            {
                return;
            }

            // A mouse press within two seconds of muting is ignored; for example, if audio was
            // muted at 10 s, only a press after 12 s unmutes it.
            if (_mutedTime + 2 < Time.time && Input.GetMouseButtonDown(0))
            {
                AudioManager.TransitionToSnapshot("Unpaused", 1f);
                _mutedTime = -1;
            }
        }

        private void OnClickSettingsHandler(BasicButton btn)
        {
            UIController.instance.Show<SettingsPanel>();
        }

        private void OnClickGameCenterHandler(BasicButton btn)
        {
            UIController.instance.Show<GameCenterPanel>();
        }

        private void OnClickPlayServicesHandler(BasicButton btn)
        {
            UIController.instance.Show<PlayServicesPanel>();
        }

        private void OnClickInfoHandler(BasicButton btn)
        {
            UIController.instance.Show<InfoPanel>();
        }

        private void OnClickTrailerHandler(BasicButton btn)
        {
            AudioManager.TransitionToSnapshot("Muted", 1f);
            _mutedTime = Time.time;
            InAppBrowser.OpenURL("http://game-site.example/trailer/");
        }
    }
}
