using System;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    /// <summary>The checks a test build runs: the build-expiry check in the first scene, and what the checks show.</summary>
    public static class Checks
    {
        /// <summary>ExpireBuild with its four answers (each a label, one shown at a time), the build title and the days left.</summary>
        public static ExpireBuild AddExpireBuild(Transform mainRoot)
        {
            var check = Make.Wire(Make.Ui<ExpireBuild>("Expire Build", mainRoot, 640, 40, 400, 60), 0);
            check.build = "eggggg";
            check.titles = new[] { Make.Ui<Text>("Title", check.transform) };
            foreach (GameObject answer in new[] { check.validating, check.valid, check.invalid, check.noConnection })
                Make.Ui<Text>("Label", answer.transform).text = answer == check.noConnection ? "no connection" : answer.name;
            check.days.transform.SetParent(check.valid.transform, false);
            return check;
        }

        /// <summary>For look: the expiry check's answer and the splash nag when shown.</summary>
        public static void Print()
        {
            foreach (ExpireBuild check in UnityEngine.Object.FindObjectsOfType<ExpireBuild>())
                foreach (Text text in check.GetComponentsInChildren<Text>())
                    if (text.name == "Label") Console.WriteLine("build check: " + text.text);
            if (GameObject.Find("SplashScreen") != null) Console.WriteLine("splash screen shown");
        }
    }
}
