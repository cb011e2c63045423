/*
 * Bundles a character's hit and weapon effects behind one set of calls. Initialize first resolves
 * the wound helper points under the configured bone, then initializes the blood, tac-round,
 * final-blood, slow-motion, glint and muzzle-flash effects against the same parent and reads the
 * player's blood setting. Tick forwards to the blood and tac-round effects, and the Trigger
 * methods route to the matching effect, defaulting the parent to the wound parent bone when none
 * is given.
 */
using UnityEngine;
using System;

[Serializable]
public class CharacterEffects
{
    /// <summary>
    /// Inspector-set bone and node names plus the transforms PopulateWoundPositions resolves from
    /// them; the hidden fields stay null until a node named woundsName is found.
    /// </summary>
    [Serializable]
	public class BodyWoundPositions
	{
		public string parentBoneName = "Bn_Spine_3";
		public string woundsName = "BleedPoints";
		[HideInInspector] public GameObject woundsRootGo = null;
		[HideInInspector] public Transform parentBone = null;
		[HideInInspector] public Transform[] frontWounds = null;
		[HideInInspector] public Transform[] backWounds = null;
	}

	public BodyWoundPositions woundPositions;
	public BloodEffect blood;
	public TacRoundsEffect tacRounds;
	public BloodPoolEffect bloodPool;
	public FinalBloodEffect finalBlood;
	public SlowMotionEffect slowMotion;
	public WeaponGlintEffect weaponGlint;
	public MuzzleFlashEffect muzzleFlash;

	/// <summary>
	/// Read once in Initialize, so a profile change afterwards only takes effect the next time this
	/// is initialized.
	/// </summary>
	private bool m_ShowBloodEffects = true;

	public void Tick()
	{
		blood.Tick();
		tacRounds.Tick();
	}

	public void Initialize(GameObject parent)
	{
		PopulateWoundPositions(parent);

		blood.Initialize(parent);
		tacRounds.Initialize(parent);
		finalBlood.Initialize(parent);
		slowMotion.Initialize(parent);
		weaponGlint.Initialize(parent);
		muzzleFlash.Initialize(parent);

		m_ShowBloodEffects = GameClient.PersistentData.PlayerProfile.Instance.bloodOn;
	}

	public void Uninitialize()
	{
		blood.Uninitialize();
		tacRounds.Uninitialize();
		finalBlood.Uninitialize();
		slowMotion.Uninitialize();
		weaponGlint.Uninitialize();
		muzzleFlash.Uninitialize();
	}

	private void PopulateWoundPositions(GameObject parent)
	{
		// Without the wounds node nothing else is resolved, leaving parentBone and both wound
		// arrays null.
		var woundsTransform = Utils.RecursiveFind(parent.transform, woundPositions.woundsName);
		if (woundsTransform != null)
			woundPositions.woundsRootGo = woundsTransform.gameObject;
		else
			return;
		
		Transform[] allTransforms = parent.GetComponentsInChildren<Transform>(true);
		woundPositions.parentBone = Array.Find(allTransforms, t => t.name == woundPositions.parentBoneName);

		if (woundPositions.woundsRootGo != null)
		{
			// Reparents the wound root under the bone while keeping its world pose, so the points
			// then follow the bone's animation.
			woundPositions.woundsRootGo.transform.SetParent(woundPositions.parentBone, true);

			// Each child of Front and of Back becomes one candidate wound point, in child order.
			var frontTransform = woundPositions.woundsRootGo.transform.FindChild("Front");
			if (frontTransform != null)
			{
				woundPositions.frontWounds = new Transform[frontTransform.childCount];
				for (int i = 0; i < woundPositions.frontWounds.Length; ++i)
				{
					woundPositions.frontWounds[i] = frontTransform.GetChild(i);
				}
			}

			var backTransform = woundPositions.woundsRootGo.transform.FindChild("Back");
			if (backTransform != null)
			{
				woundPositions.backWounds = new Transform[backTransform.childCount];
				for (int i = 0; i < woundPositions.backWounds.Length; ++i)
				{
					woundPositions.backWounds[i] = backTransform.GetChild(i);
				}
			}
		}
	}

	public Transform GetWoundTransform(bool isFront)
	{
		Transform[] woundTransforms = isFront ? woundPositions.frontWounds : woundPositions.backWounds;
		if (woundTransforms != null && woundTransforms.Length > 0)
		{
			// Integer Random.Range excludes the upper bound, so with 3 wounds the index is 0, 1 or
			// 2.
			int randomIndex = UnityEngine.Random.Range(0, woundTransforms.Length);
			return woundTransforms[randomIndex];
		}

		return null;
	}

	public void TriggerBloodEffect(Vector3 position, Transform parent = null, Vector3? normal = null)
	{
		if (!m_ShowBloodEffects) {
			return;
		}

		if (parent == null)
		{
			parent = woundPositions.parentBone;
		}
		// While the golden bullet is active the final-blood effect is used and the normal can
		// orient it; otherwise the regular blood effect gets no normal.
		if (GoldenBullet.Instance.isActiveAndEnabled)
		{
			finalBlood.TriggerEffect(position, parent, normal);
		}
		else
		{
			blood.TriggerEffect(position, parent);
		}
	}

	public void TriggerBloodPoolEffect(BodyRegion bodyRegion)
	{
		if (!m_ShowBloodEffects) {
			return;
		}
	}

	public void TriggerTacRoundEffect(Vector3 position, Transform parent = null)
	{
		if (parent == null)
		{
			parent = woundPositions.parentBone;
		}
		tacRounds.TriggerEffect(position, parent);
	}

	public void ToggleSlowMotionEffect(bool isOn)
	{
		slowMotion.ToggleEffect(isOn);
	}

	public void TriggerWeaponGlintEffect(float glintSizeMod = 1)
	{
		weaponGlint.TriggerEffect(glintSizeMod);
	}

	public void InterruptWeaponGlintEffect()
	{
		weaponGlint.InterruptEffect();
	}

	public void TriggerMuzzleFlashEffect()
	{
		muzzleFlash.TriggerEffect();
	}
}
