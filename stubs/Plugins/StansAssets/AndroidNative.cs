// Stand-in for Stan's Assets Android Native: Play Games connection results, the licence check (always refuses) and push start-up.
using System;
using SA.Pattern;
using UnityEngine;

public class GooglePlayConnection
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

    static GooglePlayConnection() { Engine.OnReset += () => ActionConnectionResultReceived = null; }

    internal static void Report(GooglePlayConnectionResult result) { ActionConnectionResultReceived?.Invoke(result); }
}

public class GooglePlayConnectionResult
{
    /// <summary>Code 0 is success, as in Google's ConnectionResult.</summary>
    public GooglePlayConnectionResult(int code) { this.code = code; }

    public readonly int code;
    public bool IsSuccess { get { return code == 0; } }
}

public class GooglePlayResult { }

public enum AN_LicenseStatusCode { RESULT_LICENSED = 0x0100, RESULT_DONTALLOW = 0x0231 }

public enum AN_LicenseResult { LICENSED = AN_LicenseStatusCode.RESULT_LICENSED }

/// <summary>A licence status that reads as either enum of the plug-in's versions.</summary>
public struct AN_LicenseStatus
{
    private readonly int value;
    internal AN_LicenseStatus(AN_LicenseStatusCode code) { value = (int)code; }

    public static implicit operator AN_LicenseResult(AN_LicenseStatus s) { return (AN_LicenseResult)s.value; }
    public static bool operator ==(AN_LicenseStatus a, AN_LicenseStatusCode b) { return a.value == (int)b; }
    public static bool operator !=(AN_LicenseStatus a, AN_LicenseStatusCode b) { return a.value != (int)b; }
    public override bool Equals(object o) { return o is AN_LicenseStatus s && s.value == value; }
    public override int GetHashCode() { return value; }
    public override string ToString() { return ((AN_LicenseStatusCode)value).ToString(); }
}

public class AN_LicenseRequestResult
{
    internal AN_LicenseRequestResult(AN_LicenseStatusCode status) { Status = new AN_LicenseStatus(status); }

    public AN_LicenseStatus Status { get; private set; }
}

public class AN_LicenseManager : Singleton<AN_LicenseManager>
{
    public static Action<AN_LicenseRequestResult> OnLicenseRequestResult;

    static AN_LicenseManager() { Engine.OnReset += () => OnLicenseRequestResult = null; }

    public static AN_LicenseManager instance { get { return Instance; } }

    /// <summary>A licence check: the answer on the next frame is always a refusal, whatever the key.</summary>
    public void StartLicenseRequest(string publicKey)
    {
        Debug.Log("AN_LicenseManager: licence request");
        NextFrame.Post(() =>
        {
            Debug.Log("AN_LicenseManager: not licensed (RESULT_DONTALLOW)");
            OnLicenseRequestResult?.Invoke(new AN_LicenseRequestResult(AN_LicenseStatusCode.RESULT_DONTALLOW));
        });
    }
}

public class GoogleCloudMessageService : Singleton<GoogleCloudMessageService>
{
    /// <summary>
    /// Both methods only write a log line, where the plug-in registers the device with its push
    /// service. No registration, token or notification ever follows here.
    /// </summary>
    public void InitOneSignalNotifications() { Debug.Log("GoogleCloudMessageService: OneSignal notifications started"); }
    public void Init() { Debug.Log("GoogleCloudMessageService: initialised"); }
}
