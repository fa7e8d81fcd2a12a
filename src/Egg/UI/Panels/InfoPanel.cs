/*
 * A panel whose only behaviour is hiding itself when its close button is clicked.
 */
using DG.Tweening;
using Egg.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI.Panels {
    public class InfoPanel : BasePanel {
        public BasicButton btnClose;

        public override void Init() {
            base.Init();
            btnClose.OnClickDelayed += OnClickCloseHandler;
        }

        private void OnClickCloseHandler(BasicButton btn) {
            Hide();
        }
    }
}
