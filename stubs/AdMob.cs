/*
 * Stand-in for the ad service (not the real one): the banner and the interstitial print what
 * they were asked to do.
 */
using System;

public static class AdMob
{
    public static AdView bannerView = new AdView("banner");
    public static AdView interstitial = new AdView("interstitial");
}

public class AdView
{
    readonly string kind;

    public AdView(string kind) => this.kind = kind;

    public void Show() => Console.WriteLine("ad: show " + kind);
    public void Hide() => Console.WriteLine("ad: hide " + kind);
}
