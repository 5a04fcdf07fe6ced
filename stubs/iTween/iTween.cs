// Stand-in for the iTween tween plug-in, written from what the game calls: MoveTo and ScaleTo with
// the arguments the game passes, StopByName, and the four ease types it uses. A tween runs in its
// object's Update, then sends "oncomplete" to "oncompletetarget" (or to the tweened object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// The enum holds only the four ease types listed here; iTween's own EaseType has many more.
    /// </summary>
    public enum EaseType { linear, easeInSine, easeOutSine, easeInBack }

    static readonly List<iTween> running = new List<iTween>();

    string tweenName = "";
    bool scaling, isLocal, begun;
    Vector3 from, to;
    float delay, duration = 1f, elapsed;
    /// <summary>
    /// Without an "easetype" argument this stub eases linearly, unlike iTween, whose default ease
    /// is easeOutExpo.
    /// </summary>
    EaseType ease = EaseType.linear;
    string onComplete = "";
    GameObject onCompleteTarget;

    public static void MoveTo(GameObject target, Hashtable args) { Begin(target, args, false); }

    public static void ScaleTo(GameObject target, Hashtable args) { Begin(target, args, true); }

    public static void StopByName(string name)
    {
        foreach (iTween tween in running.Where(t => t.tweenName == name).ToList()) tween.Finish();
    }

    static void Begin(GameObject target, Hashtable args, bool scaling)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.scaling = scaling;
        tween.to = (Vector3)args[scaling ? "scale" : "position"];
        tween.isLocal = scaling || (args.ContainsKey("islocal") && (bool)args["islocal"]);
        if (args.ContainsKey("name")) tween.tweenName = (string)args["name"];
        if (args.ContainsKey("time")) tween.duration = Convert.ToSingle(args["time"]);
        if (args.ContainsKey("delay")) tween.delay = Convert.ToSingle(args["delay"]);
        if (args.ContainsKey("easetype")) tween.ease = (EaseType)args["easetype"];
        if (args.ContainsKey("oncomplete")) tween.onComplete = (string)args["oncomplete"];
        tween.onCompleteTarget = args.ContainsKey("oncompletetarget") ? (GameObject)args["oncompletetarget"] : target;
        running.Add(tween);
    }

    Vector3 Current
    {
        get { return scaling ? transform.localScale : isLocal ? transform.localPosition : transform.position; }
        set
        {
            if (scaling) transform.localScale = value;
            else if (isLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!begun)
        {
            begun = true;
            from = Current;
        }
        float t = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
        Current = from + (to - from) * Eased(t);
        if (t < 1f) return;
        Current = to;
        Finish();
        if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null)
            onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
    }

    float Eased(float t)
    {
        switch (ease)
        {
            case EaseType.easeInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case EaseType.easeInBack: return t * t * (2.70158f * t - 1.70158f);
            default: return t;
        }
    }

    void Finish()
    {
        running.Remove(this);
        DestroyImmediate(this);
    }
}
