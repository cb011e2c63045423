/// <summary>
/// Deploys a squad for the local team: OnActivate finds this card's slot in the team's troop deck,
/// then launches SC_SquadScript with the lane passed as option, spawning RequiredSpawn
/// reinforcements 0.35 seconds apart.
/// </summary>
public class DeploySquadCard : SpecialCard
{
    private string SpawnPoint;

    public override void OnActivate(int team, int level, UnityEngine.Vector3 position, float option)
    {
        if (team == MultiplayerManager.Instance.Team) {
            // Falls back to slot 0 when no deck card shares this DeploymentName.
            int deckIndex = 0;
            for (int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++) {
                if (MultiplayerMission.SingletonInstance.decks[team][i].baseCard.DeploymentName == this.DeploymentName) {
                    deckIndex = i;
                    break;
                }
            }
            GameScript.LaunchSubscript(SC_SquadScript.Subscript(team, deckIndex, (int)option, RequiredSpawn, 0.35f));
        }
    }

    public override float GetOptionParameter(int team)
    {
        if (team == MultiplayerManager.Instance.Team) {
            return MultiplayerMission.SingletonInstance.SpawnLane;
        }
        else {
            return UnityEngine.Random.Range(1, 3);
        }
    }
}
