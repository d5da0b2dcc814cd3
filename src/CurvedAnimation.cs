/*
 * Plays a legacy animation clip with its timing remapped by a curve. On each physics step, the
 * curve is evaluated at elapsed time times speed, and the result sets the clip's normalized time.
 * Awake registers the clip on the Animation component, and PlayAnimationWithCurve starts the
 * coroutine.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0618

//Played around with this a little bit, looks promising
[RequireComponent(typeof(Animation))]
public class CurvedAnimation : MonoBehaviour
{
    [Note("<size=14><b>X axis:</b></size> Length of new clip in seconds \n<size=14><b>Y axis:</b></size> Normalized time (0.0 - 1.0) of old clip \n\nCurve should start at 0 on the X axis and be bounded between 0 and 1 on the Y axis")]
    public AnimationCurve curve;
    [Note("Animation Clip must be Legacy")]
    public AnimationClip clip;
    Animation anim;
    [Note("Speed Multiplier on curve")]
    [Range(0f, 10f)]
    public float speed = 1;

    YieldInstruction endFrame = new WaitForFixedUpdate();

    void Awake()
    {
        if ((anim = GetComponent<Animation>()) == null)
            anim = gameObject.AddComponent<Animation>();
        if (anim.GetClip(clip.name) == null)
            anim.AddClip(clip, clip.name);
        anim.clip = clip;
        anim.playAutomatically = false;
    }

    IEnumerator Play()
    {
        float time = 0;
        // Runs until scaled time reaches the time of the curve's last key, so with the last key at
        // 2 s and speed 2 it ends after about 1 s of fixed steps. The curve needs at least one
        // key.
        while (time * speed < curve.keys[curve.length - 1].time)
        {
            anim.Stop();
            float curveVal = curve.Evaluate(time * speed);
            anim[clip.name].normalizedTime = curveVal;
            anim.Play(clip.name);
            time += Time.fixedDeltaTime;
            yield return endFrame;
        }
        anim.Stop();
    }

    public void PlayAnimationWithCurve()
    {
        StartCoroutine(Play());
    }
}
#pragma warning restore 0618
