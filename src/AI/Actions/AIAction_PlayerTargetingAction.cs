/*
 * Targeting base whose target is always the player sniper, and which counts repeated shots at the
 * same player vantage.
 */
namespace AI.Actions
{
    public abstract class AIAction_PlayerTargetingAction : AIAction_TargetingAction
    {
        public void TrackPlayerVantage()
        {
            int vantagePointIndex = m_Controller.PlayerSniper.GetComponent<MPPlayerAIController>().CurrentVantageIndex;
            // A new vantage restarts the count at 1; e.g. after a call at vantage 2, another call
            // at 2 makes the count 2, and a call at 3 resets it to 1.
            if (vantagePointIndex != m_Controller.LastVantagePlayerShot)
            {
                m_Controller.LastVantagePlayerShot = vantagePointIndex;
                m_Controller.NumTimesPlayerShotAtLastVantage = 1;
            }
            else
            {
                m_Controller.NumTimesPlayerShotAtLastVantage += 1;
            }
        }
        
        protected override InteractiveObject GetTarget()
        {
            return m_Controller.PlayerSniper;
        }
    }
}
