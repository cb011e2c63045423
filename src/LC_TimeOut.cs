/*
 * Reports a loss once ScriptManager.TimeSpent reaches AvailableTime, after the delay.
 */
using UnityEngine;

public class LC_TimeOut : LoseCondition {
	public float AvailableTime;
	
	public override bool Evaluate ()
	{
		return (ScriptManager.Instance.TimeSpent >= AvailableTime && base.Evaluate());
	}
}
