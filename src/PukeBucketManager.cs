/*
 * Static startup hook: Init calls BucketShell.CheckIfBucketIsFilled and registers persistent
 * listeners, so PukeSplash.SetSplash runs after every level load except level index 0 and whenever
 * start positions are restored.
 */
using System;
using Egg;
using Egg.Managers;
using Egg.Messages;
using Egg.Puke;
using UnityEngine;
using Random = UnityEngine.Random;

public static class PukeBucketManager
{
    public static void Init()
    {
        BucketShell.CheckIfBucketIsFilled();
        SollaVik.Messenger.AddPersistentListener<NLevelLoaded>(OnLevelLoaded);
        SollaVik.Messenger.AddPersistentListener<CRestoreStartPositions>(OnPlayerDeath);
    }

    static void OnLevelLoaded(NLevelLoaded msg)
    {
        if (LoadManager.currentLevel.index != 0)
            ShowSplash();
    }

    static void OnPlayerDeath(CRestoreStartPositions msg)
    {
        ShowSplash();
    }

    static void ShowSplash()
    {
        PukeSplash.SetSplash();
    }
}
