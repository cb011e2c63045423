/*
 * Resets the Shoot trigger on state entry and exit, so a stale trigger cannot start another
 * transition.
 */
using UnityEngine;

public class OnLeaveShoot : StateMachineBehaviour {
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.ResetTrigger("Shoot");
	}

	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.ResetTrigger("Shoot");
	}
}
