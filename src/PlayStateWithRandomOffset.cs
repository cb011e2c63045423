using UnityEngine;

// Plays an animator state, with a randomized offset on its timer

public class PlayStateWithRandomOffset : MonoBehaviour 
{
	public string stateName = "FlashingLights";

	private void Start () 
	{
		Animator animator = GetComponent<Animator>();
		// Seeding from the instance ID gives each object a stable offset per run; it also resets
		// the shared global Random state.
		Random.InitState(animator.gameObject.GetInstanceID());
		// The normalized time is in 0 to 1, so the state starts anywhere within one cycle.
		animator.Play(stateName, 0, Random.value);
	}
}
