/*
 * Shows an in-app purchase offer for one store category and reports back when the offer is closed.
 * InitForCategory picks a primary trade from the category and fills the title, price, buy button
 * and per-item quantity icons from it. Only after that does it keep the data context and trade,
 * and IsTradeAvailable reports whether that happened. Purchase starts the store purchase and waits
 * on it through a coroutine that the online manager runs. Finish is reached from RejectOffer or
 * from a successful purchase; it clears the offer and invokes the callback from
 * SetFinishedCallback, so SetFinishedCallback has to be called after InitForCategory, which resets
 * it.
 */
using System;
using System.Globalization;
using GameClient.Online.Controllers;
using GameClient.Online.DataModel;
using GameClient.Online.Services;
using GameClient.Store;
using HFXOnline.Houston.DataModel;
using UnityEngine;
using UnityEngine.UI;

namespace Cyvemex.UI
{
	public class ConsumablesAd : MonoBehaviour, IStorePurchaseResponder
	{
		public delegate void OnFinishConsumablesPrompt();

		[SerializeField]
		private Text m_TitleText;

		[SerializeField]
		private ConsumablesAdItemIcon[] m_ItemIcons;

		[SerializeField]
		private Text m_PackPriceText;

		[SerializeField]
		private Button m_BuyButton;

		private OnFinishConsumablesPrompt m_finishedCallback;

		private StoreDataContext m_dataContext;

		private StoreData.PrimaryTrade m_offeredTrade;

		public bool IsTradeAvailable()
		{
			return m_offeredTrade != null;
		}

		public void InitForCategory(string categoryIdentifier)
		{
			// Everything is reset first, so a manager that is not initialized, absent store data
			// or a category without a trade all leave IsTradeAvailable false.
			m_dataContext = null;
			m_offeredTrade = null;
			m_finishedCallback = null;
			if (HfxOnlineManager.IsInitialized)
			{
				StoreData storeData = HfxOnlineManager.Instance.controller.GetStoreData();
				if (storeData == null)
				{
					return;
				}
				StoreDataContext storeDataContext = new StoreDataContext(storeData, TimeManager.Now, this);
				StoreData.PrimaryTrade primaryTrade = FindBestPrimaryTrade(storeDataContext, categoryIdentifier);
				if (primaryTrade != null)
				{
					InitVisualsForTrade(storeDataContext, primaryTrade);
					m_dataContext = storeDataContext;
					m_offeredTrade = primaryTrade;
				}
			}
		}

		public void SetFinishedCallback(OnFinishConsumablesPrompt finishedCallback)
		{
			m_finishedCallback = finishedCallback;
		}

		public void Purchase()
		{
			if (m_offeredTrade != null && m_dataContext != null)
			{
				// Raycasts stay blocked until OnConsumablePurchaseComplete turns them back on, so
				// the buy button cannot start a second purchase while one is pending.
				GetComponent<CanvasGroup>().blocksRaycasts = false;
				HfxOnlineManager instance = HfxOnlineManager.Instance;
				IPurchaseOperation purchase = instance.controller.GetServiceInterface<IInAppPurchaseService>().BuyProduct(m_offeredTrade.productId);
				instance.ExecuteCoroutine(m_dataContext.WaitForPurchase(purchase, m_offeredTrade, OnConsumablePurchaseComplete));
			}
		}

		public void RejectOffer()
		{
			Finish();
		}

		public void OnBundleAwarded(StoreBundle bundleAward, StoreBundle dummyCost)
		{
		}

		/// <summary>
		/// Returns the first trade id in the category's list that resolves to a primary trade, with
		/// no other ranking; for example, ids [7, 3] where 7 has no primary trade give trade 3. The
		/// result is null when the category is not found or no id resolves.
		/// </summary>
		private StoreData.PrimaryTrade FindBestPrimaryTrade(StoreDataContext storeDataContext, string categoryIdentifier)
		{
			StoreData.PrimaryTrade result = null;
			StoreData.Category category = storeDataContext.storeData.FindCategory(categoryIdentifier, StringComparison.Ordinal);
			if (category != null)
			{
				foreach (uint tradeId in category.tradeIds)
				{
					StoreData.PrimaryTrade primaryTrade = storeDataContext.storeData.FindPrimaryTrade(tradeId);
					if (primaryTrade != null)
					{
						result = primaryTrade;
						break;
					}
				}
				return result;
			}
			return result;
		}

		/// <summary>
		/// For each icon it looks up the item class of the icon's consumable type. The icon is
		/// shown only if some item the trade gives has a "class" parameter equal to that class,
		/// compared ignoring case, and it is labelled with the quantity, for example "x 5".
		/// </summary>
		private void InitVisualsForTrade(StoreDataContext dataContext, StoreData.PrimaryTrade trade)
		{
			IOnlineController controller = HfxOnlineManager.Instance.controller;
			ProductInfo productInfo = controller.GetServiceInterface<IProductInfoService>().GetProductInfo(trade.productId);
			m_TitleText.text = productInfo.localizedTitle;
			m_PackPriceText.text = productInfo.formattedPrice;
			m_BuyButton.interactable = controller.GetServiceInterface<IInAppPurchaseService>().CanMakePurchaseRequest();
			foreach (ConsumablesAdItemIcon itemIcon in m_ItemIcons)
			{
				string itemClass = ConsumableManager.k_consumableItemClassDict[itemIcon.consumableType];
				bool hasMatchingItem = false;
				foreach (StoreData.ItemQuantity getting in trade.gettings)
				{
					StoreData.Item item = dataContext.storeData.database.m_itemDict[getting.itemId];
					string paramValue = item.GetParamValue("class");
					if (string.Compare(paramValue, itemClass, StringComparison.OrdinalIgnoreCase) == 0)
					{
						itemIcon.SetQuantityText(string.Format("x {0}", getting.quantity.ToString(CultureInfo.InvariantCulture)));
						hasMatchingItem = true;
						break;
					}
				}
				itemIcon.gameObject.SetActive(hasMatchingItem);
			}
		}

		/// <summary>
		/// On failure the offer is kept and the prompt stays open, and raycasts are restored in
		/// both cases so the player can try again or reject.
		/// </summary>
		private void OnConsumablePurchaseComplete(bool wasPurchaseSuccessful)
		{
			if (wasPurchaseSuccessful)
			{
				Finish();
			}
			GetComponent<CanvasGroup>().blocksRaycasts = true;
		}

		private void Finish()
		{
			// The callback is copied and the fields are cleared before it is invoked, so a
			// callback that calls InitForCategory again does not have its new state wiped
			// afterwards.
			OnFinishConsumablesPrompt callback = m_finishedCallback;
			m_offeredTrade = null;
			m_dataContext = null;
			m_finishedCallback = null;
			callback();
		}
	}
}
