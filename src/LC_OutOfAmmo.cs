/*
 * Reports a loss once the sniper has zero ammo left and the delay expires.
 */
using UnityEngine;

public class LC_OutOfAmmo : LoseCondition {
	public override bool Evaluate() {
		return (Sniper.Instance.GetAmmoLeft() == 0 && base.Evaluate());
	}
}
