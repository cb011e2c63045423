/*
 * A Squaddie whose health meter always registers in blue.
 */
using UnityEngine;

public class Hostage : Squaddie
{
	public override void ActivateInstance()
	{
		UIIndex = UIManager.Instance.Register(this, UIManager.Instance.BlueMeterColor, true);
	}
}
