/// <summary>
/// Empty AI state whose constructor sets nothing and overrides no behaviour.
/// </summary>
internal class RunForCoverState : AIState
{
	public RunForCoverState()
	{
	}
}
