/*
 * Shows a price by turning on one icon-and-text slot for each currency with a positive amount in a
 * PriceBundle and hiding the rest. Slots are set up in the inspector. Display hides each slot
 * first, then re-enables it only when its amount is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays multipliable sets of icons and prices for gold, blueprints, and real money
/// (for a bundle price or a single item price).
/// </summary>
public class CostDisplay : MonoBehaviour 
{
    public enum CurrencyType
    {
        Cash,
        Gold,
        Blueprints,
    }
    
    [System.Serializable]
    public class Currency
    {
        public CurrencyType type;
        public Graphic icon;
        public Text price;
        [Tooltip("If not empty, will disable this instead of the image and text")]
        public GameObject priceRoot;

        /// <summary>
        /// With priceRoot set, the whole group is toggled; otherwise the icon and text are toggled
        /// and the icon color is reset to white, so any tint must be applied after enabling.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (priceRoot != null)
            {
                priceRoot.SetActive(enabled);
            }
            else
            {
                icon.enabled = enabled;
                icon.color = Color.white;
                price.enabled = enabled;
            }
        }

        public void SetIcon(Sprite sprite)
        {
            // Each SetIcon overload does nothing unless icon is the matching graphic type.
            if (icon is Image)
            {
                var image = icon as Image;
                image.sprite = sprite;
            }
        }

        public void SetIcon(SVGImporter.SVGAsset sprite)
        {
            if (icon is SVGImporter.SVGImage)
            {
                var image = icon as SVGImporter.SVGImage;
                image.vectorGraphics = sprite;
            }
        }

        public void SetColor(Color c)
        {
            if (icon != null)
            {
                icon.color = c;
            }
        }
    }

    public Currency[] currencies;

    public void Display(PriceBundle cost, Card card = null)
    {
        for (int i = 0; i < currencies.Length; ++i)
        {
            var curr = currencies[i];
            curr.SetEnabled(false);

            switch (curr.type)
            {
                case CurrencyType.Blueprints:
                    if (cost.Blueprints > 0)
                    {
                        // A blueprint cost needs a card for its rarity color; without one the slot
                        // stays hidden and the rest of this iteration is skipped.
                        if (card == null) continue;
                        curr.SetEnabled(true);
                        // The tint is set after SetEnabled, which would otherwise reset it to
                        // white.
                        curr.SetColor(MultiplayerDatabase.GetRarityColor(card.ServerData.Rarity));
                        curr.price.text = cost.Blueprints.ToString();
                    }
                    break;
                case CurrencyType.Cash:
                    if (cost.Cash > 0)
                    {
                        curr.SetEnabled(true);
                        curr.price.text = cost.Cash.ToString();
                    }
                    break;
                case CurrencyType.Gold:
                    if (cost.Gold > 0)
                    {
                        curr.SetEnabled(true);
                        curr.price.text = cost.Gold.ToString();
                    }
                    break;
            }
        }
    }
}
