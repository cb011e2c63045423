/*
 * Animator state behaviour that passes a state's enter and exit to the menu's transition component
 * as start and end callbacks, choosing the show or hide pair from the state field set on that
 * state in the animator. It looks for FrontEndMenuTransitionAnimation on the animator's own object
 * first, then takes the TransitionAnimation of a FrontEndMenu found among its parents.
 */
using UnityEngine;

public class FrontEndTransitionBehaviour : StateMachineBehaviour
{
    public enum TransitionState
    {
        Show,
        Hide
    }
    /// <summary>
    /// Chosen per state in the animator to decide which pair of callbacks it raises.
    /// </summary>
    public TransitionState state;

    /// <summary>
    /// Entering the state raises the start callback.
    /// </summary>
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

        FrontEndMenuTransitionAnimation handler = animator.GetComponent<FrontEndMenuTransitionAnimation>();
        if (handler == null)
        {
            handler = animator.GetComponentInParent<FrontEndMenu>().TransitionAnimation;
        }

        if (handler != null)
        {
            switch (state)
            {
                case TransitionState.Show:
                    {
                        handler.OnShowStart();
                        break;
                    }
                case TransitionState.Hide:
                    {
                        handler.OnHideStart();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Exiting the state raises the end callback, which is what clears the handler's Animating
    /// flag.
    /// </summary>
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        FrontEndMenuTransitionAnimation handler = animator.GetComponent<FrontEndMenuTransitionAnimation>();
        if (handler == null)
        {
            handler = animator.GetComponentInParent<FrontEndMenu>().TransitionAnimation;
        }

        if (handler != null)
        {
            switch (state)
            {
                case TransitionState.Show:
                    {
                        handler.OnShowEnd();
                        break;
                    }
                case TransitionState.Hide:
                    {
                        handler.OnHideEnd();
                        break;
                    }
            }
        }
    }
}
