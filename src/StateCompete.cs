/*
 * Animator state behaviour that clears the AtEndOfState bool on entry and sets it once the state
 * passes 95% of its normalized time.
 */
using UnityEngine;

public class StateCompete : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("AtEndOfState", false);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // For example, a 2 s clip sets the flag after about 1.9 s, and it stays set until the next
        // entry.
        if (stateInfo.normalizedTime > 0.95f)
        {
            animator.SetBool("AtEndOfState", true);
        }
    }
}
