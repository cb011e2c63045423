/*
 * Training controller subclass that holds an AI profile and a current action.
 */
namespace AI
{
    public class AIOpponent : MPTrainingController 
    {
        public AIProfile profile;
        private Actions.AIAction m_CurrentAction;
    }
}
