/*
 * Asset holding a serialized list of combo deployment stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboList : ScriptableObject
{
	public List<ComboDeploymentStats> Combos;
}
