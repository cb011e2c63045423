/*
 * On entering full cover, clears Hurt and resets the three glancing-hit triggers so none fires
 * later.
 */
using UnityEngine;

public class OnEnterFullCover : StateMachineBehaviour {
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetBool("Hurt", false);
		animator.ResetTrigger("GlancingHit1");
		animator.ResetTrigger("GlancingHit2");
		animator.ResetTrigger("GlancingHit3");
	}
}
