/*
 * Shows a card as two stacked UI images: a backing sprite chosen by the card's rarity and the
 * card's deployment picture. With no card, it shows the common backing and hides the picture. When
 * the picture is not ready yet, SetCard or SetGunCard records the pending card in m_loadingCard
 * and starts a coroutine that waits for the load. Once the load finishes, the coroutine applies
 * the sprites only if that card is still the pending one, so a late result for an earlier card is
 * thrown away.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CardImage : MonoBehaviour
{
    [SerializeField]
    private Image m_backingImage;

    [SerializeField]
    private Image m_cardImage;

    /// <summary>
    /// Handle of the current load coroutine. It is stopped before a new load starts and set to null
    /// once a load applies its result.
    /// </summary>
    private Coroutine cardLoad;

    /// <summary>
    /// The card whose picture is being awaited. The coroutine compares against it to decide whether
    /// its result is still wanted.
    /// </summary>
    private Card m_loadingCard;

    public Color color
    {
        get
        {
            // The getter reads only the picture's tint, or white when that image is unassigned,
            // while the setter tints both images.
            return (!(m_cardImage == null)) ? m_cardImage.color : Color.white;
        }
        set
        {
            if (m_backingImage != null)
            {
                m_backingImage.color = value;
            }
            if (m_cardImage != null)
            {
                m_cardImage.color = value;
            }
        }
    }

    public void SetCard(Card card)
    {
        // Clearing this first makes any in-flight load for an earlier card bail out, even when the
        // new card needs no load.
        m_loadingCard = null;
        if (card != null)
        {
            m_backingImage.sprite = MultiplayerDatabase.GetCardBackingImage(card.ServerData.Rarity);
            m_cardImage.sprite = card.GetDeploymentPicture();
            m_cardImage.enabled = true;
            // A null sprite means the picture isn't loaded; the image stays enabled so the sprite
            // shows once the coroutine assigns it.
            if (m_cardImage.sprite == null)
            {
                if (cardLoad != null)
                {
                    StopCoroutine(cardLoad);
                }
                m_loadingCard = card;
                cardLoad = CoroutineStarter.Launch(LoadCardCoroutine(card));
            }
        }
        else
        {
            m_backingImage.sprite = MultiplayerDatabase.GetCardBackingImage(ItemRarity.Common);
            m_cardImage.enabled = false;
        }
    }

    /// <summary>
    /// Same flow as SetCard, using the gun's blueprint as the card, but m_loadingCard is left
    /// untouched unless a new load starts.
    /// </summary>
    public void SetGunCard(Gun gun)
    {
        Blueprint bluePrint = gun.GetBluePrint();
        if (bluePrint != null)
        {
            m_backingImage.sprite = MultiplayerDatabase.GetCardBackingImage(bluePrint.ServerData.Rarity);
            m_cardImage.sprite = bluePrint.GetDeploymentPicture();
            m_cardImage.enabled = true;
            if (m_cardImage.sprite == null)
            {
                if (cardLoad != null)
                {
                    StopCoroutine(cardLoad);
                }
                m_loadingCard = bluePrint;
                cardLoad = CoroutineStarter.Launch(LoadCardCoroutine(bluePrint));
            }
        }
        else
        {
            m_backingImage.sprite = MultiplayerDatabase.GetCardBackingImage(ItemRarity.Common);
            m_cardImage.enabled = false;
        }
    }

    private IEnumerator LoadCardCoroutine(Card card)
    {
        yield return card.LoadDeploymentPicture();
        // A mismatch means SetCard or SetGunCard has since moved to another card, so this result
        // is dropped.
        if (m_loadingCard != card)
        {
            yield break;
        }
        m_loadingCard = null;
        cardLoad = null;
        m_backingImage.sprite = MultiplayerDatabase.GetCardBackingImage(card.ServerData.Rarity);
        m_cardImage.sprite = card.GetDeploymentPicture();
    }
}
