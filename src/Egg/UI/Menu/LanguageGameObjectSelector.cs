using Egg.Managers;
using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg.UI.Menu
{
    /// <summary>
    /// This class will select the game object under the target transform with a name that matches the language of the translator.
    /// If any gameobject don't match with a language object will load the object with the name "GBR".
    /// </summary>
    public class LanguageGameObjectSelector : MonoBehaviour
    {
        /// <summary>
        /// Children are matched by exact GameObject name against the language enum's string form,
        /// so each child must be named exactly like a language value.
        /// </summary>
        public Transform targetHolder;

        private Transform _defaultTarget;

        private void Start()
        {
            //find the default target
            int childCount = targetHolder.childCount;

            Transform child;
            for (int i = 0; i < childCount; ++i)
            {
                child = targetHolder.GetChild(i);
                // The child named after GBR becomes the fallback, and only the first child with
                // that name is used.
                if (child.name == Languages.GBR.ToString())
                {
                    _defaultTarget = child;
                    break;
                }
            }

            // If the text manager has already loaded, the message below would never arrive, so the
            // language is applied here straight away.
            if (TextManager.hasLoaded)
            {
                UpdateLanguage();
            }

            Messenger.AddListener<NTextManagerLoadComplete>(OnTextManagerLoadComplete);
        }

        private void UpdateLanguage()
        {
            string language = TextManager.currentLanguage.ToString();

            int childCount = targetHolder.childCount;

            Transform child;
            bool isMatch = false;
            bool foundMatch = false;

            for (int i = 0; i < childCount; ++i)
            {
                child = targetHolder.GetChild(i);

                // Every child is set on or off on each call, so switching language hides the
                // artwork that was active before.
                isMatch = child.name == language;
                child.gameObject.SetActive(isMatch);

                if (isMatch)
                {
                    foundMatch = true;
                }
            }

            // When no child matches the current language, the GBR child is shown instead; this
            // needs a GBR child to exist under the holder.
            if (!foundMatch)
            {
                _defaultTarget.gameObject.SetActive(true);
            }
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<NTextManagerLoadComplete>(OnTextManagerLoadComplete);
        }

        private void OnTextManagerLoadComplete(NTextManagerLoadComplete msg)
        {
            UpdateLanguage();
        }
    }
}
