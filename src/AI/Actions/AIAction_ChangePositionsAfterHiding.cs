/*
 * Vantage-change action that is eligible right after a hide action, unless a reposition happened
 * recently.
 */
namespace AI.Actions
{
    public class AIAction_ChangePositionsAfterHiding : AIAction_ChangeVantage
    {
        public AIAction_ChangePositionsAfterHiding () {}

        public override bool IsPossible()
        {
            // IsSubclassOf matches every concrete hide action, because AIAction_Hide itself is
            // abstract.
            if (!m_Controller.HasRepositionedRecently && (m_Controller.LastAction != null) &&
                (m_Controller.LastAction.GetType().IsSubclassOf(typeof(AIAction_Hide))))
            {
                return true;
            }
            return false;
        }
    }
}
