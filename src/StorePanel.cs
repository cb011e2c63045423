/*
 * Base class for the store purchase panels, holding the title, price, quantity, buy button, icon
 * and percent-increase references they share. The card, crate and currency panels each fill these
 * from their own data in their own BuildPanel, and each adds its own listener to the buy button.
 */
using GameClient.Online;
using GameClient.Store;
using HFXOnline.Houston.DataModel;
using HfxLocalization;
using SniperRemote.Client;
using SniperRemote.Dtos;
using UnityEngine;
using UnityEngine.UI;
using GameClient.Analytics;

/// <summary>
/// this is the base class for all purchase panels.  It governs the common details.
/// </summary>
public abstract class StorePanel : MonoBehaviour
{
    #region Serialized Fields
        [Tooltip("The name of the item.")]
        [SerializeField]
        protected Text m_Title;

        [Tooltip("The text which displays the price.")]
        [SerializeField]
        protected Text m_PriceText;

        [SerializeField]
        [Tooltip("The text which shows the quantity of the thing the player gets.")]
        protected Text m_QuantityText;

        [Tooltip("The button the user taps to make the purchase.")]
        [SerializeField]
        protected Button m_BuyButton;

        [Tooltip("The icon for the item")]
        [SerializeField]
        protected Image m_Icon;

        /// <summary>
        /// StoreCurrencyPanel checks only this parent for null. When it is set, m_PercentIncrease
        /// must also be set.
        /// </summary>
        [SerializeField]
        protected GameObject m_PercentIncreaseParent;

        [SerializeField]        
        protected Text m_PercentIncrease;
    #endregion

    public GameObject PanelCallout;
    public Text CalloutText;
    
}
