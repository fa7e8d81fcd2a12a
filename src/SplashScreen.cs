using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The nag shown over the game: a canvas above every panel with its message, kept across scenes.
/// It catches no touches, so the game goes on beneath it.
/// </summary>
public static class SplashScreen
{
    private static Text _label;

    public static void Show(string message)
    {
        if (_label == null)
        {
            var canvas = new GameObject("SplashScreen").AddComponent<Canvas>();
            canvas.sortingOrder = short.MaxValue;
            Object.DontDestroyOnLoad(canvas.gameObject);

            _label = new GameObject("Message").AddComponent<Text>();
            _label.transform.SetParent(canvas.transform, false);
            _label.raycastTarget = false;
        }

        _label.text = message;
        _label.transform.parent.gameObject.SetActive(true);
        D.Log("Splash screen shown");
    }
}
