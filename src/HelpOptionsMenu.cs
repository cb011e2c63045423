/*
 * Help and options panel: Awake wires each of the four buttons to open an external page through
 * Application.OpenURL and shows the signed-in user name in the ID text.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpOptionsMenu : MonoBehaviour 
{
	public Button customerCare;
	public Button termsOfUse;
	public Button privacyButton;
	public Button faqButton;
	public Text playfabIdText;

	public string storePageIos;
	public string storeCodeIos;
	public string storePageAndroid;
	public string storeCodeAndroid;
	public string privacyURL;
	public string termsOfUseURL;
	public string faqURL;
	public string faqGameCode;

	private void Awake()
	{
		// Each listener only forwards to a private opener, so changing a target touches only that
		// opener.
		customerCare.onClick.AddListener(() =>
		{
            OpenStoreRate();
		});
		termsOfUse.onClick.AddListener(() =>
		{
			OpenTermsOfUse();
		});
		privacyButton.onClick.AddListener(() =>
		{
			OpenPrivacyPolicy();
		});
        faqButton.onClick.AddListener(() =>
        {
            OpenFAQ();
        });

        playfabIdText.text = "ID: " + SocialManager.UserName;
	}

	private void OpenStoreRate()
	{
		// The link is the page and the code joined into one URL string.
		Application.OpenURL(storePageAndroid + storeCodeAndroid);
	}
	private void OpenTermsOfUse()
	{
		Application.OpenURL(termsOfUseURL);
	}
	private void OpenPrivacyPolicy()
	{
		Application.OpenURL(privacyURL);
	}
	private void OpenFAQ()
	{
        Application.OpenURL("https://support.studio.example/en-US");
	}
}
