/*
 * Loops a staggered fade over a list of parts. Early in AnimationTime the parts start one after
 * another, and each fades for IndividualAnimationTimePercentage of AnimationTime. After a further
 * PauseTime every part resets and the cycle repeats. Enabling the object starts the loop, and
 * disabling it stops and resets everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
    public List<GameObject> Parts = new List<GameObject>();
    private List<I_AnimationPart> _Parts = new List<I_AnimationPart>();

    public float AnimationTime = 1;
    public float PauseTime = .5f;
    public float IndividualAnimationTimePercentage = 70;

    private float _TotalTime;
    private float _TimeElapsed;

    private float _StartingIntervals;

    private int _LastActivatedIndex = -1;
    private Coroutine _RunningAnimation;

    private void Start()
    {
        foreach (GameObject Part in Parts)
        {
            _Parts.Add(Part.GetComponent<I_AnimationPart>());
        }
        ResetAnimation();

        _TotalTime = AnimationTime + PauseTime;
        // For example, AnimationTime 1, 70 percent and three parts give a 0.3 s starting period.
        // Parts start at 0, 0.1 and 0.2 s, each fades for 0.7 s, and with PauseTime 0.5 the loop
        // restarts at 1.5 s.
        float startingPeriod = AnimationTime - AnimationTime * (IndividualAnimationTimePercentage / 100);
        _StartingIntervals = startingPeriod / _Parts.Count;
    }

    private void OnEnable()
    {
        RunAnimation();
    }

    private void OnDisable()
    {
        StopAnimation();
    }

    public void RunAnimation()
    {
        ResetAnimation();
        StopAnimationCoroutine();
        _RunningAnimation = StartCoroutine("Animate");
    }

    public void StopAnimation()
    {
        StopAnimationCoroutine();
        ResetAnimation();
    }

    private void StopAnimationCoroutine()
    {
        if (_RunningAnimation != null)
        {
            StopCoroutine(_RunningAnimation);
            _RunningAnimation = null;
        }
    }

    private IEnumerator Animate()
    {
        while(true)
        {
            // The part index is the elapsed time divided by the spacing. The checks start each
            // part once per cycle and ignore indexes past the last part.
            int newActivatedIndex = (int)(_TimeElapsed / _StartingIntervals);
            if(newActivatedIndex != _LastActivatedIndex && newActivatedIndex < _Parts.Count && newActivatedIndex >= 0)
            {
                _Parts[newActivatedIndex].StartAnimation(AnimationTime * (IndividualAnimationTimePercentage / 100));
                _LastActivatedIndex = newActivatedIndex;
            }

            _TimeElapsed += Time.deltaTime;

            if (_TimeElapsed >= _TotalTime)
            {
                // Resets the alphas, the time and the index, so the next frame starts the first
                // part again.
                ResetAnimation();
            }

            yield return null;
        }
    }

    private void ResetAnimation()
    {
        foreach (I_AnimationPart Part in _Parts)
        {
            if (Part != null)
            {
                Part.ResetAnimation();
            }
        }
        _TimeElapsed = 0;
        _LastActivatedIndex = -1;
    }
}
