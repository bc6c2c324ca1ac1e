/*
 * Spins the object endlessly around its local Z axis while it is enabled. A coroutine tweens
 * localRotation by 90 degrees relative to the current rotation over 6 seconds, waits for that
 * tween to finish, then starts the next one.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class AnimateShine : MonoBehaviour
{
    Coroutine shineRoutine;

    void OnEnable()
    {
        shineRoutine = StartCoroutine(CoAnimateShine());
    }

    void OnDisable()
    {
        // The stored handle lets disabling stop the loop; enabling again starts a new coroutine.
        if (shineRoutine != null) StopCoroutine(shineRoutine);
    }

    IEnumerator CoAnimateShine()
    {
        float animateSec = 6f;

        while (true)
        {
            if (!gameObject.activeSelf) yield break;

            TweenParms parms = new TweenParms();
            parms.Prop("localRotation", new PlugQuaternion(new Vector3(0, 0, 90), EaseType.Linear, true).Beyond360());
            yield return StartCoroutine(HOTween.To(transform, animateSec, parms).WaitForCompletion()); 
        }
    }
}
