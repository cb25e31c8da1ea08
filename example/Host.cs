/*
 * The host's part of the start: presses the buttons, toggles and fields that the scenes wire up,
 * taps objects or screen points, and prints the screen. Program.cs reads these as commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// What a UI button or toggle calls when pressed: a public handler on a scene script.
public class ButtonWire : MonoBehaviour
{
    public MonoBehaviour target;
    public string method;
}

public static class Host
{
    static IEnumerable<GameObject> Active => Engine.Objects.Where(o => o.activeInHierarchy);

    // The screen point of an object: UI objects are laid out in screen pixels, the rest in the world.
    public static Vector3 ScreenPoint(GameObject o) =>
        o.transform is RectTransform ? o.transform.position : Camera.main.WorldToScreenPoint(o.transform.position);

    public static bool Click(string method)
    {
        ButtonWire wire = Active.Select(o => o.GetComponent<ButtonWire>()).FirstOrDefault(w => w != null && w.method == method);
        return wire != null && Tap(wire.gameObject);
    }

    public static bool Tap(string name)
    {
        GameObject o = Active.FirstOrDefault(g => g.name == name);
        return o != null && Tap(o);
    }

    static bool Tap(GameObject o)
    {
        Toggle toggle = o.GetComponent<Toggle>();
        ButtonWire wire = o.GetComponent<ButtonWire>();
        Press(ScreenPoint(o), () =>
        {
            if (toggle != null && toggle.enabled)
            {
                toggle.isOn = !toggle.isOn;
            }
            if (wire != null && (toggle == null || toggle.enabled))
            {
                wire.target.GetType().GetMethod(wire.method).Invoke(wire.target, null);
            }
        });
        return true;
    }

    public static void Press(Vector3 point, Action then = null)
    {
        Engine.Tap(point, then);
        Engine.Frame();
        Engine.Frame();
    }

    public static bool Type(string name, string text)
    {
        GameObject o = Active.FirstOrDefault(g => g.name == name);
        if (o == null)
        {
            return false;
        }
        if (o.GetComponent<InputField>() != null)
        {
            o.GetComponent<InputField>().text = text;
        }
        foreach (Text t in o.GetComponentsInChildren<Text>())
        {
            t.text = text;
        }
        return true;
    }

    // An object scaled to nothing, or under such a parent, shows nothing.
    static bool Scaled(Transform t) => t == null || (t.localScale.x != 0 && t.localScale.y != 0 && Scaled(t.parent));

    public static List<string> Look()
    {
        List<string> lines = new List<string>();
        foreach (GameObject o in Active.Where(o => Scaled(o.transform)))
        {
            SpriteRenderer sr = o.GetComponent<SpriteRenderer>();
            Image img = o.GetComponent<Image>();
            Text txt = o.GetComponent<Text>();
            Toggle tgl = o.GetComponent<Toggle>();
            List<string> parts = new List<string>();
            if (sr != null && sr.sprite != null)
            {
                parts.Add("sprite=" + sr.sprite.name);
                parts.Add("alpha=" + Math.Min(sr.color.a, 1).ToString("0.##"));
            }
            if (img != null && img.enabled)
            {
                parts.Add("image" + (img.sprite != null ? "=" + (img.sprite.name ?? "downloaded") : string.Empty));
                parts.Add("alpha=" + Math.Min(img.color.a, 1).ToString("0.##"));
                if (img.fillAmount < 1)
                {
                    parts.Add("fill=" + img.fillAmount.ToString("0.##"));
                }
            }
            if (txt != null)
            {
                parts.Add("text=\"" + txt.text.Replace(Environment.NewLine, "\\n") + "\"");
            }
            if (tgl != null)
            {
                parts.Add(tgl.isOn ? "on" : "off");
            }
            if (parts.Count > 0)
            {
                Vector3 p = ScreenPoint(o);
                lines.Add($"{o.name} {string.Join(" ", parts)} at {p.x:0} {p.y:0}");
            }
        }
        return lines;
    }
}
