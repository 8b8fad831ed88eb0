/*
 * Moves the object's local position to one entry of positions after a delay, either by a
 * straight-line blend over 0.3 s of scaled time or, when instant, with a time of 0, so the loop is
 * skipped and the target is set directly. The optional callback runs after the target has been
 * set, and each call runs as its own coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class AnimateTweenUsingPositionArray : MonoBehaviour
{
    public Vector3[] positions;
    private const float MoveTime = 0.3f;

    public void MoveToPostion(int index, bool instant, float delay, Action onComplete = null)
    {
        StartCoroutine(Move(positions[index], instant ? 0 : MoveTime, delay, onComplete));
    }

    IEnumerator Move(Vector3 target, float time, float delay, Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        Vector3 start = transform.localPosition;
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            transform.localPosition = Vector3.Lerp(start, target, t / time);
            yield return null;
        }
        transform.localPosition = target;
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
