/*
 * Fades a UI Image from its current alpha up to opaque over a set time, as one part of a sequenced
 * animation. ResetAnimation makes it transparent again for the next start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimationPartFading : MonoBehaviour, I_AnimationPart
{
    public Image MyImage;

    private float _AnimationTime;
    private Coroutine _RunningAnimation;

    public void StartAnimation(float animationTimeForThisPartInSeconds)
    {
        _AnimationTime = animationTimeForThisPartInSeconds;

        if (_RunningAnimation != null) 
        { 
            StopCoroutine(_RunningAnimation);
            _RunningAnimation = null;
        }
        // The coroutine is started by name, so renaming FadeIn breaks it. The fade continues from
        // whatever alpha the image already has.
        _RunningAnimation = StartCoroutine("FadeIn");
    }

    public IEnumerator FadeIn()
    {
        while (MyImage.color.a < 1)
        {
            Color newColor = MyImage.color;
            // Adding deltaTime/_AnimationTime each frame takes alpha from 0 to 1 in about
            // _AnimationTime seconds; at 0.7 s and 60 fps each frame adds about 0.024.
            newColor.a += Time.deltaTime / _AnimationTime;
            MyImage.color = newColor;
            yield return null;
        }
    }

    public void ResetAnimation()
    {
        if (_RunningAnimation != null)
        {
            StopCoroutine(_RunningAnimation);
            _RunningAnimation = null;
        }
        Color newColor = MyImage.color;
        newColor.a = 0;
        MyImage.color = newColor;
    }
}
