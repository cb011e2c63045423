/*
 * Targets a spawned unit that is shooting at a base whose health has dropped to the training AI's
 * threshold. IsPossible does the whole search and stores the result in m_BaseAttacker, which
 * GetTarget only returns, so IsPossible must run first for the target to be current. Priority tags
 * are tried in order, then all units, and the first qualifying unit in list order wins rather than
 * the weakest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_TargetUnitAttackingBase : AIAction_TargetingAction
    {
        private InteractiveObject m_BaseAttacker;

        public float BaseHealthThreshold
        {
            get { return m_Controller.TrainingAI.BaseHealthThreshold; }
        }

        protected override float GetSearchTime()
        {
            return UnityEngine.Random.Range(m_Controller.TrainingAI.PriorityUnitSearchTime.x, m_Controller.TrainingAI.PriorityUnitSearchTime.y);
        }

        public override bool IsPossible()
        {
            List<InteractiveObject> spawnedUnits =
                MultiplayerMission.SingletonInstance.GetSpawnedUnits(MultiplayerManager.Instance.Team);
            // A tag whose units include no base attacker does not end the search; the next tag is
            // tried.
            for (int i = 0; i < TrainingAI.TargetPriority.Count; i++)
            {
                string priorityTag = TrainingAI.TargetPriority[i];
                var potentialTargets = spawnedUnits.FindAll(x => x.GetComponent<UnitIdentityStats>() != null && x.GetComponent<UnitIdentityStats>().UnitIdentityTags.Contains(priorityTag));
                if (potentialTargets.Count > 0)
                {
                    m_BaseAttacker = SelectTarget(potentialTargets);
                    if (m_BaseAttacker != null)
                    {
                        return true;
                    }
                }
            }
            // Fallback over every unit, also clearing m_BaseAttacker to null when nothing
            // qualifies.
            m_BaseAttacker = SelectTarget(spawnedUnits);
            return m_BaseAttacker != null;
        }

        private InteractiveObject SelectTarget(List<InteractiveObject> potentialTargets)
        {
            foreach (var unit in potentialTargets)
            {
                MPBaseAIController aiController = unit.GetComponent<MPBaseAIController>();
                // Only units run by an MPBaseAIController in its ShootEnemyState count, and only
                // when that state's target carries an MPBase.
                if (aiController != null && aiController.CurrentState is ShootEnemyState)
                {
                    MPBase baseTarget = (aiController.CurrentState as ShootEnemyState).Target.GetComponent<MPBase>();
                    if (baseTarget != null)
                    {
                        // Compares the base's remaining share of its hit points with the
                        // threshold, inclusive.
                        if (baseTarget.CurrentHitPoints / baseTarget.HitPoints <= BaseHealthThreshold)
                        {
                            return unit;
                        }
                    }
                }
            }
            return null;
        }

        protected override InteractiveObject GetTarget()
        {
            return m_BaseAttacker;
        }
    }
}
