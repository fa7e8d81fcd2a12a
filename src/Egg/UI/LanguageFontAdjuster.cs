/*
 * Sets the font size of the Text or TextMeshProUGUI on the same GameObject to match the current
 * language. The size comes from the first matching override, or the default if none matches. It is
 * applied in Awake if the text manager has already loaded, and again on each load-complete
 * message.
 */
using Egg.Managers;
using Egg.Messages;
using SollaVik;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI {

	public class LanguageFontAdjuster : ExposedBehaviour {

        private Text _textfield;
        private TextMeshProUGUI _textfieldPro;

        public int defaultFontSize;
        public System.Collections.Generic.List<LanguageToFontSizeData> overrideData;

		private void Awake () {
			_textfield = GetComponent<Text>();
            _textfieldPro = GetComponent<TextMeshProUGUI>();

            if (TextManager.hasLoaded) {
                UpdateSize();
            }
            Messenger.AddListener<NTextManagerLoadComplete>(OnTextManagerLoadComplete);
        }

        [Button(ButtonAttribute.Mode.Allways)]
        private void UpdateSize() {
            int fontSize = defaultFontSize;
            // The first entry whose language matches wins. With no match, defaultFontSize is kept.
            for (int i = 0, n = overrideData.Count; i < n; i++) {
                var d = overrideData[i];
                if (d.language == TextManager.currentLanguage) {
                    fontSize = d.fontSize;
                    break;
                }
            }
            // If both components are present, the TextMeshProUGUI one is used. If neither is
            // present, nothing changes.
            if (_textfieldPro != null) {
                _textfieldPro.fontSize = fontSize;
            } else if (_textfield != null) {
                _textfield.fontSize = fontSize;
            }
        }

        #region messages

        private void OnTextManagerLoadComplete(NTextManagerLoadComplete msg) {
            UpdateSize();
        }

        #endregion

    }

}
