/*
 * Holds the card records that are exchanged as JSON. CardServerDataList is a singleton that
 * Unity's JsonUtility rebuilds whenever InitFromJson receives text for the "cards" key. The record
 * classes form a chain, and each Card constructor fills its fields through the virtual Init, which
 * calls its base first so shared fields are set before derived ones.
 * RegisterDataOrIntializeFromSource wires InitFromJson to the remote API, and Destroy undoes that.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CardServerDataList : ISingleton
{
	#region Singleton contract
	public void Destroy()
	{
		SniperRemote.Client.RemoteApi.DeregisterInitHandler("cards");
		SingletonList.Remove(_Instance);
		_Instance = null;
	}
	#endregion

    public List<CardServerData> CardData = null;
    public List<DeploymentCardServerData> DeploymentCardData = null;
    public List<UnitCardServerData> UnitCardData = null;
        
    private static CardServerDataList _Instance = null;

    public static CardServerDataList Instance
    {
        get
        {
            return _Instance;
        }
    }

    public static void InitFromJson(string jsonData)
    {
        // Each call replaces the instance with a new object built from the JSON, so lists taken
        // from an earlier instance keep their old contents.
        _Instance = JsonUtility.FromJson<CardServerDataList>(jsonData);

        SingletonList.Add(_Instance);
    }

    public static void RegisterDataOrIntializeFromSource()
    {
        SniperRemote.Client.RemoteApi.RegisterInitHandler("cards", InitFromJson);
    }
}

[Serializable]
public class DeploymentCardServerData : CardServerData
{
	public int DeploymentCost;
	public float Cooldown;

	public DeploymentCardServerData()
	{
	}

	/// <summary>
	/// Only the parameterless base constructor runs first; the virtual Init then fills both base
	/// and deployment fields.
	/// </summary>
	public DeploymentCardServerData(DeploymentCard c)
	{
		Init(c);
	}

	protected override void Init(Card _c)
	{
		base.Init(_c);
		// The as-cast result is used directly, so the card passed in must be a DeploymentCard.
		DeploymentCard c = _c as DeploymentCard;
		DeploymentCost = c.DeploymentCost;
		Cooldown = c.Cooldown;
	}
}

[Serializable]
public class UnitCardServerData : DeploymentCardServerData
{
	public UnitDeploymentStats DeploymentStats;
	public float FireRate;
	public float AimDuration;
	public float InitialAimDuration;
	public float MaxAmmo;
	public string MovementType;
	public float AttackRange;
	public float OutpostAttackRange;

	public UnitCardServerData()
	{
	}

	public UnitCardServerData(UnitCard c)
	{
		Init(c);
	}

	/// <summary>
	/// Runs CardServerData.Init and DeploymentCardServerData.Init in turn before the combat fields,
	/// so the card must be a UnitCard.
	/// </summary>
	protected override void Init(Card _c)
	{
		base.Init(_c);
		UnitCard c = _c as UnitCard;
		DeploymentStats = c.DeploymentStats;
		FireRate = c.FireRate;

		AimDuration = c.AimDuration;
		InitialAimDuration = c.InitialAimDuration;

		MaxAmmo = c.MaxAmmo;

		MovementType = c.MovementType;


		AttackRange = c.AttackRange;
		OutpostAttackRange = c.OutpostAttackRange;
	}
}

[Serializable]
public class CardServerData
{
    public string Name;
    public bool  Available;
    public int Tier;
    public ItemRarity Rarity;
    public int maxStack;
    public int compensationValue;
    public List<Card.UpgradableStat> UpgradableStats;

    public CardServerData()
    {
    }

    public CardServerData(Card c)
    {
        Init(c);
    }

    public static string JSONResourcePath = "json/cards.json";
    public static string JSONRelativeServerPath = "app_data/cards.json";

    protected virtual void Init(Card c)
    {
        // Just to avoid confusion
        Name = c.JsonName;

        // A missing stat list becomes an empty one, and any other list is copied, so later adds or
        // removes on the card leave this record's list unchanged.
        if (c.UpgradableStats == null)
        {
            UpgradableStats = new List<Card.UpgradableStat>();
        }
        else
        {
            UpgradableStats = new List<Card.UpgradableStat>(c.UpgradableStats);
        }

        Tier = c.Tier;
        Rarity = c.rarity;

        maxStack = c.maxStack;
        compensationValue = c.compensationValue;

        Available = c.Available;
    }

    public static string JSONPath
    {
        get
        {
            // For example, this gives <dataPath>/Resources/json/cards.json.
            return Application.dataPath + "/Resources/" + JSONResourcePath;
        }
    }

}
