/*
 * Hide action that is eligible when the previous action was a targeting action; IsSubclassOf
 * matches every concrete subclass of the abstract targeting base.
 */
namespace AI.Actions
{
    public class AIAction_HideAfterShooting : AIAction_Hide
    {
        public AIAction_HideAfterShooting () {}

        public override bool IsPossible()
        {
            if ((m_Controller.LastAction != null) &&
                (m_Controller.LastAction.GetType().IsSubclassOf(typeof(AIAction_TargetingAction))))
            {
                return true;
            }
            return false;
        }
    }
}
