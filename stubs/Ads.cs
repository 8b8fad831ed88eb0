// Stand-ins for the ad and analytics services (MoPub and Tapdaq interstitials, game analytics):
// there is no ad network here, so nothing loads unless a test says an ad is ready.
using System;
using UnityEngine;

public static class MoPubManager
{
    public enum INTERSTITIAL_STATES { NOT_READY, READY }

    public static INTERSTITIAL_STATES INTERSTITIAL_AD_STATE;
}

public static class AdManager
{
    // No ad network here: nothing loads.
    public static void LoadMopub() { }

    public static void ShowMopub()
    {
        if (MoPubManager.INTERSTITIAL_AD_STATE == MoPubManager.INTERSTITIAL_STATES.READY)
        {
            Debug.Log("MoPub interstitial shown");
        }
    }
}

public class TapdaqCaller : MonoBehaviour
{
    public event Func<int> CurrentLevel;
}

public class ShowTapdaq : MonoBehaviour
{
    public class Ad { public bool isloaded; }
    public class Manager { public Ad PH2_Ad = new Ad(); }

    public event Func<int> CurrentLevel;
    public event Action onAdClose;
    public Manager tapdaqManager = new Manager();

    // A loaded ad is shown and closes at once.
    public void ShowTapDaqAd()
    {
        if (tapdaqManager.PH2_Ad.isloaded)
        {
            Debug.Log("Tapdaq interstitial shown at level " + CurrentLevel?.Invoke());
            onAdClose?.Invoke();
        }
    }
}

public class GAManager
{
    public static readonly GAManager Instance = new GAManager();

    public void LogDesignEvent(string eventName) => Debug.Log("Design event " + eventName);
}
