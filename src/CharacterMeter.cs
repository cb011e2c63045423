/*
 * Draws a value across a row of meter segments, each worth ValuePerMeter: whole segments are shown
 * in full, the next one is partly filled, and any after that are hidden.
 */
using UnityEngine;

public class CharacterMeter : Meter
{
	public override void UpdateGraphics()
	{
		// how many full meters are there?
		int fullMeterCount = (int)((CurrentValue / ValuePerMeter));
		// Truncation counts only whole segments. For example, CurrentValue 250 and ValuePerMeter
		// 100 over four segments gives two full segments, a half-filled third and a fourth that is
		// off.
		fullMeterCount = System.Math.Min(fullMeterCount, Meters.Count);
		// display only as many full ones as we have
		for (int i = 0; i < fullMeterCount; i++)
		{
			// Segments are hidden instead while IsDisplayingOffMeter is true.
			Meters[i].SetActive(!IsDisplayingOffMeter());
			Meters[i].transform.localScale = new Vector3(1,1,1);
		}

		// fractionally fill the next meter
        if (fullMeterCount < Meters.Count)
        {
            float remainder = (CurrentValue - fullMeterCount * ValuePerMeter) / ValuePerMeter;

            int index = fullMeterCount;
            bool selfActive = Meters[index].activeInHierarchy;
            bool parentActive = !IsDisplayingOffMeter();
            if( selfActive != parentActive )
            {
                Meters[index].SetActive(parentActive);
            }
            UnityEngine.UI.Image image = Meters[index].GetComponent<UnityEngine.UI.Image>();
            // Image fill needs a sprite; without one, the segment is scaled along its axis
            // instead.
            if( image.sprite != null )
            {
                image.fillAmount = remainder;
            }
            else
            {
                RectTransform rect = Meters[index].GetComponent<RectTransform>();
                if (Vertical)
                {
                    rect.localScale = new Vector3(rect.localScale.x, remainder, rect.localScale.z);
                }
                else
                {
                    rect.localScale = new Vector3(remainder, rect.localScale.y, rect.localScale.z);
                }
            }
        }
		
		// turn off the rest
		for (int i = fullMeterCount+1; i < Meters.Count; i++)
		{
			Meters[i].SetActive(false);
		}
	}
}
