/*
 * Shoot button for touch input. With an automatic gun, a press sets m_Down and Update fires on
 * every frame the fire rate allows, until pointer up, pointer exit or disable clears it. With any
 * other gun, each press fires once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShootButton : UIButton
{

	private bool m_Down;
	
	void OnDisable()
	{
		base.OnDisable(); 
		
		m_Down = false;
	}
	
	public override void OnPointerDown(PointerEventData eventData)
	{
		if (Sniper.Instance.SniperGun.ServerData.Automatic)
		{
			m_Down = true;
		}

		if( eventData is UnityEngine.EventSystems.PointerEventData )
		{
			PointerEventData mobile_data = eventData as PointerEventData;
			// Reports the pointer id to UIManager as UI use; OnSelect reports -1 instead.
			UIManager.Instance.UsedUI ( mobile_data.pointerId );

			if (Sniper.Instance.SniperGun.ServerData.Automatic == false)
			{
				UIManager.Instance.PressShootButton ();
			}
		}
	}
	
	public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
	{
		//Denote that we are using the UI
		UIManager.Instance.UsedUI (-1); 
	}
	
	void Update()
	{
		if (m_Down && 
		    Sniper.Instance.SniperGun.ServerData.Automatic && 
		    Sniper.Instance.FireRateAllowsShot ())
		{
			UIManager.Instance.PressShootButton ();
		}
	}
	
	public override void OnPointerUp(PointerEventData eventData)
	{
		m_Down = false;
	}
	
	public override void OnPointerExit(PointerEventData eventData)
	{
		m_Down = false;
	}
}
