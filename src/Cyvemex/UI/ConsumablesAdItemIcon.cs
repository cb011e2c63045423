/*
 * One icon in the consumables offer, set in the inspector to a consumable type that ConsumablesAd
 * reads to match trade items before it sets the quantity label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Cyvemex.UI
{
	public class ConsumablesAdItemIcon : MonoBehaviour
	{
		[SerializeField]
		private ConsumableManager.EConsumableType m_ConsumableType;

		[SerializeField]
		private Text m_QuantityText;

		public ConsumableManager.EConsumableType consumableType
		{
			get
			{
				return m_ConsumableType;
			}
		}

		public void SetQuantityText(string s)
		{
			m_QuantityText.text = s;
		}
	}
}
