/*
 * A panel with a skip button: a CShowSkipIntroButton message enables and shows the button, and
 * clicking it hides the button and dispatches a cached CSkipIntro message.
 */
using SollaVik;
using Egg.Messages;
using Egg.UI.Buttons;
using UnityEngine;

namespace Egg.UI.Panels
{
    public class FramePanel : BasePanel
    {
        public BasicButton btnSkip;

        public override void Init()
        {
            base.Init();

            btnSkip.OnClickDelayed += OnSkip;
        }

        public override void InitListeners()
        {
            base.InitListeners();

            Messenger.AddListener<CShowSkipIntroButton>(OnIntroFirstPart);
        }

        public void HideSkipButton()
        {
            btnSkip.SetEnabled(false);
            btnSkip.Hide(0);
        }

        private void OnSkip(BasicButton btn)
        {
            btn.Hide();

            Messenger.Dispatch(_skipMsg);
        }

        private void OnIntroFirstPart(CShowSkipIntroButton msg)
        {
            btnSkip.SetEnabled(true);
            btnSkip.Show();
        }

        //cache msg objects
        private static readonly CSkipIntro _skipMsg = new CSkipIntro();
    }
}
