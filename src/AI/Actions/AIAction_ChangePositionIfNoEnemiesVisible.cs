/*
 * Vantage-change action that is eligible only when the controller hasn't repositioned recently,
 * the team has spawned units, no enemies are listed and the player sniper isn't in line of sight.
 */
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_ChangePositionIfNoEnemiesVisible : AIAction_ChangeVantage
    {
        public AIAction_ChangePositionIfNoEnemiesVisible () {}

        public override bool IsPossible()
        {
            if ((!m_Controller.HasRepositionedRecently) &&
                (MultiplayerMission.SingletonInstance.GetSpawnedUnits(MultiplayerManager.Instance.Team).Count > 0) &&
                (m_Controller.Enemies.Count == 0) && !m_Controller.HasLOS(m_Controller.PlayerSniper))
            {
                return true;
            }
            return false;
        }
    }
}
