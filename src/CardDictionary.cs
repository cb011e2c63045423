/*
 * Caches a deployment sprite and a detailed sprite per card in a lazily created singleton, so each
 * picture is loaded once. The instance registers itself in SingletonList on creation; Destroy or
 * Clear drops it, and the next access builds a fresh empty one. Setters add an entry for a card on
 * first use, while getters return null for a card with no entry or an unset sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static functions that cache all the card pictures in the game
/// (stops each card from reloading its own picture over & over again)
/// </summary>
public class CardDictionary : ISingleton
{
    /// <summary>
    /// Either sprite may be null while the other is set, since each setter fills only its own
    /// field.
    /// </summary>
    private class CardPictures
    {
        public Sprite Detailed;
        public Sprite Deployment;
    }

    private static CardDictionary _Instance;
    private Dictionary<Card, CardPictures> Data;

    /// <summary>
    /// Every static member goes through here, so any call, even a getter, creates and registers the
    /// instance.
    /// </summary>
    private static CardDictionary Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new CardDictionary();
                _Instance.Data = new Dictionary<Card, CardPictures>();

                SingletonList.Add(_Instance);
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Clears the static reference, so the old dictionary and its sprites are dropped.
    /// </summary>
    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

    /// <summary>
    /// Does nothing when no instance exists yet, so it will not create one just to destroy it.
    /// </summary>
    public static void Clear()
    {
        if (_Instance != null)
        {
            _Instance.Destroy();
        }
    }

    public static void SetDetailed(Card c, Sprite s)
    {
        if (!Instance.Data.ContainsKey(c))
        {
            Instance.Data[c] = new CardPictures();
        }

        Instance.Data[c].Detailed = s;
    }

    public static void SetDeployment(Card c, Sprite s)
    {
        if (!Instance.Data.ContainsKey(c))
        {
            Instance.Data[c] = new CardPictures();
        }

        Instance.Data[c].Deployment = s;
    }

    /// <summary>
    /// Streams all from master list
    /// </summary>
    public static Coroutine LoadAllCardImages()
    {
        return CoroutineStarter.Launch(LoadImages());
    }

    /// <summary>
    /// Loads one card at a time: each ImageLink.LoadImage is yielded on before the next starts.
    /// </summary>
    private static System.Collections.IEnumerator LoadImages()
    {
        // Null and hidden cards are skipped, so hidden cards get no deployment picture from this
        // pass.
        List<Card> cards = MultiplayerDatabase.instance.cards.Where(card => card != null && !card.HideFromUsers).ToList();

        foreach (Card c in cards)
        {
            yield return ImageLink.LoadImage("cards_pictures", c.DeploymentLink, s => SetDeployment(c, s), null);
        }

        yield return null;
    }

    public static Sprite GetDeployment(Card c)
    {
        if (!Instance.Data.ContainsKey(c))
        {
            return null;
        }
        else
        {
            return Instance.Data[c].Deployment;
        }
    }

    public static Sprite GetDetailed(Card c)
    {
        if (!Instance.Data.ContainsKey(c))
        {
            return null;
        }
        else
        {
            return Instance.Data[c].Detailed;
        }
    }
}
