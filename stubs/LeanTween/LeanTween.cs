// Stand-in for the LeanTween tweening library (LeanTween, LTDescr, LeanTweenType), not the
// library's code. A tween does not animate: on the next frame (or the next LeanTween.update) it
// sets its end value, calls its update callback with the end value and then its completion
// callback. A hidden object kept across scene loads drives the frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    easeInExpo,
    easeOutExpo,
    easeInOutCirc
}

public class LTDescr
{
    public int id;

    internal GameObject target;
    internal bool hasTarget;
    internal Action apply;
    internal float to;
    internal Action<float> onUpdate;
    internal Action onComplete;

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    // Easing and time scale only shape the motion, which is skipped here.
    public LTDescr setEase(LeanTweenType easeType)
    {
        return this;
    }

    public LTDescr setEaseOutSine()
    {
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        return this;
    }
}

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int lastId;
    private static LeanTween runner;

    // ---- starting tweens ----

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Start(gameObject, 0f, () => gameObject.transform.localScale = to);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Start(gameObject, 0f, () => gameObject.transform.localPosition = to);
    }

    // Colours the UI graphic on the rect transform.
    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        return Start(rectTrans.gameObject, 0f, () =>
        {
            Graphic graphic = rectTrans.GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = to;
            }
        });
    }

    // Colours the object's renderer material, or its UI graphic.
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        return Start(gameObject, 0f, () =>
        {
            Renderer renderer = gameObject.GetComponent<Renderer>();
            if (renderer != null)
            {
                renderer.material.color = to;
                return;
            }
            Graphic graphic = gameObject.GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = to;
            }
        });
    }

    // Sets the alpha of the UI graphic on the rect transform.
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return Start(rectTrans.gameObject, 0f, () =>
        {
            Graphic graphic = rectTrans.GetComponent<Graphic>();
            if (graphic != null)
            {
                Color c = graphic.color;
                c.a = to;
                graphic.color = c;
            }
        });
    }

    // A float tween: the update callback receives the end value.
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Start(gameObject, to, null);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Start(gameObject, to, null).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Start(null, to, null);
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Start(null, 0f, null).setOnComplete(callback);
    }

    private static LTDescr Start(GameObject target, float to, Action apply)
    {
        EnsureRunner();
        LTDescr tween = new LTDescr();
        tween.id = ++lastId;
        tween.target = target;
        tween.hasTarget = !ReferenceEquals(target, null);
        tween.to = to;
        tween.apply = apply;
        tweens.Add(tween);
        return tween;
    }

    // The runner only goes when the whole engine world is torn down, so tweens left from before
    // are dropped with it.
    private static void EnsureRunner()
    {
        if (runner == null)
        {
            tweens.Clear();
            GameObject go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTween>();
        }
    }

    // ---- querying and cancelling ----

    public static bool isTweening(int uniqueId)
    {
        return tweens.Exists(t => t.id == uniqueId);
    }

    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(t => t.hasTarget && t.target == gameObject);
    }

    public static void cancel(RectTransform rectTransform)
    {
        cancel(rectTransform.gameObject);
    }

    public static void cancel(int uniqueId, bool callOnComplete)
    {
        LTDescr tween = tweens.Find(t => t.id == uniqueId);
        if (tween == null)
        {
            return;
        }
        tweens.Remove(tween);
        if (callOnComplete && tween.onComplete != null)
        {
            tween.onComplete();
        }
    }

    // ---- running ----

    // Finishes every tween started before this call; tweens started by the callbacks finish on
    // the next call. A tween whose object was destroyed is dropped without its callbacks.
    public static void update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (!tweens.Remove(tween))
            {
                continue;
            }
            if (tween.hasTarget && tween.target == null)
            {
                continue;
            }
            if (tween.apply != null)
            {
                tween.apply();
            }
            if (tween.onUpdate != null)
            {
                tween.onUpdate(tween.to);
            }
            if (tween.onComplete != null)
            {
                tween.onComplete();
            }
        }
    }

    private void Update()
    {
        update();
    }
}
