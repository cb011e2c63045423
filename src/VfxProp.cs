/*
 * Prop that owns a particle effect: set up on spawn, firing at once if triggerOnSpawn, updated
 * each tick, and the object switched off when the update reports done.
 */
using UnityEngine;

public class VfxProp : InteractiveObject
{
    public ParticleEffects particleEffects;
    public bool triggerOnSpawn = true;
        
    #region Super Class Methods

    public override void OnSpawn(float angle, string waypoint)
    {
    	base.OnSpawn(angle, waypoint);

    	particleEffects.Init(transform, triggerOnSpawn);
    }
    
    protected override void Tick()
    {
    	base.Tick();
    	
    	bool done = particleEffects.Update();
    	
    	if(done)
    	{
    		Deactivate();
    	}
    }
    
    #endregion
    
    public virtual void Trigger()
    {
    	particleEffects.Trigger();
    }
    
    public virtual void Deactivate()
    {
    	particleEffects.Uninit();
    	// After this, Tick no longer runs while the object is inactive.
    	gameObject.SetActive(false);
    }

}
