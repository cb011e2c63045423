using System; // For serialization
using UnityEngine;

/**
 * \brief           Cover Controller
 *                  Manages the Sniper's cover
 */
public class CoverController : MonoBehaviour
{
	public bool InCover;

	[Tooltip ("Camera crouching distance along Y axis - when reloading")]
	[SerializeField] private float Offset;
	[Tooltip ("Camera crouching distance along Y axis - when scoped out")]
	[SerializeField] private float ScopedOutOffset;
	[Tooltip ("Speed at which the character goes to cover")]
	[SerializeField] private float CoverSpeed;
	[Tooltip ("Set to handle the camera as a 1st person one")]
	[SerializeField] public string FirstPersonModel;

	/// <summary>
	/// Set only by TryEnableCover; while false, LateUpdate undoes last frame's offset before
	/// applying the new one.
	/// </summary>
	private bool                 HasModel; // At the moment Fist Person model is the only one with an animator

	private bool                 ForcedCameraPos;
	private float                CurrentOffset;

    public void ResetOffset()
    {
        CurrentOffset = 0;
    }

	private void Awake()
	{
		// Enabled elsewhere; LateUpdate does nothing until then.
		enabled = false; // Start with the script disabled (performance)
		HasModel = false;
	}

	private void LateUpdate()
	{
		// Kept so the previous frame's offset can be subtracted and offsets do not build up each
		// frame.
		float PreviousOffset = CurrentOffset;

		// Do not change the position while the golden bullet is active
		if( GoldenBullet.Instance.isActiveAndEnabled) return;

		// The animator is only here to refer to the weapon's position in the animation
		AnimatorStateInfo AnimationInfo = Sniper.Instance.animator.GetCurrentAnimatorStateInfo(0);

		// First we handle the purely vertical movement caused by reloading
		// Check the cover status
		if(InCover)
		{
			// Go into cover
			if( AnimationInfo.IsName("ScopeUp")   ||
				AnimationInfo.IsName("ScopeDown") ||
				AnimationInfo.IsName("ReboltToScope") ||
				AnimationInfo.IsName("ReboltToIdle") ||
				AnimationInfo.IsName("ReloadToScope") ||
				AnimationInfo.IsName("ReloadToIdle") ||
				AnimationInfo.IsName("ScopeToReload") ||
				AnimationInfo.IsName("IdleToReload") ||
				Sniper.Instance.animator.GetBool("InCover"))
			{
				// Frame-rate based easing toward the offset; a CoverSpeed times delta of 1 or more
				// snaps straight to it.
				CurrentOffset = Mathf.Lerp(CurrentOffset, Offset, CoverSpeed * ScriptManager.Instance.DeltaTime);
			}
		}
		else
		{
			// Exit cover, but only if no movement says any different

			// To stop issues on getting out of cover before the model is fully back on
			if( ScriptManager.Instance.SpawnedInstances.ContainsKey(FirstPersonModel) )
			{
				// Only if the script is set
	 			if( ScriptManager.Instance.SpawnedInstances[FirstPersonModel].PathController.InTransit() ||
					ScriptManager.Instance.SpawnedInstances[FirstPersonModel].PathController.IsRotating() )
				{
					CurrentOffset = Mathf.Lerp (CurrentOffset, 0, CoverSpeed * ScriptManager.Instance.DeltaTime);
				}
			}

			// The same states as above except the two into-reload transitions, so the scoped-out
			// offset is not applied while going into a reload.
			if( AnimationInfo.IsName("ScopeUp")   ||
				AnimationInfo.IsName("ScopeDown") ||
				AnimationInfo.IsName("ReboltToScope") ||
				AnimationInfo.IsName("ReboltToIdle") ||
				AnimationInfo.IsName("ReloadToScope") ||
				AnimationInfo.IsName("ReloadToIdle") ||
				Sniper.Instance.animator.GetBool("InCover"))
			{
				// Check whether we're still scoped in, then move the camera back to its original position a bit for game play
				if(Sniper.Instance.IsZoomed() == false && Sniper.Instance.GetComponent<InteractiveObject>().CurrentHitPoints > 0)
				{
					CurrentOffset = Mathf.Lerp(CurrentOffset, ScopedOutOffset, CoverSpeed * ScriptManager.Instance.DeltaTime);
				}
				else
				{
					CurrentOffset = Mathf.Lerp (CurrentOffset, 0, CoverSpeed * ScriptManager.Instance.DeltaTime);
				}
			}
		}

		// Apply the new Y-axis value
		Vector3 temp = Sniper.Instance.gameObject.transform.localPosition;

		// With the first person model present, the offset is added on top without removing the old
		// one, so position tracking is left to the model's own motion.
		if((String.IsNullOrEmpty(FirstPersonModel)) || !HasModel  )
		{
			// Reset to before changing with cover (unless it's the dude)
			temp.y -= PreviousOffset;
		}

		// And smooth leavage out of cover
		temp.y += CurrentOffset;

		// Give the updated value to the camera
		Sniper.Instance.gameObject.transform.localPosition = temp;
	}

	public bool TryEnableCover()
	{
		// Can't go to cover if we're in transit of the first person model (doesn't allow the exit to play properly if we're not resetting properly below)
		if( !String.IsNullOrEmpty(FirstPersonModel) )
		{
			// Only if the script is set
			if( ScriptManager.Instance.SpawnedInstances.ContainsKey(FirstPersonModel) )
			{
                // The model has been instantiated
                HasModel = true;

                // Can't cover if we're in the middle of transit
                InteractiveObject Model = ScriptManager.Instance.SpawnedInstances[FirstPersonModel];
                // A model without a PathController never blocks cover.
                if ( Model.GetComponent<PathController>() != null &&
				    Model.GetComponent<PathController>().InTransit() )
				{
					return false;
				}
			}
			else
			{
				// The model isn't here, carry on doesn't matter
				HasModel = false;
			}
		}

		// Start to go into cover
		InCover = true;

		// Can succeed
		return true;
	}

	public void DisableCover()
	{
		InCover = false;
	}
}
