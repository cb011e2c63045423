/*
 * Picks the enemy with the fewest current hit points as the AI's target, preferring enemies tagged
 * with the earliest matching entry of the training AI's target priority list. IsPossible only
 * needs one known enemy, and the search time is drawn at random from the unit search range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_TargetNearestDeath : AIAction_TargetingAction
    {
        protected override float GetSearchTime()
        {
            return UnityEngine.Random.Range(m_Controller.TrainingAI.UnitSearchTime.x, m_Controller.TrainingAI.UnitSearchTime.y);
        }

        public override bool IsPossible()
        {
            if (m_Controller.Enemies.Count > 0) return true;
            return false;
        }

        protected override InteractiveObject GetTarget()
        {
            // Tags are tried in list order, and the first tag with any match decides the pool, so
            // a low-health enemy with a later tag loses to a healthier one with an earlier tag.
            for (int i=0;i<TrainingAI.TargetPriority.Count;i++)
            {
                string priorityTag = TrainingAI.TargetPriority[i];
                var potentialTargets = m_Controller.Enemies.FindAll(x => x.GetComponent<UnitIdentityStats>() != null  && x.GetComponent<UnitIdentityStats>().UnitIdentityTags.Contains(priorityTag));
                if (potentialTargets.Count > 0)
                {
                    return SelectTarget(potentialTargets);
                }
            }
            return SelectTarget(m_Controller.Enemies);
        }

        private InteractiveObject SelectTarget(List<InteractiveObject> potentialTargets)
        {
            // Starting at float.MaxValue lets the first enemy always win the first comparison; an
            // empty list returns null.
            float target = float.MaxValue;
            InteractiveObject interactiveTarget=null;
            foreach (var pot in potentialTargets)
            {
                float health = pot.CurrentHitPoints;
                // Strict less-than keeps the first enemy seen on a tie, e.g. two enemies at 50 hit
                // points resolve to the earlier one in the list.
                if (health < target)
                {
                    target= health;
                    interactiveTarget = pot;
                }
            }

            return interactiveTarget;
        }
    }
}
