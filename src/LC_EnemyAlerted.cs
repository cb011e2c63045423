/*
 * Reports a loss once ScriptManager flags an alert and the base class delay has run out.
 */
using UnityEngine;

public class LC_EnemyAlerted : LoseCondition {
	public bool OnHurt;
	public bool OnMiss; //like casting a flare
	
	public bool OnSight;
	
	public float ImpactDistance;
	public float SightDistance;
	public float SightAngle;
	
	
	public override bool Evaluate ()
	{
		return (ScriptManager.Instance.AlertTriggered && base.Evaluate());
	}
}
