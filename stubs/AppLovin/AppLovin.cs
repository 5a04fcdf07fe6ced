// Stand-in for the AppLovin ad service, which is not rebuilt here. It keeps the listener object's
// name and sends it "onAppLovinEventReceived" with the events the game handles: an interstitial
// loads after PreloadInterstitial, and ShowInterstitial displays and then hides it. The banner only
// prints a line.
using System;
using UnityEngine;

public static class AppLovin
{
    static string listenerName;
    static bool interstitialLoaded;

    public static void SetUnityAdListener(string gameObjectName) { listenerName = gameObjectName; }
    public static void SetSdkKey(string sdkKey) { }
    public static void InitializeSdk() { Console.WriteLine("[ads] ad service started"); }

    public static void PreloadInterstitial(string placement)
    {
        interstitialLoaded = true;
        Send("LOADEDINTER");
    }

    public static bool HasPreloadedInterstitial(string placement) { return interstitialLoaded; }

    public static void ShowInterstitial()
    {
        interstitialLoaded = false;
        Console.WriteLine("[ads] interstitial shown");
        Send("DISPLAYEDINTER");
        Console.WriteLine("[ads] interstitial closed");
        Send("HIDDENINTER");
    }

    public static void ShowAd(float x, float y) { Console.WriteLine("[ads] banner shown"); }
    public static void HideAd() { Console.WriteLine("[ads] banner hidden"); }

    static void Send(string adEvent)
    {
        GameObject listener = GameObject.Find(listenerName);
        if (listener != null) listener.SendMessage("onAppLovinEventReceived", adEvent, SendMessageOptions.DontRequireReceiver);
    }
}
