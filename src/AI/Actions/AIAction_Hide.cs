/*
 * Shared hiding behaviour. Start stops aiming, hides the player AI and draws a cover time between
 * the two CoverDuration components. Each update subtracts the script delta time and keeps the
 * action running while time remains.
 */
using System;
using UnityEngine;

namespace AI.Actions
{
    public abstract class AIAction_Hide : AIAction
    {
        private float m_Timer;

        private float CoverTime
        {
            get { return UnityEngine.Random.Range(TrainingAI.CoverDuration.x, TrainingAI.CoverDuration.y); }
        }

        protected override void StartHelper()
        {
            m_Controller.Aiming = false;
            PlayerAIController.Hide();
            m_Timer = CoverTime;
        }
        
        public override bool UpdateAction()
        {
            m_Timer -= ScriptManager.Instance.DeltaTime;
            return m_Timer > 0f;
        }
    }
}
