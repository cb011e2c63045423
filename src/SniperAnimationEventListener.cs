/*
 * Forwards each public callback, such as those that an Animator's animation events invoke by name,
 * to the same-named method on the assigned Sniper. m_Sniper must be set, or every call throws.
 */
using UnityEngine;

public class SniperAnimationEventListener : MonoBehaviour
{
	public Sniper m_Sniper;
	
    public void OnMagOut() 
	{
		m_Sniper.OnMagOut();
	}
	
	public void OnMagIn() 
	{
		m_Sniper.OnMagIn();
	}
	
    public void OnBoltCycle() 
	{
		m_Sniper.OnBoltCycle();
	}

    public void OnBoltOut()
    {
        m_Sniper.OnBoltOut();
    }

    public void OnBoltIn()
    {
        m_Sniper.OnBoltIn();
    }
	
    public void OnBodyFall() 
	{
        m_Sniper.OnBodyFall();
	}
}
