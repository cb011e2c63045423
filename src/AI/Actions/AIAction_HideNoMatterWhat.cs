/*
 * Hide action that is always eligible and uses the shared cover timer.
 */
namespace AI.Actions
{
    public class AIAction_HideNoMatterWhat : AIAction_Hide
    {
        public AIAction_HideNoMatterWhat()
        {
        }

        public override bool IsPossible()
        {
            return true;
        }
    }
}
