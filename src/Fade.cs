/*
 * Animates static values over time as coroutines: each one moves its value in a straight line from
 * where it is now to goal over speed seconds, one step per frame, then sets it exactly to goal.
 * FadeScreen only writes the shared static alphaVal, and FadeAudio writes the global
 * AudioListener.volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Fade : MonoBehaviour
{
    public static float alphaVal;
    public static float brightness;

    public static IEnumerator FadeScreen(float goal, float speed)
    {
        float elapsedTime = 0f;
        float startVal = alphaVal;
        while (elapsedTime < speed)
        {
            // elapsedTime / speed is the fraction of the fade done; with speed 2 and 1 second gone
            // the value is halfway between start and goal. A speed of zero or less skips the loop
            // and jumps straight to goal.
            alphaVal = Mathf.Lerp(startVal, goal, elapsedTime / speed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        alphaVal = goal;
    }

    public static IEnumerator FadeAudio(float goal, float speed)
    {
        float elapsedTime = 0f;
        float startVal = AudioListener.volume;
        while (elapsedTime < speed)
        {
            AudioListener.volume = Mathf.Lerp(startVal, goal, elapsedTime / speed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        AudioListener.volume = goal;
    }
}
