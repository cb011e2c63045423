/*
 * Idle action that is always eligible and keeps running until the player sniper is in line of
 * sight or the team has at least one spawned unit, at which point it returns false.
 */
namespace AI.Actions
{
    public class AIAction_WaitForTargets : AIAction
    {
        public AIAction_WaitForTargets() {}

        public override bool IsPossible()
        {
            return true;
        }
        
        public override bool UpdateAction()
        {
            if (m_Controller.HasLOS(m_Controller.PlayerSniper)) // your sniper is there
            {
                return false;
            }
            if (MultiplayerMission.SingletonInstance.GetSpawnedUnits(MultiplayerManager.Instance.Team).Count > 0)
            {
                // your units are there
                return false;
            }
            return true;
        }
    }
}
