/*
 * Stand-in for the iTween tweening library (not the library itself), written from its callers:
 * ScaleTo, MoveTo (world or isLocal) and ValueTo with the hash keys and ease types that src/
 * passes. The tween is a component on its target: it advances only while enabled, so Pauser can
 * pause it. A new tween of a kind replaces the running one of that kind on the same object.
 * oncomplete and onupdate are sent by name; a missing receiver is fine.
 */
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType { none, loop, pingPong }

    public enum EaseType { easeOutCubic, easeInBack, easeOutBack, easeOutBounce, easeOutExpo, linear }

    string type;
    Hashtable args;
    float time, runningTime;
    bool reverse;
    Vector3 from, to;

    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, "scale", args);

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);

    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, "value", args);

    public static void Stop(GameObject target, string type)
    {
        foreach (iTween t in target.GetComponents<iTween>())
        {
            if (t.type == type)
            {
                t.type = null;
                Destroy(t);
            }
        }
    }

    static void Launch(GameObject target, string type, Hashtable args)
    {
        Stop(target, type);
        iTween t = target.AddComponent<iTween>();
        t.type = type;
        t.args = args;
        t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
    }

    bool IsLocal => args.ContainsKey("isLocal") && (bool)args["isLocal"];

    Vector3 Current
    {
        get => type == "scale" ? transform.localScale : IsLocal ? transform.localPosition : transform.position;
        set
        {
            if (type == "scale") transform.localScale = value;
            else if (IsLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    void Start()
    {
        if (type == "value")
        {
            // Only float values are tweened, whereas iTween's ValueTo also takes vectors, colours
            // and rectangles.
            from = new Vector3(Convert.ToSingle(args["from"]), 0);
            to = new Vector3(Convert.ToSingle(args["to"]), 0);
            return;
        }
        from = to = Current;
        // Only the x and y keys are read. Unlike iTween, this stub ignores z, the "position" and
        // "scale" vector keys, and keys such as delay.
        if (args.ContainsKey("x")) to.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) to.y = Convert.ToSingle(args["y"]);
    }

    void Update()
    {
        if (type == null)
        {
            return;
        }
        runningTime += Time.deltaTime;
        float t = Math.Min(runningTime / time, 1f);
        float eased = Ease(args.ContainsKey("easeType") ? (EaseType)args["easeType"] : EaseType.easeOutExpo, reverse ? 1f - t : t);
        Vector3 value = from + (to - from) * eased;
        if (type == "value")
        {
            if (args.ContainsKey("onupdate"))
            {
                // The update always goes to this object, because iTween's onupdatetarget key is
                // not read here.
                gameObject.SendMessage((string)args["onupdate"], value.x);
            }
        }
        else
        {
            Current = value;
        }
        if (t < 1f)
        {
            return;
        }
        LoopType loop = args.ContainsKey("loopType") ? (LoopType)args["loopType"] : LoopType.none;
        if (loop != LoopType.none)
        {
            runningTime = 0;
            reverse = loop == LoopType.pingPong && !reverse;
            return;
        }
        type = null;
        Destroy(this);
        if (args.ContainsKey("oncomplete"))
        {
            GameObject receiver = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : gameObject;
            receiver.SendMessage((string)args["oncomplete"]);
        }
    }

    static float Ease(EaseType ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.linear:
                return t;
            case EaseType.easeOutCubic:
                return 1 - (1 - t) * (1 - t) * (1 - t);
            case EaseType.easeInBack:
                return t * t * ((s + 1) * t - s);
            case EaseType.easeOutBack:
                t -= 1;
                return t * t * ((s + 1) * t + s) + 1;
            case EaseType.easeOutBounce:
                if (t < 1 / 2.75f) return 7.5625f * t * t;
                if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
            default:
                return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
        }
    }
}
