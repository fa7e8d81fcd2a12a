// Stand-in for Stan's Assets Mobile Native Pop-ups: the rate-us dialog, answered with a choice a test sets.
using System;
using SA.Pattern;
using UnityEngine;

public enum MNDialogResult { RATED, REMIND, DECLINED }

public class MobileNativeRateUs
{
    /// <summary>Stand-in only: the button the player presses in the next dialogs (REMIND after Engine.Reset).</summary>
    public static MNDialogResult Choice = MNDialogResult.REMIND;

    private readonly string title, message, yes, later, no;
    private string appUrl;

    public event Action<MNDialogResult> OnComplete;

    static MobileNativeRateUs() { Engine.OnReset += () => Choice = MNDialogResult.REMIND; }

    public MobileNativeRateUs(string title, string message, string yes, string later, string no)
    {
        this.title = title; this.message = message; this.yes = yes; this.later = later; this.no = no;
    }

    public void SetAndroidAppUrl(string url) { appUrl = url; }

    /// <summary>Shows the dialog; the player's answer arrives on the next frame.</summary>
    public void Start()
    {
        Debug.Log("MobileNativeRateUs: " + title + " / " + message + " [" + yes + " | " + later + " | " + no + "] " + appUrl);
        NextFrame.Post(() =>
        {
            MNDialogResult result = Choice;
            Debug.Log("MobileNativeRateUs: answered " + result);
            OnComplete?.Invoke(result);
        });
    }
}
