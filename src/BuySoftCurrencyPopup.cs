/*
 * Popup that offers to trade one currency amount for another, filling its message with both
 * amounts and wiring the Yes button to the caller's action.
 */
using UnityEngine;
using UnityEngine.UI;
using HfxLocalization;

public class BuySoftCurrencyPopup : PopupWindow
{

    public Text text;
    public Button YesButton;

    public class BuySCContext
    {
        public int scAmount;
        public int hcAmount;
        public System.Action onYes;
    }

    public override void Show(object context)
    {
        // Contexts of any other type leave the popup unchanged.
        if (context is BuySCContext)
        {
            BuySCContext bscc = (BuySCContext) context;
            // Clearing listeners first stops actions from earlier Show calls stacking on the same
            // button.
            YesButton.onClick.RemoveAllListeners();
            YesButton.onClick.AddListener(() =>
            {
                bscc.onYes();
            });

            text.text = TextLocalizationHelper.ExpandArgumentPlaceholders("$[1399:Trade in your gold to get cash?]",
                bscc.scAmount.ToString(), bscc.hcAmount.ToString());
        }
  
    }
}
