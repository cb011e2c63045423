using UnityEngine;

// when playing Assault mode, the player can also be targeted
public class AssaultPlayerTargetController : PlayerTargetController
{
	//////////////////////////////////////////////////////////////////////////
	public override bool CanTargetPlayer()
	{
		// Scripts use this test only
		return true;
	}

	//////////////////////////////////////////////////////////////////////////
	protected override bool BulletImmunity()
	{
		// The player is immune to bullets only while it has a cover controller that reports being
		// in cover.
		return Sniper.Instance.gameObject.GetComponent<CoverController>() != null && Sniper.Instance.gameObject.GetComponent<CoverController>().InCover;
	}
}
