/*
 * Aim-and-fire action against the controller's current target. Start turns aiming on and sets an
 * aim delay that depends on whether the previous action was also a shot. Each update runs
 * ProcessAim, which counts the delay down. When the delay expires with line of sight, ProcessAim
 * rolls hit and headshot and spends one round. On the following update aiming ends, and
 * UpdateAction reports the shot to analytics and to the multiplayer manager, then finishes. Losing
 * the target or line of sight ends the action early.
 */
using System;
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_ShootTarget : AIAction
    {
        private float m_AimTimer;
        /// <summary>
        /// These hold the last roll and are read back through GetShotResult; Shot stays false when
        /// aiming ends without firing.
        /// </summary>
        private bool Hit;
        private bool HeadShot;
        private bool Shot;
        
        protected virtual float ShotTime
        {
            get { return m_Controller.TrainingAI.EquippedGun.GetStats(1).FireRate; }
        }
        
        protected float Recoil
        {
            get { return m_Controller.TrainingAI.EquippedGun.ServerData.RecoilRecovery; }
        }

        /// <summary>
        /// A fresh value between the two Accuracy components is drawn on every read, so each shot
        /// gets its own threshold.
        /// </summary>
        protected float Accuracy
        {
            get { return UnityEngine.Random.Range(TrainingAI.Accuracy.x, TrainingAI.Accuracy.y); }
        }
        
        protected float Damage
        {
            get { return TrainingAI.Damage; }
        }
        
        protected float HeadShotChances
        {
            get { return TrainingAI.HeadShotAccuracy; }
        }
        
        private void InitializeAim(InteractiveObject target)
        {
            Shot = false;
            if (m_Controller.LastAction is AIAction_ShootTarget) // If this action is not the first shot
            {
                // A follow-up shot waits the fire-rate time plus half to all of the recoil
                // recovery; e.g. 1.2 + 0.5 * 0.8 = 1.6.
                m_AimTimer = ShotTime + UnityEngine.Random.Range(0.5f, 1f) * Recoil;
            }
            else
            {
                // A first shot waits a delay drawn between the two RecoilRecoveryFactor
                // components.
                m_AimTimer = UnityEngine.Random.Range(m_Controller.TrainingAI.RecoilRecoveryFactor.x, m_Controller.TrainingAI.RecoilRecoveryFactor.y);
            }
        }
        
        public AIAction_ShootTarget () {}
        
        public override bool IsPossible()
        {
            return m_Controller.Target != null;
        }

        protected override void StartHelper()
        {
            m_Controller.Aiming = true;
            if (m_Controller.Target != null)
            {
                InitializeAim(m_Controller.Target);
            }
        }
        
        private bool ProcessAim()
        {
            // Aiming also stops once the owner has no hit points left.
            if ((m_AimTimer >= 0f) && (OwnerInteractiveObject.CurrentHitPoints > 0f)) // is Aiming
            {
                m_AimTimer -= ScriptManager.Instance.DeltaTime;
                if (m_AimTimer <= 0f) // reached the shotSpot
                {
                    if (m_Controller.HasLOS(m_Controller.Target)) // still have LOS
                    {
                        // One roll in [0, 1] decides both outcomes; e.g. a roll of 0.3 with
                        // accuracy 0.5 and headshot chance 0.2 gives a hit but no headshot.
                        float hit = UnityEngine.Random.Range(0f, 1f);
                        Hit = (hit <= Accuracy);
                        HeadShot = (hit <= HeadShotChances);
                        Shot = true;
                        // Ammo drops here at the shot, not when the result is reported, and
                        // reaching 0 makes the reload hide action eligible.
                        m_Controller.CurrentAmmo -= 1;
                    }
                    else // don't have LOS
                    {
                        // Clearing the target makes the next update end the action without
                        // reporting a shot.
                        m_Controller.Target = null;
                    }
                }
                // This also returns true on the update where the timer expires, so the shot is
                // reported one update later.
                return true;
            }
            else // is not aiming
            {
                m_Controller.Aiming = false;
                return false;
            }
        }
        
        private bool GetShotResult(out bool hit, out bool headshot)
        {
            hit = Hit;
            headshot = HeadShot;
            return Shot;
        }
        
        public override bool UpdateAction()
        {
            if (m_Controller.Target == null) // the target is dead
            {
                return false;
            }
            if (!ProcessAim()) // aiming completed
            {
                bool hit;
                bool headshot;
                if (GetShotResult(out hit, out headshot))
                {
                    if (!m_Controller.HasLOS(m_Controller.Target)) // lose LOS
                    {
                        return false;
                    }
                    
                    // Analytics takes counts, so each flag becomes 0 or 1.
                    int count = 0;
                    int hs = 0;
                    if (hit)
                    {
                        count = 1;
                    }
                    if (headshot)
                    {
                        hs = 1;
                    }
                    GameClient.Analytics.AnalyticsManager.valueStore.OnEnemyShotTaken(count, hs);
                    // Every resolved shot, hit or miss, counts as one shot made for EnemyTeam.
                    MultiplayerManager.Instance.ShotsMade(MultiplayerManager.Instance.EnemyTeam, 1);
                    if (hit)
                    {
                        // A hit on the player sniper goes through PlayerShotPlayer; other targets
                        // take Damage scaled by their default multiplier plus the headshot flag,
                        // e.g. 40 * 1.5 sends 60.
                        if (m_Controller.Target == m_Controller.PlayerSniper)
                        {
                            MultiplayerManager.Instance.PlayerShotPlayer(MultiplayerManager.Instance.Team, OwnerInteractiveObject.transform.position, Vector3.zero, Damage);
                        }
                        else
                        {
                            float multiplier = m_Controller.Target.TargetController.GetDefaultDamageMultiplier();
                            MultiplayerManager.Instance.ShotNPC(1 - MultiplayerManager.Instance.Team, m_Controller.Target.Name, OwnerInteractiveObject.transform.position, Vector3.zero, Damage * multiplier, headshot);
                        }
                    }
                    else
                    {
                        // A miss on the player sniper sends a close-miss notice one time in three,
                        // because Random.Range(0, 3) returns 0, 1 or 2.
                        if ((m_Controller.Target == m_Controller.PlayerSniper) && (UnityEngine.Random.Range(0, 3) == 0))
                        {
                            // The sniper instance is chosen by team, and its current vantage index
                            // is sent with the notice.
                            string name = MultiplayerManager.Instance.Team != 0 ? "RedSniper" : "BlueSniper";
                            InteractiveObject target = ScriptManager.Instance.SpawnedInstances[name];
                            int idx = (target.AIController as MPPlayerAIController).CurrentVantageIndex;
                            MultiplayerManager.Instance.NotifyCloseMiss(idx);
                        }
                    }
                }
                // The action ends after aiming, whether or not a shot was fired.
                return false;
            }
            return true;
        }
    }
}
