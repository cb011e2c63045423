/// <summary>
/// Holds ten static events that onboarding missions subscribe to with += and that callers raise
/// through the matching static On* methods. A raise runs every handler subscribed at that moment,
/// in subscription order, before the On* call returns. Because the events are static, all instances
/// share them. Creating an instance runs ClearEvents and drops every handler registered before it,
/// so a mission must subscribe after the manager is constructed.
/// </summary>
public class OnboardingEventManager
{	
	/// <summary> 
	/// Clears the event managers
	/// </summary>
	public OnboardingEventManager()
	{
		// Also removes handlers that other code attached earlier, because the events belong to the
		// type, not to this instance.
		ClearEvents();
	}

	// Event delegates.
	public delegate void PlayerShot(int team);
	public delegate void PlayerDeath(int team);
	public delegate void NPCShot(string target, int shooterTeam);
	public delegate void FriendlyNPCDeath(string unit, bool killedByPlayer);
	public delegate void EnemyNPCDeath(string unit, bool killedByPlayer);
	public delegate void UnitDeployed(string unit, int team);
	public delegate void LaneChange(int team, int lane);
	public delegate void VantageChanged(int team, int newVantage);
	public delegate void AutoDeploySet(int buttonIndex);
	public delegate void BaseDestroyed(int team, int lane);

	// Event listeners.
	public static event PlayerShot Event_PlayerShot;
	public static event PlayerDeath Event_PlayerDeath;
	public static event NPCShot Event_NPCShot;
	public static event FriendlyNPCDeath Event_FriendlyNPCDeath;
	public static event EnemyNPCDeath Event_EnemyNPCDeath;
	public static event UnitDeployed Event_UnitDeployed;
	public static event LaneChange Event_LaneChange;
	public static event VantageChanged Event_VantageChanged;
	public static event AutoDeploySet Event_AutoDeploySet;
	public static event BaseDestroyed Event_BaseDestroyed;

	//////////////////////////////////////////////////
	// --------------- // Methods // --------------- //
	
	/// <summary>
	/// Clears the events
	/// </summary>
	public void ClearEvents()
	{
		// Assigning null removes all handlers at once, whereas a -= only removes one matching
		// delegate.
		Event_PlayerShot = null;
		Event_PlayerDeath = null;
		Event_NPCShot = null;
		Event_FriendlyNPCDeath = null;
		Event_EnemyNPCDeath = null;
		Event_UnitDeployed = null;
		Event_LaneChange = null;
		Event_VantageChanged = null;
		Event_AutoDeploySet = null;
		Event_BaseDestroyed = null;
	}
	
	// Generic functions for doing more specific callbacks that can be hooked into subscripts.
	public static void OnPlayerShot(int team)
	{
		// Without this check, raising an event that has no subscribers would throw a
		// NullReferenceException.
		if (Event_PlayerShot != null)
		{
			Event_PlayerShot( team );
		}
	}
	
	public static void OnPlayerDeath(int team)
	{
		if (Event_PlayerDeath != null)
		{
			Event_PlayerDeath( team );
		}
	}

	public static void OnNPCShot(string target, int shooterTeam)
	{
		if (Event_NPCShot != null)
		{
			Event_NPCShot( target, shooterTeam );
		}
	}
	
	public static void OnFriendlyNPCDeath(string unit, bool killedByPlayer)
	{
		if (Event_FriendlyNPCDeath != null)
		{
			Event_FriendlyNPCDeath( unit, killedByPlayer );
		}
	}

	public static void OnEnemyNPCDeath(string unit, bool killedByPlayer)
	{
		if (Event_EnemyNPCDeath != null)
		{
			Event_EnemyNPCDeath( unit, killedByPlayer );
		}
	}
	
	/// <summary>
	/// Raised for units of either team, so subscribers such as Callback_UnitDeployed filter by
	/// comparing team with MultiplayerManager.Instance.EnemyTeam.
	/// </summary>
	public static void OnUnitDeployed(string unit, int team)
	{
		if (Event_UnitDeployed != null)
		{
			Event_UnitDeployed( unit, team );
		}
	}
	
	public static void OnLaneChange(int team, int lane)
	{
		if (Event_LaneChange != null)
		{
			Event_LaneChange( team, lane );
		}
	}
	
	public static void OnVantageChanged(int team, int newVantage)
	{
		if (Event_VantageChanged != null)
		{
			Event_VantageChanged( team, newVantage );
		}
	}

	public static void OnAutoDeploySet(int buttonIndex)
	{
		if (Event_AutoDeploySet != null)
		{
			Event_AutoDeploySet(buttonIndex);
		}
	}
	
	/// <summary>
	/// Handlers get the owning team of the destroyed base plus its lane index; PVP_Onboarding1 only
	/// sets baseDestroyed when that team equals EnemyTeam.
	/// </summary>
	public static void OnBaseDestroyed(int team, int lane)
	{
		if (Event_BaseDestroyed != null)
		{
			Event_BaseDestroyed( team, lane );
		}
	}
}
