/// <summary>
/// Squad card whose behaviour comes entirely from DeploySquadCard.
/// </summary>
public class SC_TrooperSquad : DeploySquadCard
{
}
