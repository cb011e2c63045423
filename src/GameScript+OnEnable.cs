using System.Collections.Generic;
using UnityEngine;

public partial class GameScript : ScriptableObject
{
	/// <summary>
	/// Unity calls this when the asset loads, and Init calls it again to reset state.
	/// </summary>
	void OnEnable()
	{
		m_Blocked = new List<bool>();
		m_Unblocked = new List<bool>();

		m_ShowOnboarding = false;
		m_OnboardingStarted = false;

        // Start off reserving 10 waits (most is just the player squad)
        for (int i = 0; i < 10; ++i)
        {
            m_Blocked.Add(false);
            m_Unblocked.Add(false);
        }

		// To not display on inspector panel
		hideFlags = HideFlags.HideInInspector;
	}
}
