/*
 * Turns a knob percentage into the zoom value. With the profile's reverse setting on, it is
 * flipped (0.3 becomes 0.7), then set as the meter target and reported to UIManager. Start copies
 * the setting to the meter.
 */
using UnityEngine;

public class ZoomSlider : MonoBehaviour 
{
	public Meter FillMeter;

	void Awake () 
	{
		FillMeter = transform.GetComponentInChildren<Meter>();
	}

	void Start()
	{
		FillMeter.Reverse = GameClient.PersistentData.PlayerProfile.Instance.reverseZoomSlider;
	}

	public void UpdateValue (float pct) 
	{
		if(FillMeter != null)
		{
			if(GameClient.PersistentData.PlayerProfile.Instance.reverseZoomSlider)
			{
				pct = 1.0f - pct;
			}
			
			FillMeter.SetTargetValue(pct);
			UIManager.Instance.ChangedZoomSlider(pct);
		}
	}
}
