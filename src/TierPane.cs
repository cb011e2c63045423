/*
 * Fills one arena pane from the tier database: header texts, a map preview sprite, and three card
 * lists for units, gear and the tier's guns, then wires a button that opens the tier's crate info
 * popup. Each card list spawns copies of a shared template under its list root and hides its root
 * when nothing was spawned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TierPane : MonoBehaviour
{
    [Serializable]
    public class CardList
    {
        public GameObject root;
        public Transform listRoot;

        /// <summary>
        /// One context object is shared by all cards in this list; each click writes its card into
        /// it just before showing the popup.
        /// </summary>
        private CardInfoPopup.Context cardContext = new CardInfoPopup.Context { showButtons = false };

        public void SpawnCard(Card reference, GameObject template)
        {
            GameObject spawned = Instantiate(template, listRoot) as GameObject;
            CardImage cardImage = spawned.GetComponent<CardImage>();

            // show card info
            if (!(reference is Blueprint))
            {
                Button button = spawned.GetComponent<Button>();
                // Blueprints get no popup listener, and a spawned template without a Button gets
                // none either.
                if (button != null)
                {
                    button.onClick.AddListener(() =>
                    {
                        cardContext.card = reference;
                        PopupManager.Instance.Show(PopupManager.EPopupType.CardInfo, cardContext);
                    });
                }
            }

            cardImage.SetCard(reference);
            spawned.SetActive(true);
            // Spawning activates the list root, so a list that receives any card is visible even
            // before UpdateVisibility runs.
            root.SetActive(true);
        }

        public void UpdateVisibility()
        {
            // Hides the whole section when no card was spawned under listRoot.
            root.SetActive(listRoot.childCount > 0);
        }
    }

    public Text arenaNumberText;
    public Text arenaNameText;
    public Text arenaLocationText;
    public Image arenaImage;
    public Text arenaVantageCountText;
    public Text medalsRequiredText;
    public CardList unitCards;
    public CardList perkCards;
    public CardList gunCards;
    public GameObject cardTemplate;
    public Button crateButton;

    public void Init(int tierLevel)
    {
        TierDatabase.TierData tierData = TierDatabase.Main.GetTierData(tierLevel);
        MultiplayerMissionData missionData = tierData.MissionData;

        arenaNumberText.text = string.Format("ARENA {0}", tierLevel);
        arenaNameText.text = missionData.Location;
        arenaLocationText.text = missionData.Package.Region.Location;

        // Loads the preview by its link; on failure the sprite is cleared so no earlier image
        // stays shown.
        SpriteDictionary.LoadSprite(this, "pvp_map_previews", missionData.PreviewImageLink, s => arenaImage.sprite = s, () => arenaImage.sprite = null);

        int vantageCount = missionData.BlueVantageData.Count;
        arenaVantageCountText.text = string.Format("{0} VANTAGES", vantageCount);
        medalsRequiredText.text = tierData.ServerData.MedalThreshold.ToString();

        // cards
        List<Card> dbCards = MultiplayerDatabase.instance.cards;
        int i;

        for (i = 0; i < dbCards.Count; ++i)
        {
            Card card = dbCards[i];

            // Only cards of exactly this tier that are not hidden are shown; cards that are
            // neither deployment nor gear cards are skipped.
            if (card.ServerData.Tier != tierLevel || card.HideFromUsers)
            {
                continue;
            }

            if (card is DeploymentCard)
            {
                unitCards.SpawnCard(card, cardTemplate);
            }
            else if (card is GearCard)
            {
                perkCards.SpawnCard(card, cardTemplate);
            }
        }

        List<Gun> tierGuns = tierData.Guns;

        for (i = 0; i < tierGuns.Count; ++i)
        {
            // Guns are shown through their blueprints, and guns without one are left out.
            Blueprint gunblueprint = tierGuns[i].GetBluePrint();

            if (gunblueprint != null)
            {
                gunCards.SpawnCard(gunblueprint, cardTemplate);
            }
        }

        unitCards.UpdateVisibility();
        perkCards.UpdateVisibility();
        gunCards.UpdateVisibility();

        // Listeners are only added here, so calling Init twice on one pane would spawn every card
        // again and open the popup twice per click.
        TierCrateInfoScreen.Context context = new TierCrateInfoScreen.Context { tier = tierLevel, tierData = tierData };

        // tier rewards popup
        crateButton.onClick.AddListener(() =>
        {
            PopupManager.Instance.Show(PopupManager.EPopupType.TierCrateInfo, context);
        });
    }
}
