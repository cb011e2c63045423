/*
 * Animator state behaviour that clears the Shooting flag on entry and, on every update in the
 * state, asks the parent's TargetController, when present, to advance its hurt timer.
 */
using UnityEngine;

public class OnLeaveHurt : StateMachineBehaviour {
 override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		animator.SetBool("Shooting", false);
	}

	override public void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		TargetController target = animator.transform.parent.GetComponent<TargetController>();
		if (target != null) {
			target.UpdateHurtTimer ();
		}
	}

	override public void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		
	}
}
