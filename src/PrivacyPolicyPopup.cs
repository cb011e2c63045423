/*
 * Singleton popup for the privacy policy. Awake registers the instance and hides the object, and
 * PolicyClicked opens the configured link. ContinueClicked records acceptance in save data,
 * reports it to analytics, hides the popup and plays a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using GameClient.Analytics;

public class PrivacyPolicyPopup : MonoBehaviour, ISingleton
{
	public string privacyPolicyLink;

	public Text title;
	public Text description;
	public Text policy;
	public Text cnt;

	public static PrivacyPolicyPopup Instance;

	private void Awake()
	{
		PrivacyPolicyPopup.Instance = this;
		SingletonList.Add(Instance);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// OnDestroy calls this to remove the instance from the singleton list and clear the static
	/// reference.
	/// </summary>
	public void Destroy()
	{
		SingletonList.Remove(Instance);
		PrivacyPolicyPopup.Instance = null;
	}

	public void LocalizeText()
	{
	}

	void OnDestroy()
	{
		Destroy();
	}

	public void PolicyClicked()
	{
		// Open Privacy Policy
		Application.OpenURL(privacyPolicyLink);
	}

	public void ContinueClicked()
	{
		// Set player accepted privacy policy.  Proceed to next popup.
		SaveData.Instance.PrivacyPolicy = true;

		AnalyticsManager.eventProcessor.OnEulaAccepted();

		gameObject.SetActive(false);

		AudioManager.Instance.PlaySound("ui_button_click_basic");
	}
}
