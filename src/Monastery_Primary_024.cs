/*
 * Scripts one mission as a single coroutine. It spawns a two-member squad and two watchers, plays
 * the intros, then moves through three enemy waves in a fixed order. Each stage blocks by looping
 * on a condition and yielding once per pass, so a later step runs only after the earlier spawns,
 * moves and deaths have happened. Actors are addressed only by the string names given to Spawn, so
 * every later call must repeat those names exactly. The mission is marked successful after both
 * rocketeers are dead and a final Wait(2f, 0) returns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monastery_Primary_024 : DesignLib
{
	public Monastery_Primary_024()
	{
	}

	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(false);

		// Each resource is awaited just before its first Spawn, with one yield per check, so a
		// resource that never becomes ready stalls the whole script at that point.
		while (!IsResourceReady("Male_Squad_C"))
		{
			yield return 0;
		}

		Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0549", 180f, false);
		MoveToCover("Squaddie1", CoverSide.Middle, false, 0f);

		while (!IsResourceReady("Female_Squad_A"))
		{
			yield return 0;
		}

		Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0550", 180f, false);
		MoveToCover("Squaddie2", CoverSide.Middle, false, 0f);

		while (!IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}

		Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0521", -90f, false);

		while (!IsResourceReady("Male_Enemy_Basic_B"))
		{
			yield return 0;
		}

		Spawn("Enemy03", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPG_0522", 100f, false);
		SetAimTimer("Enemy02", 10f);
		SetAimTimer("Enemy03", 10f);

		while (PlayIntros())
		{
			yield return 0;
		}

		SetBool("someoneHurt", false);

		// If either watcher is already dead when the intros end, the prompt and the wound wait are
		// both skipped and the squad goes straight on.
		if (IsAlive("Enemy02") && IsAlive("Enemy03"))
		{
			SetTutorialText("$[218:In position.  Wanna kick off this party?]", 6f, 0);

			while (!Wait(1.5f, 0))
			{
				yield return 0;
			}

			// Continues as soon as either watcher is wounded, so the player's first hit is what
			// brings Squaddie1 out of cover.
			while (!(IsWounded("Enemy02") || IsWounded("Enemy03")))
			{
				yield return 0;
			}
		}

		SetOffCover("Squaddie1");

		// Squaddie1 takes Enemy02 unless Enemy02 is wounded. For example, if only Enemy02 is
		// wounded, or both are, the target is Enemy03.
		if (!IsWounded("Enemy02"))
		{
			SetTarget("Squaddie1", "Enemy02");
		}
		else
		{
			SetTarget("Squaddie1", "Enemy03");
		}

		while (!Wait(0.1f, 0))
		{
			yield return 0;
		}

		EnableCombat("Squaddie1", true);

		// Holds until both watchers are dead. Combat is then switched off for both squad members
		// before they are sent to new locations.
		while (IsAlive("Enemy02") || IsAlive("Enemy03"))
		{
			yield return 0;
		}

		SetOffCover("Squaddie2");
		SetTutorialText("$[219: On the move.]", 4f, 0);
		EnableCombat("Squaddie1", false);
		EnableCombat("Squaddie2", false);
		Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0185", 0f, "WPR_0038", 0f, "Run", AIController.PathingType.Once, true, false);

		while (!Wait(0.1f, 0))
		{
			yield return 0;
		}

		AddLocation("Squaddie1", "WPG_0524", "Run", 10f, false, false, 0f);

		while (!Wait(0.5f, 0))
		{
			yield return 0;
		}

		AddLocation("Squaddie2", "WPG_0527", "Sprint", 10f, false, false, 0f);

		// Resumes when either squad member finishes its move, not both, so Squaddie2's MoveToCover
		// can be issued before its own WaitOnMove has returned true.
		while (!(WaitOnMove("Squaddie1", 0) || WaitOnMove("Squaddie2", 0)))
		{
			yield return 0;
		}

		MoveToCover("Squaddie1", CoverSide.Middle, false, 0f);

		while (!Wait(0.2f, 0))
		{
			yield return 0;
		}

		MoveToCover("Squaddie2", CoverSide.Middle, false, 0f);

		// The sniper line is shown only if Sniper01 survived the approach, and the extra yield
		// happens only in that case.
		if (IsAlive("Sniper01"))
		{
			SetTutorialText("$[220:You take the sniper, we'll hold off ground forces.]", 6f, 0);
			yield return 0;
		}

		while (!Wait(1f, 0))
		{
			yield return 0;
		}

		Spawn("Enemy05", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0723", 0f, "WPG_0498", 0f, "Hurry", AIController.PathingType.Once, true, false);

		while (!Wait(0.3f, 0))
		{
			yield return 0;
		}

		Spawn("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0723", 0f, "WPG_0494", 0f, "Hurry", AIController.PathingType.Once, true, false);

		while (!Wait(0.5f, 0))
		{
			yield return 0;
		}

		// Sets this wave's damage to 0.01 and the squad's to 0.03, and gives each squad member 10
		// ammo before the squad leaves cover.
		SetDamage("Enemy05", 0.01f);
		SetDamage("Enemy06", 0.01f);
		SetDamage("Squaddie1", 0.03f);
		SetDamage("Squaddie2", 0.03f);
		SetAmmo("Squaddie1", 10, false);
		SetAmmo("Squaddie2", 10, false);

		while (!Wait(3.5f, 0))
		{
			yield return 0;
		}

		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");
		EnableCombat("Squaddie1", true);

		while (!Wait(0.25f, 0))
		{
			yield return 0;
		}

		EnableCombat("Squaddie2", true);

		// These three loops together wait until Sniper01, Enemy05 and Enemy06 are all dead, in any
		// kill order, because a loop whose actor is already dead exits at once.
		while (IsAlive("Sniper01"))
		{
			yield return 0;
		}

		while (IsAlive("Enemy05"))
		{
			yield return 0;
		}

		while (IsAlive("Enemy06"))
		{
			yield return 0;
		}

		EnableCombat("Squaddie1", false);
		EnableCombat("Squaddie2", false);
		MoveToCover("Squaddie1", CoverSide.Middle, false, 0f);

		while (!Wait(0.2f, 0))
		{
			yield return 0;
		}

		MoveToCover("Squaddie2", CoverSide.Middle, false, 0f);
		// Each rocketeer is aimed at a different squad member: Rocketeer01 at Squaddie1 and
		// Rocketeer02 at Squaddie2.
		Spawn("Rocketeer01", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0185", 0f, "WPR_0037", 0f, "Run", AIController.PathingType.Once, true, false);
		SetTarget("Rocketeer01", "Squaddie1");
		SetAIProof("Rocketeer01", true);

		while (!Wait(0.5f, 0))
		{
			yield return 0;
		}

		Spawn("Rocketeer02", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0184", 0f, "WPR_0038", 0f, "Run", AIController.PathingType.Once, true, false);
		SetTarget("Rocketeer02", "Squaddie2");
		SetAIProof("Rocketeer02", true);
		SetTutorialText("$[221:Two RPGs on the roof!  Hit 'em fast!]", 7f, 0);
		// AllowFinalBullet has been false since the start and is turned on only for this last
		// wave.
		AllowFinalBullet(true);

		while (IsAlive("Rocketeer01"))
		{
			yield return 0;
		}

		while (IsAlive("Rocketeer02"))
		{
			yield return 0;
		}

		while (!Wait(2f, 0))
		{
			yield return 0;
		}

		SetMissionSuccessful();
		yield return 0;
		yield break;
	}
}
