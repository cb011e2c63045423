/*
 * Scripts a guided tutorial mission as a coroutine. MissionScript runs every step in a fixed order
 * and pauses by yielding one frame per loop pass until a helper such as Wait, IsAlive,
 * IsResourceReady, ShowOnboarding or WaitOnEnterWP lets it go on. The zoom slider and fire button
 * start hidden and are shown one at a time as each onboarding prompt comes up. Units and props are
 * addressed by string names, so a name given to Spawn or SpawnProp must match every later call
 * that uses it. SubScript runs a second spawn sequence that the main flow launches but does not
 * wait on.
 */
using System.Collections;
using UnityEngine;

public class Vegas_Blops_000 : MultiplayerMission
{
	public Vegas_Blops_000()
	{
	}

	/// <summary>
	/// Spawns Enemy05, Enemy06 and Enemy07 with a short wait before each of the last two, then
	/// marks all three. MissionScript later sets damage, cover and combat on these names, so it
	/// depends on this sequence having spawned them.
	/// </summary>
	private IEnumerator SubScript()
	{
		Spawn("Enemy05", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0224", 0f, "BO_0219", 0f, "Hurry", AIController.PathingType.Once, false, true);
		while (!Wait(0.25f, 1))
		{
			yield return 0;
		}
		Spawn("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0224", 0f, "BO_0218", 0f, "Hurry", AIController.PathingType.Once, false, true);
		while (!Wait(0.25f, 1))
		{
			yield return 0;
		}
		Spawn("Enemy07", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0224", 0f, "BO_0222", 0f, "Hurry", AIController.PathingType.Once, false, false);
		MarkEnemy("Enemy05");
		MarkEnemy("Enemy06");
		MarkEnemy("Enemy07");
	}

	/// <summary>
	/// Returning true flags this mission as an onboarding mission to whatever checks this override.
	/// </summary>
	public override bool IsOnboardingMission()
	{
		return true;
	}

	public override IEnumerator MissionScript()
	{
		// Controls start restricted. The zoom slider is shown again before the scope prompt and
		// the fire button before the shooting prompt, so the player meets each control only when
		// it is explained.
		SetCamera("Camera_Position_A", true, true);
		TriggerAnimator(GameScript.EnvironmentAnimatorTags.Environment_Animated_B, "MoveNext");
		HideUIElements("Zoom Slider");
		HideUIElements("Fire Button");
		AllowMarking(false);
		AllowFinalBullet(false);
		// Each loop polls one asset and yields a frame until it is loaded. Every Spawn and
		// SpawnProp below uses one of these assets, so nothing is created from an unloaded
		// resource.
		while (!IsResourceReady("Male_Swat_A"))
		{
			yield return 0;
		}
		while (!IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}
		while (!IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!IsResourceReady("PVE_Base"))
		{
			yield return 0;
		}
		while (!IsResourceReady("TargetHelper"))
		{
			yield return 0;
		}

		SpawnProp("Base01", "PVE_Base", new Vector3(39.87f, 1.9f, -18.54f), 0f, 0f);
		// CamTarget is only used at the end as the camera's point of interest before the explosion
		// animation.
		SpawnProp("CamTarget", "TargetHelper", new Vector3(15.17f, 1.9f, -0.64f), 0f, 0f);

		// The first target is spawned now but only marked after the zoom prompt, so the player
		// first sees it through the scope.
		Spawn("Guard01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "BO_0196", -45f, false);
		SetAlertWaypoint("Guard01", "BO_0197", -25f, "Hurry", true);
		NearSighted("Guard01");
		
		// The base starts non-hostile and is only made hostile once the squads are in their final
		// positions before the assault.
		SetHostile("Base01", false);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		SetTutorialText("$[759:]", 8f, 0);

		while (!Wait(8.2f))
		{
			yield return 0;
		}

		SetTutorialText("$[760:]", 7f, 0);

		while (!Wait(2.2f))
		{
			yield return 0;
		}

		Spawn("Squad01", "Male_Swat_A", AIArchetype.Scripted, "BO_0171", 0f, "BO_0172", 245f, "Hurry", AIController.PathingType.Once, false, true);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		Spawn("Squad02", "Male_Swat_A", AIArchetype.Scripted, "BO_0170", 0f, "BO_0169", 245f, "Hurry", AIController.PathingType.Once, false, true);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		SetAIProof("Squad02", true);
		Spawn("Squad03", "Male_Swat_A", AIArchetype.Scripted, "BO_0163", 0f, "BO_0164", 245f, "Hurry", AIController.PathingType.Once, false, true);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		Spawn("Squad04", "Male_Swat_A", AIArchetype.Scripted, "BO_0165", 0f, "BO_0166", 245f, "Hurry", AIController.PathingType.Once, false, true);

		while (!Wait(4.55f))
		{
			yield return 0;
		}

		SetTutorialText("$[689:]", 4.5f, 1);

		// PlayIntros keeps returning true while the intro plays, so the script holds here until it
		// finishes.
		while (PlayIntros())
		{
			yield return 0;
		}

		HideUIElements("Zoom Slider");
		// Controls stay locked while the camera is reset and the zoom prompt is shown, and are
		// unlocked only after that prompt is dismissed.
		LockPlayerControls(true);

		while (!Wait(2.9f))
		{
			yield return 0;
		}

		// The snap comes first so that the orientation recorded as the initial one is the rotation
		// after snapping to the camera.
		Sniper.Instance.SnapToCamera();
		Sniper.Instance.SetInitialOrientation(Sniper.Instance.transform.rotation);
		ShowUIElements("Zoom Slider");

		// ShowOnboarding returns true while its prompt is on screen, so the loop holds the mission
		// until the player is done with it.
		while (ShowOnboarding("$[687:Drag the SLIDER to zoom in with your scope.]", "top", 0f, "Zoom Slider", true, false, string.Empty))
		{
			yield return 0;
		}

		LockPlayerControls(false);
		SetTutorialText(string.Empty, -1f, -1);
		MarkEnemy("Guard01");

		while (!Wait(1f))
		{
			yield return 0;
		}

		ShowUIElements("Fire Button");

		while (ShowOnboarding("$[688:Use your LEFT thumb to aim your weapon at the enemy target and use this button to shoot.]", "top", 0f, "Fire Button", false, false, string.Empty))
		{
			yield return 0;
		}

		// The squads only advance after Guard01 dies. There is no time limit, so the mission waits
		// here for as long as the guard lives.
		while (IsAlive("Guard01"))
		{
			yield return 0;
		}

		SetTutorialText("$[690:Tango down, moving up!]", 3f, 1);
		// Squad members are sent out one at a time with 0.2 s gaps so they do not all set off on
		// the same frame.
		AddLocation("Squad04", "BO_0180", "Hurry", 0f, true, false, 0f);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		AddLocation("Squad03", "BO_0181", "Hurry", 0f, true, true, 200f);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		AddLocation("Squad02", "BO_0182", "Hurry", 0f, true, true, 225f);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		AddLocation("Squad01", "BO_0183", "Hurry", 0f, true, true, 200f);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		// The sniper is spawned with targeting of player and squad turned off below. It shows a
		// laser sight but cannot fire on anyone until the player has lined up on it.
		Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WB_0106", 0f, "WB_0106", 0f, "Hurry", AIController.PathingType.Once, true, false);
		SetHitPoints("Sniper01", 45f);
		AddLocation("Sniper01", "WB_0048", "Hurry", 0f, false, true, 45f);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		SetTutorialText(string.Empty, -1f, -1);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		SetTutorialText("$[691:Sniper, 1 o clock high, take em out!]", 8f, 1);
		CanTargetPlayer("Sniper01", false);
		SetDamage("Sniper01", 0.025f);
		Instance("Sniper01").CombatController.CanTargetSquadMembers = false;
		Instance("Sniper01").CombatController.CanTargetPlayer = false;
		Instance("Sniper01").CombatController.UseLaserSight = true;

		while (!Wait(1f))
		{
			yield return 0;
		}

		MarkEnemy("Sniper01");

		while (!Wait(3f))
		{
			yield return 0;
		}

		// Holds until the camera looks almost straight at the sniper. The dot product of the
		// normalized camera-to-sniper direction and the camera's forward vector must pass 0.9995,
		// which is about 1.8 degrees off centre. If the sniper already died during the 3 s wait,
		// this aim check is skipped.
		if (IsAlive("Sniper01"))
		{
			while (Vector3.Dot((Instance("Sniper01").transform.position - Camera.main.transform.position).normalized, Camera.main.transform.forward) <= 0.9995f)
			{
				yield return 0;
			}
		}

		// Only after the player has aimed at the sniper is it allowed to target the squad and
		// given combat.
		Instance("Sniper01").CombatController.CanTargetSquadMembers = true;
		EnableCombat("Sniper01", true);

		while (IsAlive("Sniper01"))
		{
			yield return 0;
		}

		SetTutorialText(string.Empty, -1f, -1);

		while (!Wait(0.75f))
		{
			yield return 0;
		}

		SetTutorialText("$[692:Second sniper, roof top at 11!]", 8f, 1);
		SetAIProof("Sniper01", true);
		// Same reveal as the first sniper: marked after 1 s, aim-gated, and only then allowed to
		// target the squad. Its damage is set after combat is enabled, not before.
		Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WB_0134", 0f, "WB_0038", 0f, "Sprint", AIController.PathingType.Once, true, false);
		SetHitPoints("Sniper02", 45f);

		while (!Wait(1f))
		{
			yield return 0;
		}

		MarkEnemy("Sniper02");
		Instance("Sniper02").CombatController.CanTargetSquadMembers = false;
		Instance("Sniper02").CombatController.CanTargetPlayer = false;
		Instance("Sniper02").CombatController.UseLaserSight = true;

		while (!Wait(1f))
		{
			yield return 0;
		}

		if (IsAlive("Sniper02"))
		{
			while (Vector3.Dot((Instance("Sniper02").transform.position - Camera.main.transform.position).normalized, Camera.main.transform.forward) <= 0.9995f)
			{
				yield return 0;
			}
		}

		Instance("Sniper02").CombatController.CanTargetSquadMembers = true;
		EnableCombat("Sniper02", true);
		SetDamage("Sniper02", 0.02f);

		while (IsAlive("Sniper02"))
		{
			yield return 0;
		}

		// The truck asset is not among the resources awaited at the start, so it is polled here,
		// right before the van is spawned.
		while (!IsResourceReady("EuroTruck"))
		{
			yield return 0;
		}

		Spawn("Van01", "EuroTruck", AIArchetype.Scripted, "WV_001", 90f, "WV_001", 90f, "PickupTruck", AIController.PathingType.Once, true, false);
		// The engine is started before the van is given its destination at WV_006.
		StartEngine("Van01", "PickupTruck");
		AddLocation("Van01", "WV_006", "PickupTruck", 0f, false, false, 0f);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		EnableWaypointLock(false);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		OnboardingController.Hide();

		while (!Wait(1f))
		{
			yield return 0;
		}

		AddLocation("Squad04", "BO_0190", "Hurry", 0f, true, false, 0f);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		AddLocation("Squad03", "BO_0191", "Hurry", 0f, true, false, 0f);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		AddLocation("Squad02", "BO_0189", "Hurry", 0f, true, true, 180f);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		AddLocation("Squad01", "BO_0193", "Hurry", 0f, true, true, 210f);
		SetTutorialText("$[693:More tango's inbound, heading for cover!]", 7f, 1);

		while (!Wait(4f))
		{
			yield return 0;
		}

		SetTutorialText(string.Empty, -1f, -1);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		while (!Wait(1.8f))
		{
			yield return 0;
		}

		// Each enemy runs from BO_0202 to its own cover point and fights from there. The two cover
		// poses and timings differ per enemy, so the three do not move in step.
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0202", 0f, "BO_0206", 0f, "Hurry", AIController.PathingType.Once, false, true);
		SetCoverFighting("Enemy01", "BO_0206", 65f, 4f, CombatController.CoverPosition.Hunker, 65f, 5f, CombatController.CoverPosition.Left);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		Spawn("Enemy02", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0202", 0f, "BO_0207", 0f, "Hurry", AIController.PathingType.Once, false, true);
		SetCoverFighting("Enemy02", "BO_0207", 35f, 2f, CombatController.CoverPosition.Hunker, 35f, 10f, CombatController.CoverPosition.Right);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0202", 0f, "BO_0204", 0f, "Hurry", AIController.PathingType.Once, false, true);
		SetCoverFighting("Enemy03", "BO_0204", 65f, 3f, CombatController.CoverPosition.Hunker, 65f, 7f, CombatController.CoverPosition.Stand);

		// All seven fighters get the same low damage before any combat is enabled, so the
		// firefight starts with these values already in place.
		SetDamage("Enemy01", 0.005f);
		SetDamage("Enemy02", 0.005f);
		SetDamage("Enemy03", 0.005f);
		SetDamage("Squad01", 0.005f);
		SetDamage("Squad02", 0.005f);
		SetDamage("Squad03", 0.005f);
		SetDamage("Squad04", 0.005f);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		EnableCombat("Squad01", true);
		EnableCombat("Squad02", true);
		EnableCombat("Squad03", true);
		EnableCombat("Squad04", true);

		while (!Wait(0.75f))
		{
			yield return 0;
		}

		// The three enemies are marked and the help text is shown only if at least one of them is
		// still alive after the squads open fire.
		if (IsAlive("Enemy01") || IsAlive("Enemy02") || IsAlive("Enemy03") || IsAlive("Enemy04"))
		{
			SetTutorialText(string.Empty, -1f, -1);

			while (!Wait(0.2f, 1))
			{
				yield return 0;
			}

			SetTutorialText("$[694:Help us clear out these ground troops!]", 8f, 1);
			MarkEnemy("Enemy01");
			MarkEnemy("Enemy02");
			MarkEnemy("Enemy03");
			yield return 0;
		}

		// Holds until EnemyCountGreaterThan(0) is false, meaning the enemy count has reached zero,
		// no matter who made the kills.
		while (EnemyCountGreaterThan(0))
		{
			yield return 0;
		}

		while (!Wait(1f))
		{
			yield return 0;
		}

		// Squad combat is switched off before the squads move, and back on once they reach their
		// new cover.
		EnableCombat("Squad01", false);
		EnableCombat("Squad02", false);
		EnableCombat("Squad03", false);
		EnableCombat("Squad04", false);
		SetTutorialText(string.Empty, -1f, -1);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		SetTutorialText("$[695:Moving towards the hotel, we need to take out that weapons cache.]", 7f, 1);

		AddLocation("Squad04", "BO_0209", "Hurry", 0f, true, false, 0f);
		// Each squad member must reach BO_0209 before the next one is ordered there. This staggers
		// the vault through that point: Squad03 only starts once Squad04 has entered it.
		while (!WaitOnEnterWP("Squad04", "BO_0209", 0))
		{
			yield return 0;
		}
		SetMovementData("Squad04", "VaultToHurry");
		AddLocation("Squad04", "BO_0214", "Hurry", 0f, true, true, 180f);
		SetCoverFighting("Squad04", "BO_0214", 65f, 3f, CombatController.CoverPosition.Hunker, 65f, 5f, CombatController.CoverPosition.Stand);

		AddLocation("Squad03", "BO_0209", "Hurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad03", "BO_0209", 0))
		{
			yield return 0;
		}
		SetMovementData("Squad03", "VaultToHurry");
		AddLocation("Squad03", "BO_0215", "Hurry", 0f, true, true, 180f);
		
		// SubScript is handed to GameScript.LaunchSubscript rather than stepped through here, so
		// the remaining squad orders go on while it spawns Enemy05 to Enemy07.
		GameScript.LaunchSubscript(SubScript());
		
		AddLocation("Squad02", "BO_0209", "Hurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad02", "BO_0209", 0))
		{
			yield return 0;
		}
		SetMovementData("Squad02", "VaultToHurry");
		AddLocation("Squad02", "BO_0213", "Hurry", 0f, true, true, 210f);
		SetCoverFighting("Squad02", "BO_0213", 65f, 4f, CombatController.CoverPosition.Hunker, 65f, 4f, CombatController.CoverPosition.Stand);

		AddLocation("Squad01", "BO_0209", "Hurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad01", "BO_0209", 0))
		{
			yield return 0;
		}
		SetMovementData("Squad01", "VaultToHurry");
		AddLocation("Squad01", "BO_0216", "Hurry", 0f, true, true, 210f);

		SetHostile("Base01", true);
		SetTutorialText(string.Empty, 0f, 1);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		SetTutorialText("$[790:Take out the hostiles....]", 6f, 1);

		while (!Wait(3f))
		{
			yield return 0;
		}

		// These act on Enemy05 to Enemy07, which only SubScript spawns, so SubScript must have
		// been launched before this point. Squad02 gets 0.025 while the other squad members get
		// 0.01.
		SetDamage("Enemy05", 0.005f);
		SetDamage("Enemy06", 0.005f);
		SetDamage("Enemy07", 0.005f);
		SetDamage("Squad01", 0.01f);
		SetDamage("Squad02", 0.025f);
		SetDamage("Squad03", 0.01f);
		SetDamage("Squad04", 0.01f);
		SetCoverFighting("Enemy05", "BO_0219", 35f, 2f, CombatController.CoverPosition.Crouch, 35f, 10f, CombatController.CoverPosition.Stand);
		SetCoverFighting("Enemy06", "BO_0218", 65f, 3f, CombatController.CoverPosition.Crouch, 65f, 8f, CombatController.CoverPosition.Stand);
		SetCoverFighting("Enemy07", "BO_0222", 65f, 2f, CombatController.CoverPosition.Crouch, 65f, 7f, CombatController.CoverPosition.Stand);

		while (!Wait(2f))
		{
			yield return 0;
		}

		EnableCombat("Squad01", true);
		EnableCombat("Squad02", true);
		EnableCombat("Squad03", true);
		EnableCombat("Squad04", true);
		EnableCombat("Enemy05", true);
		EnableCombat("Enemy06", true);
		EnableCombat("Enemy07", true);
		// Every squad member is pointed at the base prop, so the assault phase ends when Base01 is
		// no longer alive.
		SetTarget("Squad01", "Base01");
		SetTarget("Squad02", "Base01");
		SetTarget("Squad03", "Base01");
		SetTarget("Squad04", "Base01");

		// Controls are locked and both buttons hidden straight after the base falls, so the
		// closing camera sequence plays without player input.
		while (IsAlive("Base01"))
		{
			yield return 0;
		}

		HideUIElements("Zoom Slider");
		HideUIElements("Fire Button");
		LockPlayerControls(true);
		SetPointOfInterest("Base01", 2f, 0.75f, 2f, 15f, 0.75f, true);
		SetTutorialText("$[832:Beautiful! Now lets..]", 4f, 1);
		EnableCombat("Squad01", false);
		EnableCombat("Squad02", false);
		EnableCombat("Squad03", false);
		EnableCombat("Squad04", false);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		// Same staggered vault as before: each member must enter its own waypoint before the next
		// is ordered. Their final moves pass false in the slot where earlier orders passed true.
		AddLocation("Squad04", "BO_0229", "Hurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad04", "BO_0229", 0))
		{
			yield return 0;
		}
		SetMovementData("Squad04", "VaultToHurry");
		AddLocation("Squad04", "BO_0232", "Hurry", 0f, false, true, 180f);
		
		AddLocation("Squad03", "BO_0228", "Hurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad03", "BO_0228", 0))
		{
			yield return 0;
		}
		SetMovementData("Squad03", "VaultToHurry");
		AddLocation("Squad03", "BO_0233", "Hurry", 0f, false, true, 180f);
		
		AddLocation("Squad02", "BO_0230", "Hurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad02", "BO_0230", 0))
		{
			yield return 0;
		}
		SetMovementData("Squad02", "VaultToHurry");
		AddLocation("Squad02", "BO_0231", "Hurry", 0f, false, true, 210f);
		
		AddLocation("Squad01", "BO_0227", "Hurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad01", "BO_0227", 0))
		{
			yield return 0;
		}
		SetMovementData("Squad01", "VaultToHurry");
		AddLocation("Squad01", "BO_0234", "Hurry", 0f, false, true, 210f);

		while (!Wait(2f))
		{
			yield return 0;
		}

		// Squad damage rises from 0.01 (0.025 for Squad02) to 0.075 for this last stretch.
		SetDamage("Squad01", 0.075f);
		SetDamage("Squad02", 0.075f);
		SetDamage("Squad03", 0.075f);
		SetDamage("Squad04", 0.075f);
		EnableCombat("Squad01", true);
		EnableCombat("Squad02", true);
		EnableCombat("Squad03", true);
		EnableCombat("Squad04", true);

		while (!Wait(0.5f))
		{
			yield return 0;
		}

		// The camera is turned to the CamTarget prop placed at the start, and 0.75 s later the
		// explosion animation is triggered.
		SetPointOfInterest("CamTarget", 5f, 0.75f, 0.75f, 16f, 0.75f, true);

		while (!Wait(0.75f))
		{
			yield return 0;
		}

		TriggerAnimator(GameScript.EnvironmentAnimatorTags.Environment_Animated_A, "Explode");
		SetTutorialText(string.Empty, 0f, 1);

		while (!Wait(0.2f))
		{
			yield return 0;
		}

		SetTutorialText("$[696:What the hell was that?!]", 5f, 1);

		while (!Wait(6f))
		{
			yield return 0;
		}

		// Success is only declared after the 6 s wait, so the closing line has time to show.
		SetMissionSuccessful();
		yield return 0;
	}
}
