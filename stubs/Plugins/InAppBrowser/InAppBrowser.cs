// Stand-in for the In-App Browser plug-in: opening a page logs and records its address.
using UnityEngine;

public static class InAppBrowser
{
    static InAppBrowser() { Engine.OnReset += () => LastURL = null; }

    /// <summary>Stand-in only: the last address opened since Engine.Reset, else null.</summary>
    public static string LastURL { get; private set; }

    public static void OpenURL(string url)
    {
        LastURL = url;
        Debug.Log("InAppBrowser: open " + url);
    }
}
