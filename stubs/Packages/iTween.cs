// Stand-in for the iTween tween library: MoveTo/ScaleTo tween a transform's position or scale over
// scaled time with easing, then send "oncomplete" by name to "oncompletetarget".
using System;
using System.Collections;
using UnityEngine;

/// <summary>One running tween on its target object; removes itself when done.</summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInOutSine, easeOutCirc, easeOutExpo }

    bool isScale;
    Vector3 from, to;
    float duration, delay, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    string onComplete;
    GameObject onCompleteTarget;

    /// <summary>Builds a Hashtable from alternating key/value arguments.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, false, "position");
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, true, "scale");
    }

    /// <summary>Stops (removes) every tween on the object; no callback is sent.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
            Destroy(tween);
    }

    static void Launch(GameObject target, Hashtable args, bool scale, string valueKey)
    {
        // A new tween of the same kind replaces the running one.
        foreach (iTween running in target.GetComponents<iTween>())
            if (running.isScale == scale)
                Destroy(running);

        Hashtable lower = new Hashtable();
        foreach (DictionaryEntry e in args)
            lower[e.Key.ToString().ToLowerInvariant()] = e.Value;

        iTween tween = target.AddComponent<iTween>();
        tween.isScale = scale;
        tween.to = (Vector3)lower[valueKey];
        tween.duration = lower.ContainsKey("time") ? Convert.ToSingle(lower["time"]) : 1f;
        tween.delay = lower.ContainsKey("delay") ? Convert.ToSingle(lower["delay"]) : 0f;
        if (lower["easetype"] is EaseType easeValue)
            tween.ease = easeValue;
        else if (lower["easetype"] is string easeName)
            tween.ease = (EaseType)Enum.Parse(typeof(EaseType), easeName, true);
        tween.onComplete = lower["oncomplete"] as string;
        tween.onCompleteTarget = lower["oncompletetarget"] as GameObject ?? target;
        tween.from = scale ? target.transform.localScale : target.transform.position;
    }

    void Update()
    {
        if (delay > 0f)
        {
            // The start value is read again when a delayed tween begins.
            delay -= Time.deltaTime;
            if (delay <= 0f)
                from = isScale ? transform.localScale : transform.position;
            return;
        }
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Math.Clamp(elapsed / duration, 0f, 1f) : 1f;
        Vector3 value = from + (to - from) * Ease(t);
        if (isScale)
            transform.localScale = value;
        else
            transform.position = value;
        if (t < 1f)
            return;

        GameObject target = onCompleteTarget;
        string method = onComplete;
        Destroy(this);
        if (method != null && target != null)
            target.SendMessage(method);
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case EaseType.easeInOutSine: return 0.5f - 0.5f * MathF.Cos(t * MathF.PI);
            case EaseType.easeOutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            default: return t;
        }
    }
}
