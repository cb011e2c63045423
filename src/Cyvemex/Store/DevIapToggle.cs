using UnityEngine.UI;

namespace Cyvemex.Store
{
    /// <summary>
    /// A standard toggle used in the dev ops controls.
    /// May only be used to adjust settings stored in SaveData.
    /// Those directly control the IAP code path to use dev codes.
    /// DO NOT SHIP THE TOGGLE IN AN ON POSITION IN A RELEASE BUILD!
    /// </summary>
	public class DevIapToggle : Toggle
	{
		protected override void OnEnable()
		{
			base.OnEnable ();
			// Shows off when no save data exists yet.
			isOn = SaveData.Instance != null && SaveData.Instance.DevIapEnabled;
		}

		public void SetDevIapEnabled(bool on)
		{
			SaveData.Instance.DevIapEnabled = on;
		}

	}
}
