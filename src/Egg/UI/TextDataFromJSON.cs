using Egg.Managers;
using Egg.Messages;
using SimpleJSON;
using SollaVik;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI
{
    /// <summary>
    /// Fills the label on its object with the text at a dotted path (e.g. "settingsPanel.title") in
    /// the current language, and again when another language loads.
    /// </summary>
    public class TextDataFromJSON : MonoBehaviour
    {
        public string textPath;

        public void InitListeners()
        {
            Messenger.AddListener<NTextManagerLoadComplete>(OnTextManagerLoadComplete);
            UpdateText();
        }

        private void OnTextManagerLoadComplete(NTextManagerLoadComplete msg)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            if (!TextManager.hasLoaded)
                return;

            JSONNode node = TextManager.GetTextData();
            foreach (string key in textPath.Split('.'))
                node = node[key];

            var textPro = GetComponent<TextMeshProUGUI>();
            if (textPro != null)
                textPro.text = node;
            else
                GetComponent<Text>().text = node;
        }
    }
}
