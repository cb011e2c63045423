/*
 * Picks the enemy standing closest, along x, to a field edge chosen by team, preferring enemies
 * tagged with the earliest matching target priority entry. IsPossible only needs one known enemy,
 * and the search time is random within the unit search range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_TargetUnitNearBase : AIAction_TargetingAction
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
            if (m_Controller.Enemies.Count == 0)
                return null;

            // Team other than 0 measures from FieldCorner1's x, team 0 from FieldCorner2's; only
            // the x coordinate is used.
            float boardEdge = (MultiplayerManager.Instance.Team != 0 ? TugOWar.Instance.FieldCorner1 : TugOWar.Instance.FieldCorner2).x;

            for (int i = 0; i < TrainingAI.TargetPriority.Count; i++)
            {
                string priorityTag = TrainingAI.TargetPriority[i];
                var potentialTargets = m_Controller.Enemies.FindAll(x => x.GetComponent<UnitIdentityStats>() != null  && x.GetComponent<UnitIdentityStats>().UnitIdentityTags.Contains(priorityTag));
                // The first tag with any match decides the pool, so a nearer enemy with a later
                // tag is not considered.
                if (potentialTargets.Count > 0 )
                {
                    return SelectTarget(potentialTargets, boardEdge);
                }
            }
            return SelectTarget(m_Controller.Enemies, boardEdge);
        }
        private InteractiveObject SelectTarget(List<InteractiveObject> potentialTargets, float boardEdge)
        {
            InteractiveObject target = null;
            float minDist = float.MaxValue;

            float x, dist;
            foreach (var potentialTarget in potentialTargets)
            {
                x = potentialTarget.transform.position.x;
                // With the edge at x = -50, enemies at -40 and 10 are 10 and 60 away, so the one
                // at -40 is chosen; on a tie the first in the list stays.
                dist = Mathf.Abs(x - boardEdge);
                if (dist < minDist)
                {
                    minDist = dist;
                    target = potentialTarget;
                }
            }
            return target;
        }
    }
}
