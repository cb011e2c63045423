/*
 * Lets only one sequence be Current at a time. SetSequence aborts whatever was running and claims
 * the slot. Abort, which also runs whenever any sequence is disabled, flags the current sequence
 * and stops its coroutine.
 */
using UnityEngine;

public class FrontEndAnimationSequence : MonoBehaviour {

    protected bool abort = false;
    protected Coroutine currentAnimation = null;

    public static FrontEndAnimationSequence Current { get; private set; }

    public Coroutine CurrentAnimation
    {
        get { return currentAnimation; }
    }

    protected void SetSequence()
    {
        Abort();
        Current = this;
    }

    public static void Abort()
    {
        if (Current != null)
        {
            Current._Abort();
            Current = null;
        }
    }

    protected virtual void _Abort()
    {
        abort = true;
        if (currentAnimation != null)
        {
            StopCoroutine(currentAnimation);
            currentAnimation = null;
        }
    }

    private void OnDisable()
    {
        Abort();
    }
}
