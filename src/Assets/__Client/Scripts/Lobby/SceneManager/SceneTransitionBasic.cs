/*
 * Transition with no visuals: starting it only stops background music, and its end animation
 * reports completion at once.
 */
using System;
using UnityEngine;

using PelbeLor.Library;

public class SceneTransitionBasic : SceneTransition
{
    public override void SetProgressValue(float p, string d) { }

    public override void PlayAnimation()
    {
        isAnimating = false;
        TMonoSingleton<SoundManager>.Instance.StopBGM();
    }

    public override void EndAnimation(Action AnimationDone)
    {
        isAnimating = false;
        AnimationDone();
    }
}
