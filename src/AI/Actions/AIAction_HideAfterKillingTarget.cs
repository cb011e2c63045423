/*
 * Hide action that is eligible whenever the controller's KilledLastTarget flag is set, and that
 * uses the shared cover timer.
 */
namespace AI.Actions
{
    public class AIAction_HideAfterKillingTarget : AIAction_Hide
    {
        public AIAction_HideAfterKillingTarget () {}

        public override bool IsPossible()
        {
            if (m_Controller.KilledLastTarget)
            {
                return true;
            }
            return false;
        }
    }
}
