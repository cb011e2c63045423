/*
 * Base for vantage-change actions. Start stops aiming, hides the player AI, resets
 * ChangeVantageIndex and draws a wait between the two CoverDuration components. Each update counts
 * the wait down. When it expires, the action reports a move to a new vantage index, sets
 * HasRepositionedRecently and ends.
 */
using System;
using UnityEngine;

namespace AI.Actions
{
    public abstract class AIAction_ChangeVantage : AIAction
    {
        private float m_Timer;

        private float m_ChangeVantageTime
        {
            get { return UnityEngine.Random.Range(TrainingAI.CoverDuration.x, TrainingAI.CoverDuration.y); }
        }
        protected virtual int m_TargetVantage
        {
            get {
                // Integer Random.Range excludes its maximum, so the candidates are 0 to 4, and
                // locked indices are drawn again.
                int targetVantageIndex = UnityEngine.Random.Range(0, 5);
                while (TugOWar.Instance.IsVantageLocked(targetVantageIndex))
                {
                    targetVantageIndex = UnityEngine.Random.Range(0, 5);
                }
                return targetVantageIndex;
            }
        }

        protected override void StartHelper()
        {
            m_Controller.Aiming = false;
            PlayerAIController.Hide();
            m_Controller.ChangeVantageIndex = 0;
            m_Timer = m_ChangeVantageTime;
        }
        
        public override bool UpdateAction()
        {
            m_Timer -= ScriptManager.Instance.DeltaTime;
            if (m_Timer <= 0f)
            {
                int newVantageIndex = m_TargetVantage;
                // 1 - Team turns team index 0 into 1 and 1 into 0.
                MultiplayerManager.Instance.OnChangeVantagePoint(1 - MultiplayerManager.Instance.Team, newVantageIndex);
            }
            if (m_Timer <= 0f)
            {
                m_Controller.HasRepositionedRecently = true;
                return false;
            }    
            else
            {
                return true;
            }
        }
    }
}
