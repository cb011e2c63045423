/*
 * Base for AI behaviours stored as Unity assets. Init binds the action to a training controller.
 * StartAction then registers it as the controller's current action and runs the subclass start
 * hook, and CompleteAction clears the current action again. Subclasses decide eligibility in
 * IsPossible and return true from UpdateAction to keep running.
 */
using UnityEngine;

namespace AI.Actions
{
    public abstract class AIAction: ScriptableObject
    {
        protected MPTrainingController m_Controller;
        public bool Interuptable;

        /// <summary>
        /// Init must run before StartAction and before any accessor, because they all read
        /// m_Controller.
        /// </summary>
        public void Init (MPTrainingController controller)
        {
            m_Controller = controller;
            InitHelper();
        }
        protected virtual void InitHelper() {}

        public void StartAction()
        {
            m_Controller.CurrentAction = this;
            StartHelper();
        }
        protected virtual void StartHelper() {}

        public void CompleteAction()
        {
            m_Controller.CurrentAction = null;
        }
        protected virtual void CompleteHelper() {}

        public abstract bool IsPossible();
        public abstract bool UpdateAction();

        protected InteractiveObject OwnerInteractiveObject
        {
            get { return m_Controller.Owner; }
        }
        
        protected MPPlayerAIController PlayerAIController
        {
            get { return m_Controller.PlayerAIController; }
        }
        
        protected MPTrainingAI TrainingAI
        {
            get { return m_Controller.TrainingAI; }
        }
    }
}
