/*
 * Squad member that joins the squad when activated and updates its UI marker each tick. A hit
 * restarts a one-second hurt timer and sets the low-health flag; while that timer runs the marker
 * shows a hit state, otherwise it shows marking, a contextual action, movement or idle, in that
 * order of priority.
 */
using UnityEngine;

public class Squaddie : Character
{

    private float HurtTimer;

    public bool Marking = false;

    /// <summary>
    /// Fraction of full hit points; e.g. 20 of 100 gives 0.2, at or below 0.25, so the low-health
    /// flag is set.
    /// </summary>
    public float LowHealthWarning = 0.25f;

    #region Super class functions
    
    public override void ActivateInstance()
    {
        base.ActivateInstance();

        // Squad.Instance must exist before any squaddie is activated.
        Squad.Instance.AddSquaddie(this);
    }
    
    public override void Hit (float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
    {
        
        base.Hit(damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);
        
        HurtTimer = 1.0f;
        
		bool disable = (CurrentHitPoints / (float)HitPoints) <= LowHealthWarning;

		UIManager.Instance.SetLowHealth(UIIndex, disable); 
    }
    
    protected override void Tick()
    {
        base.Tick();
        
        UpdateMarker();
        
        // Scaled by game speed and allowed to go negative; only whether it is above zero matters.
        HurtTimer -= Time.deltaTime * ScriptManager.Instance.GameSpeed;
    }
    
    #endregion
    
    public void UpdateMarker()
    {
        // A negative UIIndex means no UI entry, so no marker is set.
        if(UIIndex >= 0)
        {

            if(HurtTimer > 0.0f )
            {
                InteractiveObject io = GetComponent<InteractiveObject>();
                // Red versus regular hit uses a fixed quarter of max hit points, read from the
                // first InteractiveObject on this object, independent of LowHealthWarning.
                if( io.CurrentHitPoints > io.HitPoints * 0.25f )
                {
                    //regular hit
                    UIManager.Instance.CharacterUIPool[UIIndex].SetMarker(3);
                    UIManager.Instance.CharacterUIPool[UIIndex].SetBackground(1);
                }
                else
                {
                    //red hit
                    UIManager.Instance.CharacterUIPool[UIIndex].SetMarker(4);
                    UIManager.Instance.CharacterUIPool[UIIndex].SetBackground(2);
                }
            }
            else
            {
                PathController pathCtrl = PathController;
                UIManager.Instance.CharacterUIPool[UIIndex].SetBackground(0);
                if (Marking)
                {
                    //blue hit
                    UIManager.Instance.CharacterUIPool[UIIndex].SetMarker(5);
                }
                else if(GetComponentsInChildren<Animator>()[0].GetInteger("PlayContextual") > 0)
                {
                    //contextual
                    UIManager.Instance.CharacterUIPool[UIIndex].SetMarker(2);
                }
                else if(pathCtrl != null && pathCtrl.InTransit())
                {
                    //moving
                    UIManager.Instance.CharacterUIPool[UIIndex].SetMarker(1);
                }
                else
                {
                    //regular
                    UIManager.Instance.CharacterUIPool[UIIndex].SetMarker(0);
                }   
            }
        }
    }
}
