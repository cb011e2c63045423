/*
 * Shows the player's cash and gold as invariant-culture numbers, read only when the component is
 * enabled, so later changes appear after re-enabling.
 */
using System.Globalization;
using GameClient;
using GameClient.Localization.UI;
using GameClient.PersistentData;
using UnityEngine;

public class CurrencyDisplay : MonoBehaviour
{
	[SerializeField]
	protected LocalizedText m_softCurrencyText;

	[SerializeField]
	protected LocalizedText m_hardCurrencyText;

	public void OnEnable()
	{
		this.m_softCurrencyText.text = PlayerInventory.Instance.cash.ToString(CultureInfo.InvariantCulture);
		this.m_hardCurrencyText.text = PlayerInventory.Instance.gold.ToString(CultureInfo.InvariantCulture);
	}
}
