// Stand-in for the LeanTween plug-in: tweens that move or rotate an object over scaled time,
// advanced by the engine stand-in's frame loop.
using System;
using UnityEngine;

public class LTDescr
{
    public Action onComplete;
}

public static class LeanTween
{
    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        float from = transform.localPosition.y;
        return Tween(time, t => transform.localPosition = new Vector3(transform.localPosition.x, from + (to - from) * t, transform.localPosition.z));
    }

    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        Transform transform = gameObject.transform;
        float from = transform.eulerAngles.y;
        return Tween(time, t => transform.eulerAngles = new Vector3(transform.eulerAngles.x, from + (to - from) * t, transform.eulerAngles.z));
    }

    private static LTDescr Tween(float time, Action<float> apply)
    {
        LTDescr descr = new LTDescr();
        float passed = 0;
        Engine.tweens.Add(() =>
        {
            passed += Time.deltaTime;
            apply(Mathf.Min(passed / time, 1));
            if (passed < time) return true;
            descr.onComplete?.Invoke();
            return false;
        });
        return descr;
    }
}
