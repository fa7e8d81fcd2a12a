/*
 * Runs a license request and dispatches CSetBucketFilled when the status is LICENSED; if
 * PukeSplash.Has is true it returns at once.
 */
using Egg;
using Egg.Messages;
using Egg.Puke;
using SollaVik;
using System;

public static class BucketShell
{
	private static string Filler = "YOUR_LICENSE_PUBLIC_KEY";
	
	public static void CheckIfBucketIsFilled(Action callback = null)
	{
		if (PukeSplash.Has)
		{
			return;
		}
		AN_LicenseManager.OnLicenseRequestResult += delegate(AN_LicenseRequestResult f) {
			// Clearing the whole event makes this handler run only once per request.
			AN_LicenseManager.OnLicenseRequestResult = null;
			AN_LicenseResult status = f.Status;
			if (status == AN_LicenseResult.LICENSED)
			{
				Messenger.Dispatch(new CSetBucketFilled());
			}
			// The callback runs for any status, but never on the early return.
			if (callback != null)
			{
				callback();
			}
		};
		AN_LicenseManager.instance.StartLicenseRequest(Filler);
	}
}
