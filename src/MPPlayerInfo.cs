/*
 * Carries a player's public profile, troop deck and gear loadout across the network as a Photon
 * custom type. Serialize writes the fields through PhotonHelper in a fixed order, and Deserialize
 * reads them back in that same order. The two sequences must change together, or later fields will
 * be read into the wrong places.
 */
using System;

using UnityEngine;
using ExitGames.Client.Photon;

[Serializable]
public class MPPlayerInfo
{
    public string name;
    public int level;
    public int trophies, tier;
    public string clan;
    public string gun;
    public int gunUpgrades;
    public int country;

    public MultiplayerProfile.Deck deck;
    public MultiplayerProfile.Deck gear;

    /// <summary>
    /// Must run before any MPPlayerInfo is sent or received, so Photon can map the type code to
    /// these two methods.
    /// </summary>
    public static void RegisterTypeWithPhotonEngine()
    {
        PhotonPeer.RegisterType(
            typeof(MPPlayerInfo), 
            (byte)MultiplayerPhotonEnum.PLAYERINFO,
            new SerializeMethod(Serialize),
            new DeserializeMethod(Deserialize));
    }

    static byte[] Serialize(object o)
    {
        MPPlayerInfo data = (MPPlayerInfo)o;
        PhotonHelper.Serialize();
        PhotonHelper.Add(data.name);
        PhotonHelper.Add(data.level);
        // Tier is written before trophies, unlike the field order, and Deserialize mirrors this.
        PhotonHelper.Add(data.tier);
        PhotonHelper.Add(data.trophies);
        PhotonHelper.Add(data.clan);
        PhotonHelper.Add(data.gun);
        PhotonHelper.Add(data.gunUpgrades);
        PhotonHelper.Add(data.country);

        // Every slot is written as a name and level pair, so payload length depends only on the
        // deck sizes; an empty slot becomes an empty name with level 0.
        for(int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++)
        {
            PhotonHelper.Add(data.deck[i] != null ? data.deck[i].baseCard.name : string.Empty);
            PhotonHelper.Add(data.deck[i] != null ? data.deck[i].level : 0);
        }

        for(int i = 0; i < MultiplayerProfile.Deck.GearLoadoutSize; i++)
        {
            PhotonHelper.Add(data.gear[i] != null ? data.gear[i].baseCard.name : string.Empty);
            PhotonHelper.Add(data.gear[i] != null ? data.gear[i].level : 0);
        }

        return PhotonHelper.GetSerializedData();
    }

    static object Deserialize(byte[] bytes)
    {
        MPPlayerInfo data = new MPPlayerInfo();

        // Each Extract takes the next value in the order Serialize added them.
        PhotonHelper.Deserialize(bytes);
        PhotonHelper.Extract(out data.name);
        PhotonHelper.Extract(out data.level);
        PhotonHelper.Extract(out data.tier);
        PhotonHelper.Extract(out data.trophies);
        PhotonHelper.Extract(out data.clan);
        PhotonHelper.Extract(out data.gun);
        PhotonHelper.Extract(out data.gunUpgrades);
        PhotonHelper.Extract(out data.country);

        data.deck = new MultiplayerProfile.Deck();

        string itemName;
        int itemLevel;

        for(int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++)
        {
            PhotonHelper.Extract(out itemName);
            PhotonHelper.Extract(out itemLevel);

            // Empty names leave the slot unset; others are rebuilt by looking up the name in
            // MultiplayerDatabase, with the sent level.
            if(!string.IsNullOrEmpty(itemName))
            {
                var item = new Inventory.Item();
                item.SetCard(itemName, itemLevel);
                data.deck.SetCard(item, i, false);
            }
        }

        data.gear = new MultiplayerProfile.Deck();

        for(int i = 0; i < MultiplayerProfile.Deck.GearLoadoutSize; i++)
        {
            PhotonHelper.Extract(out itemName);
            PhotonHelper.Extract(out itemLevel);

            if(!string.IsNullOrEmpty(itemName))
            {
                var item = new Inventory.Item();
                item.SetCard(itemName, itemLevel);
                data.gear.SetCard(item, i, false);
            }
        }

        return data;
    }
}
