/*
 * Stand-in for the phone's share sheet plug-in (not the real one): prints what it was asked to share.
 */
using System;

public static class SocialConnector
{
    public static void Share(string text, string url, string textureUrl) =>
        Console.WriteLine("share: " + text.Replace(Environment.NewLine, " / ") + " | url: " + url + " | image: " + textureUrl);
}
