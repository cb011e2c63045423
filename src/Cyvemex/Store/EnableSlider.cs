/*
 * On each enable, the toggle shows the profile's slider setting, or off when there is no save
 * data; SetToggle hands the toggle's own state to the profile.
 */
using GameClient.PersistentData;
using UnityEngine;
using UnityEngine.UI;

namespace Cyvemex.Store
{
    public class EnableSlider : Toggle
    {
		protected override void OnEnable ()
		{
			base.OnEnable ();
            isOn = SaveData.Instance != null && PlayerProfile.Instance.enableSlider;
        }

        public void SetToggle(bool on)
        {
            PlayerProfile.Instance.SetSliderEnabled(this.isOn);
        }
    }
}
