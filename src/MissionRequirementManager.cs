/*
 * Declares an empty serializable MissionRequirements type inside a FlowSingleton.
 */
using System;

public class MissionRequirementManager : FlowSingleton
{
	[Serializable]
	public class MissionRequirements
	{
	}
}
