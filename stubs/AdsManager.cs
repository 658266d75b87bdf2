// Stand-in for the ad service (no ads are fetched or shown): it prints that an interstitial was shown.
using System;

using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public void ShowInterstitialAd()
    {
        Console.WriteLine("Ad: interstitial shown.");
    }
}
