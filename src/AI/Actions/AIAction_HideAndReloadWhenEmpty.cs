/*
 * Hide action taken when ammo reaches zero. Its update runs on the gun's reload delay rather than
 * the cover timer, and afterwards it refills ammo to the training AI's full amount.
 */
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_HideAndReloadWhenEmpty : AIAction_Hide
    {
        private float m_ReloadTimer;
        
        public AIAction_HideAndReloadWhenEmpty () {}
        
        public override bool IsPossible()
        {
            if (m_Controller.CurrentAmmo == 0)
            {
                return true;
            }
            return false;
        }

        protected override void StartHelper()
        {
            // The base start still stops aiming and hides the player AI.
            base.StartHelper();
            m_ReloadTimer = m_Controller.TrainingAI.EquippedGun.UIReloadDelay;
        }
        
        public override bool UpdateAction()
        {
            m_ReloadTimer -= ScriptManager.Instance.DeltaTime;
            if (m_ReloadTimer <= 0f)
            {
                // The refill happens on the update where the timer crosses zero, which is the same
                // update that returns false.
                m_Controller.CurrentAmmo = m_Controller.TrainingAI.Ammo;
            }
            return m_ReloadTimer > 0f;
        }
    }
}
