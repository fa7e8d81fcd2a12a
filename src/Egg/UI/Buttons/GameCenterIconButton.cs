/*
 * Keeps this label button hidden: Show deactivates its game object instead of showing it.
 */
using Egg.Managers;
using Egg.UI;
using UnityEngine;

namespace Egg.UI.Buttons {
    public class GameCenterIconButton : LabelButton {
        public override void Show(float delay = 0) {
            gameObject.SetActive(false);
        }

    }
}
