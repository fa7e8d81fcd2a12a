// Stand-in for the In-App Browser plug-in: opening a page logs its address.
using UnityEngine;

public static class InAppBrowser
{
    public static void OpenURL(string url)
    {
        Debug.Log("InAppBrowser: open " + url);
    }
}
