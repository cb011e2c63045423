/*
 * Fills a card widget from a Card or from an owned inventory item. Both Display paths first show
 * the base card's name and picture, and for deployment cards its cost. An owned item then shows
 * its level and resets the picture to white. A card not found in the inventory instead hides cost
 * and level, blanks the name and, if dimIfUnowned is set, greys the picture. Optional texts and
 * roots are null-checked before use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerCardInfoDisplay : MonoBehaviour
{
    public CardImage Picture;
    public Text Cost;
    public Text Level;
    public Text Name;
    public GameObject CostRoot;
    public GameObject LevelRoot;
    [HideInInspector]
    public bool showDetailedPicture = false;
    public bool dimIfUnowned = true;

    [Serializable]
    public class Node
    {
        public GameObject root;
        public Image fill;
        public Image empty;
        public Image outline;
        public void Init(DeploymentCard card)
        {
            if (fill != null) fill.sprite = card.GetNodeFillerIcon();
            if (empty != null) empty.sprite = card.GetNodeFillerIcon();
            if (outline != null) outline.sprite = card.GetNodeIcon();
        }
        public bool Enabled
        {
            get { return root.activeSelf; }
            set { root.SetActive(value); }
        }
        public bool Filled
        {
            get { return fill.enabled; }
            // Setting true also activates the root; setting false only hides the fill and leaves
            // the root's active state unchanged.
            set { Enabled |= value; fill.enabled = value; }
        }
    }

    public void Display(Inventory.Item card)
    {
        DisplayCardStats(card.baseCard);
        DisplayInventoryStats(card);
    }

    public void Display(Card card)
    {
        DisplayCardStats(card);

        // Ownership is decided only by whether the inventory returns an item for this card.
        Inventory.Item inventoryItem = Inventory.GetCard(card);
        if (inventoryItem != null)
        {
            DisplayInventoryStats(inventoryItem);
        }
        else
        {
            if(dimIfUnowned)
            {
                Picture.color = Color.grey;
            }

            // Hides the cost root even for a deployment card whose cost DisplayCardStats just
            // showed.
            if (CostRoot != null) CostRoot.SetActive(false);
            if (LevelRoot != null) LevelRoot.SetActive(false);

            if (Name != null) Name.text = string.Empty;
        }
    }

    private void DisplayCardStats(Card card)
    {
        DeploymentCard deployment = card as DeploymentCard;
        if (deployment != null)
        {
            DisplayDeploymentCard(deployment);
        }
        else if (CostRoot != null)
        {
            CostRoot.SetActive(false);
        }

        if (Name != null)
        {
            Name.text = card.DeploymentName;
        }

        Picture.SetCard(card);
    }

    private void DisplayInventoryStats(Inventory.Item item)
    {
        if(LevelRoot != null) LevelRoot.SetActive(true);
        if(Level != null) Level.text = item.level.ToString();
        // Restores full colour, so a reused widget previously greyed for an unowned card looks
        // normal again.
        Picture.color = Color.white;
    }

    private void DisplayDeploymentCard(DeploymentCard card)
    {
        if (CostRoot != null)
        {
            CostRoot.SetActive(true);
            // Cost comes from the card's server data cast to DeploymentCardServerData.
            if(Cost != null) Cost.text = (card.ServerData as DeploymentCardServerData).DeploymentCost.ToString();
        }
    }

    private void DisplayGearCard(GearCard card)
    {
    }
}
