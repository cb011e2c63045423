/*
 * A cost in cash, gold and blueprint cards. It can be checked against the player's inventory,
 * paid, or explained through a popup for whatever is missing, and it supports arithmetic and
 * comparison field by field. Payment runs as a chain of callbacks: cash or gold is spent first,
 * and blueprints are spent only inside that spend's success callback. Blueprints are counted from
 * the inventory card named by the gun's blueprint.
 */
using UnityEngine;
using System;
using GameClient.PersistentData;

[Serializable]
public class PriceBundle
{
	public int Cash;
	public int Gold;
	public int Blueprints;

	public PriceBundle()
	{
	}

	public PriceBundle(int cash, int gold, int blueprints)
	{
		this.Cash = cash;
		this.Gold = gold;
		this.Blueprints = blueprints;
	}

	public PriceBundle(GameClient.Store.StoreBundle bundle)
	{
		Cash = bundle.cash;
		Gold = bundle.gold;
		Blueprints = bundle.blueprints;
	}

	/// <summary>
	/// Each read returns a new instance, so changing the result never alters another caller's zero.
	/// </summary>
	static public PriceBundle zero
	{
		get { return new PriceBundle(); }
	}

	public bool IsZero()
	{
		return Cash == 0 && Gold == 0 && Blueprints == 0;
	}

    public bool CanAfford(Gun gun)
    {
		var bluePrintCard = Inventory.GetCard(gun.GetBluePrintName());

		int BluePrintCount = 0;

		// With no card in the inventory, any blueprint cost fails at once. With no blueprint cost,
		// the check falls through to a count of 0.
		if (bluePrintCard == null && Blueprints > 0)
			return false;

		if(bluePrintCard != null)
			BluePrintCount = bluePrintCard.count;

		return CheckResource(Cash, PlayerInventory.Instance.cash)
			&& CheckResource(Gold, PlayerInventory.Instance.gold)
			&& CheckResource(Blueprints, BluePrintCount);
    }

	public void ShowNoCurrencyPopup(Gun gun, Action onPaidCashCallback)
	{
		Card blueprint = gun.GetBluePrint ();
		var bluePrintCard = Inventory.GetCard( gun.GetBluePrintName() );

		// && binds tighter than ||. The shortfall is checked in order: blueprints first, which
		// offer a recommended crate if one exists, then gold, whose popup is given the missing
		// amount, then cash. If nothing is short, no popup opens.
		if(bluePrintCard == null && Blueprints > 0 || !CheckResource(Blueprints, bluePrintCard != null ? bluePrintCard.count : 0))
		{
			Crate crate = MultiplayerDatabase.GetRecommendedShopCrate (blueprint);
			if(crate != null)
				PopupManager.Instance.Show(PopupManager.EPopupType.CrateInfo, new CrateInfoPopup.Context () { crate = crate, isShopOffer = true }, true );
		}
		else if(!CheckResource(Gold, PlayerInventory.Instance.gold))
		{
			PopupManager.Instance.Show(PopupManager.EPopupType.NoGold, Gold-PlayerInventory.Instance.gold, true);
		}
		else if(!CheckResource(Cash, PlayerInventory.Instance.cash))
		{
			PopupManager.Instance.Show(PopupManager.EPopupType.NoCash,
				new NoCashPopup.Context() { price = Cash, onSuccessCallback=()=>{
					// Cash and gold are zeroed, so Pay goes straight to spending the blueprint
					// cards before the caller's callback runs.
					PriceBundle payWith = new PriceBundle(0, 0, Blueprints);
					payWith.Pay(gun, null);
					if(onPaidCashCallback != null)
						onPaidCashCallback();
				}}, true);
		}
	}

	/// <summary>
	/// Checked in the order cash, blueprints, gold, so a mixed bundle reports only the first
	/// non-zero currency.
	/// </summary>
	public string CurrencyType()
	{
		if(Cash > 0)
			return "cash";
		if(Blueprints > 0)
			return "blueprints";
		if(Gold > 0)
			return "gold";
		
		return "none";
	}

	/// <summary>
	/// Cash and gold are alternatives: when Cash is above zero, Gold is not spent. Failure
	/// callbacks are null, so a failed spend never reaches the blueprint step or onSuccessCallback.
	/// </summary>
	public void Pay(Gun gun, Action onSuccessCallback)
	{
		if(Cash > 0)
		{
			PlayerInventory.Instance.UseCash(Cash, () => { PayBluePrints(gun, onSuccessCallback); } , null);
		}
		else if(Gold > 0)
		{
			PlayerInventory.Instance.UseGold(Gold, () => { PayBluePrints(gun, onSuccessCallback); } , null);
		}
		else
		{
			PayBluePrints(gun, onSuccessCallback);
		}
	}

	private void PayBluePrints(Gun gun, Action onSuccessCallback)
	{
		if(Blueprints > 0)
		{
			Inventory.TrySpendCards( gun.GetBluePrint() , Blueprints, onSuccessCallback);
		}
		else if(onSuccessCallback != null)
		{
			onSuccessCallback();
		}
	}

	/// <summary>
	/// A zero cost always passes and a negative cost always fails. For example, cost 5 with 3 owned
	/// is false, and cost 5 with 5 owned is true.
	/// </summary>
	private bool CheckResource(int cost, int owned)
	{
		return cost == 0 || (cost > 0 && owned >= cost);
	}

	public override int GetHashCode()
	{
		// XOR of the three hashes, so equal bundles hash the same. Swapping two equal values
		// across fields also gives the same hash.
		return Cash.GetHashCode() ^ Gold.GetHashCode() ^ Blueprints.GetHashCode();
	}

	public override bool Equals(System.Object obj)
	{
		if (!(obj is PriceBundle)) 
		{
			return false;
		}
		
		PriceBundle other = (PriceBundle)obj;
		return other.Cash.Equals(Cash) && other.Gold.Equals(Gold) && other.Blueprints.Equals(Blueprints);
	}

	public override string ToString()
	{
		return string.Format("UpgradeCost: [Cash: {0}] [Gold: {1}] [blueprints: {2}]", Cash, Gold, Blueprints);
	}

	#region operators
	public static PriceBundle operator +(PriceBundle a, PriceBundle b)
	{
		return new PriceBundle(a.Cash + b.Cash, a.Gold + b.Gold, a.Blueprints + b.Blueprints);
	}
	
	public static PriceBundle operator -(PriceBundle a, PriceBundle b)
	{
		return new PriceBundle(a.Cash - b.Cash, a.Gold - b.Gold, a.Blueprints - b.Blueprints);
	}
	
	public static PriceBundle operator-(PriceBundle a)
	{
		return new PriceBundle(-a.Cash, -a.Gold, -a.Blueprints);
	}
	
	/// <summary>
	/// Both operands are dereferenced, so neither may be null.
	/// </summary>
	public static bool operator==(PriceBundle a, PriceBundle b)
	{
		return a.Cash == b.Cash && a.Gold == b.Gold && a.Blueprints == b.Blueprints;
	}
	
	public static bool operator!=(PriceBundle a, PriceBundle b)
	{
		return !(a == b);
	}
	
	public static bool operator >(PriceBundle a, PriceBundle b)
	{
		// True only if all three fields are strictly greater. For example, (5,5,0) > (1,1,0) is
		// false because the blueprints are equal, so !(a > b) does not imply a <= b.
		return a.Cash >  b.Cash && a.Gold >  b.Gold && a.Blueprints >  b.Blueprints;
	}
	
	public static bool operator <(PriceBundle a, PriceBundle b)
	{
		return b > a;
	}
	
	public static bool operator >=(PriceBundle a, PriceBundle b)
	{
		return a.Cash >= b.Cash && a.Gold >= b.Gold && a.Blueprints >= b.Blueprints;
	}
	
	public static bool operator <=(PriceBundle a, PriceBundle b)
	{
		return b >= a;
	}
	#endregion
}
