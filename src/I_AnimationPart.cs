/*
 * Declares a nine-position grid alignment and an interface for timed, resettable animation parts.
 */
using UnityEngine;

public enum Alignment
{
    TopLeft = 0, TopCenter = 1, TopRight = 2,
    MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
    BottomLeft = 6, BottomCenter = 7, BottomRight = 8
}

public interface I_AnimationPart
{
    void StartAnimation(float animationTimeForThisPartInSeconds);
    void ResetAnimation();
}
