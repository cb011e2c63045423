/*
 * Modal popup filled from a Context holding a title, a message, an optional image and up to four
 * button actions. Show lays out the text and reveals each button whose action is set, by raising
 * its CanvasGroup alpha. It then rewires that button's click to run the action, play a click sound
 * and ask PopupManager to hide. Hide sets every alpha back to 0. Awake must run before Show,
 * because it caches the CanvasGroups and starts every button hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GenericPopup : PopupWindow
{
    /// <summary>
    /// A null action keeps that button hidden. Reset clears the text, image and actions but leaves
    /// enableBackgroundClose as it is.
    /// </summary>
    public class Context
    {
        public string titleString;
        public string messageString;
        public Sprite image;

        public UnityAction okAction;
        public UnityAction cancelAction;
        public UnityAction continueAction;
        public UnityAction backAction;

        public bool enableBackgroundClose = false;

        public void Reset()
        {
            titleString = null;
            messageString = null;
            image = null;

            okAction = null;
            cancelAction = null;
            continueAction = null;
            backAction = null;
        }
    }

    public Text titleText;
    public Image image;
    public Text messageText;
    public Text fullMessageText;
    public Button OKbutton;
    public Button cancelButton;
    public Button backButton;
    public Button continueButton;

    /// <summary>
    /// Kept so the background-tap handlers call the actions of the context shown most recently.
    /// </summary>
    Context currentContext = null;

    CanvasGroup OKbuttonCanvasGroup;
    CanvasGroup cancelButtonCanvasGroup;
    CanvasGroup backButtonCanvasGroup;
    CanvasGroup continueButtonCanvasGroup;

   
	/// <summary>
	/// Each of the four buttons needs a CanvasGroup. Buttons are hidden by alpha only and stay
	/// active objects.
	/// </summary>
	void Awake ()
    {
        OKbuttonCanvasGroup = OKbutton.GetComponent<CanvasGroup>();
        OKbuttonCanvasGroup.alpha = 0;

        cancelButtonCanvasGroup = cancelButton.GetComponent<CanvasGroup>();
        cancelButtonCanvasGroup.alpha = 0;

        backButtonCanvasGroup = backButton.GetComponent<CanvasGroup>();
        backButtonCanvasGroup.alpha = 0;

        continueButtonCanvasGroup = continueButton.GetComponent<CanvasGroup>();
        continueButtonCanvasGroup.alpha = 0;
    }

    /// <summary>
    /// The context must be a GenericPopup.Context, or the cast throws.
    /// </summary>
    public override void Show(object context)
    {
        currentContext = (Context)context;

        titleText.text = currentContext.titleString;

        // With an image, the message goes in the text beside it. Without one, the full-width text
        // is used and the image is turned off.
        if (currentContext.image != null)
        {
            messageText.enabled = true;
            messageText.text = currentContext.messageString;

            image.enabled = true;
            image.sprite = currentContext.image;

            fullMessageText.enabled = false;
        }
        else
        {
            messageText.enabled = false;

            image.enabled = false;

            fullMessageText.enabled = true;
            fullMessageText.text = currentContext.messageString;
        }

        if (currentContext.okAction != null)
        {      
            OKbuttonCanvasGroup.alpha = 1;

            // Old listeners are cleared first so repeated shows do not stack handlers. On click,
            // the action runs first, then the sound, then the hide.
            OKbutton.onClick.RemoveAllListeners();
            OKbutton.onClick.AddListener(currentContext.okAction);
            OKbutton.onClick.AddListener(PlaySound);
            OKbutton.onClick.AddListener(PopupManager.Instance.Hide);
        }

        if (currentContext.cancelAction != null)
        {
            cancelButtonCanvasGroup.alpha = 1;

            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(currentContext.cancelAction);
            cancelButton.onClick.AddListener(PlaySound);
            cancelButton.onClick.AddListener(PopupManager.Instance.Hide);

            // A background tap also runs the cancel action. The lambda reads currentContext when
            // the tap happens.
            PopupManager.Instance.onTapBackground += (PopupWindow _) =>
            {
                currentContext.cancelAction();
            };
        }

        if (currentContext.backAction != null)
        {
            backButtonCanvasGroup.alpha = 1;

            backButton.onClick.RemoveAllListeners();
            backButton.onClick.AddListener(currentContext.backAction);
            backButton.onClick.AddListener(PlaySound);
            backButton.onClick.AddListener(PopupManager.Instance.Hide);

            PopupManager.Instance.onTapBackground += (PopupWindow _) =>
            {
                currentContext.backAction();
            };
        }

        if (currentContext.continueAction != null)
        {
            continueButtonCanvasGroup.alpha = 1;

            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(currentContext.continueAction);
            continueButton.onClick.AddListener(PlaySound);
            continueButton.onClick.AddListener(PopupManager.Instance.Hide);

            PopupManager.Instance.onTapBackground += (PopupWindow _) =>
            {
                currentContext.continueAction();
            };
        }

        // Decides whether a background tap closes the popup.
        this.AllowTapBackgroundToClose = currentContext.enableBackgroundClose;
    }

    /// <summary>
    /// Alpha is reset and button listeners are cleared so hidden buttons do nothing.
    /// </summary>
    public override void Hide()
    {
        OKbuttonCanvasGroup.alpha = 0;
        cancelButtonCanvasGroup.alpha = 0;
        backButtonCanvasGroup.alpha = 0;
        continueButtonCanvasGroup.alpha = 0;

        OKbutton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();
        backButton.onClick.RemoveAllListeners();
        continueButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Click sound added to every revealed button.
    /// </summary>
    private void PlaySound()
    {
        AudioManager.Instance.PlaySound("ui_button_click_basic");
    }
}
