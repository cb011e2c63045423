/// <summary>
/// Runs a timed call for reinforcements: the constructor marks the state as alert, clears any
/// target waypoint and starts the call on the owner's UI slot, and Tick counts frame time down,
/// then raises the global alert, stops the UI call and returns false.
/// </summary>
internal class CallForBackupState : AIState
{
	private AIController Owner;
	private float m_AlertTimer;

	public CallForBackupState(AIController _Owner, float time)
	{
		Owner = _Owner;
		IsAlertState = true;
		m_AlertTimer = time;
		PathController pathController = Owner.Owner.PathController;
		if (pathController != null)
		{
			pathController.ClearTargetWaypoint();
		}
		int uiIndex = Owner.GetComponent<InteractiveObject>().UIIndex;
		UIManager.Instance.CharacterUIPool[uiIndex].CallReinforcements();
	}

	public override bool Tick()
	{
		m_AlertTimer -= ScriptManager.Instance.DeltaTime;
		if (m_AlertTimer <= 0f)
		{
			ScriptManager.Instance.AlertTriggered = true;
			int uiIndex = Owner.GetComponent<InteractiveObject>().UIIndex;
			UIManager.Instance.CharacterUIPool[uiIndex].StopCallingReinforcements();
			return false;
		}
		return true;
	}
}
