/*
 * Mission coroutine that makes one Spawn call for a scripted guard archetype, yields once, then
 * ends.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GameScript_BranchTest : GameScript
{
	public override IEnumerator MissionScript()
	{
		Spawn ("JohnTheGuard", "PatrollingGuard", AIArchetype.Scripted, "WP002", 0.0f, false);
		yield return 0;
	}
}
