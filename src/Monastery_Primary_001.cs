/*
 * Runs one mission as a coroutine. It waits for six resources to load, then spawns three
 * patrolling sniper objectives, a parked truck, four guards and a hostage. Timed tutorial lines
 * follow, along with a truck on the road and three hostages added one by one. Every wait is a loop
 * that yields until a DesignLib query such as IsResourceReady or Wait returns true, so statements
 * run in the order events happen in play. Success is reported only after Enemy01, Enemy03 and
 * Sniper01 are all dead, followed by a two second pause.
 */
using UnityEngine;
using System.Collections;

public class Monastery_Primary_001 : DesignLib
{
	public Monastery_Primary_001()
	{
	}

	/// <summary>
	/// Each `while (...) yield return 0;` suspends the coroutine once per pass instead of blocking,
	/// and no Spawn runs before the resource waits above it have passed.
	/// </summary>
	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A",true,false);
		AllowMarking(true);
		AllowFinalBullet(true);

		while(!IsResourceReady("Male_Enemy_Sniper_A")) yield return 0;
		while(!IsResourceReady("Male_Enemy_Basic_A")) yield return 0;
		while(!IsResourceReady("Male_Enemy_Captain_A")) yield return 0;
		while(!IsResourceReady("EuroTruck")) yield return 0;
		while(!IsResourceReady("Female_Hostage_C")) yield return 0;
		while(!IsResourceReady("Male_Hostage_C")) yield return 0;

		// The three snipers are Watcher_Agressive, and each gets a start and end waypoint with
		// PingPong pathing.
		Spawn("Enemy01","Male_Enemy_Sniper_A",AIArchetype.Watcher_Agressive,"WPR_0015",0f,"WPR_0013",0f,"Walk",AIController.PathingType.PingPong,true,false);
		Spawn("Sniper01","Male_Enemy_Sniper_A",AIArchetype.Watcher_Agressive,"WPR_0152",0f,"WPR_0152",0f,"Walk",AIController.PathingType.PingPong,true,false);
		Spawn("Enemy03","Male_Enemy_Sniper_A",AIArchetype.Watcher_Agressive,"WPR_0165",0f,"WPR_0163",0f,"Walk",AIController.PathingType.PingPong,true,false);

		// The same Vector3 is passed for vision and for hearing on all three patrollers, so
		// changing their detection means editing all six calls.
		SetVisionRange("Enemy01",new Vector3(10,12,15));
		SetHearingRange("Enemy01",new Vector3(10,12,15));
		SetVisionRange("Sniper01",new Vector3(10,12,15));
		SetHearingRange("Sniper01",new Vector3(10,12,15));
		SetVisionRange("Enemy03",new Vector3(10,12,15));
		SetHearingRange("Enemy03",new Vector3(10,12,15));

		// Each patroller gets two stop locations whose float values differ per stop, for example 5
		// and 6 for Enemy01 and 3 and 7 for Enemy03.
		AddLocation("Enemy01","WPR_0015","Walk",5f,false,false,0f);
		AddLocation("Enemy01","WPR_0013","Walk",6f,false,false,0f);
		AddLocation("Sniper01","WPR_0151","Walk",6f,false,false,0f);
		AddLocation("Sniper01","WPR_0152","Walk",7f,false,false,0f);
		AddLocation("Enemy03","WPR_0165","Walk",3f,false,false,0f);
		AddLocation("Enemy03","WPR_0163","Walk",7f,false,false,0f);
		
		EnableWaypointLock(false);
		
		Spawn("Truck02","EuroTruck",AIArchetype.Scripted,"WPG_0781",-80f,false);
		ActivateTransform("Truck02","FlarePositions",false);
		
		// These guards are Watcher_Alarm and are never made objectives, so the mission can succeed
		// while they are still alive.
		Spawn("Enemy02","Male_Enemy_Basic_A",AIArchetype.Watcher_Alarm,"WPG_0939",120f,false);
		Spawn("Enemy04","Male_Enemy_Basic_A",AIArchetype.Watcher_Alarm,"WPG_0376",190f,false);
		Spawn("Hostage02","Female_Hostage_C",AIArchetype.Scripted,"WPG_0380",0f,false);
		SetAIProof("Hostage02",true);
		HideMark("Hostage02");
		Spawn("Captain","Male_Enemy_Captain_A",AIArchetype.Watcher_Alarm,"WPG_0808",300f,false);
		Spawn("Enemy05","Male_Enemy_Basic_A",AIArchetype.Watcher_Alarm,"WPG_0978",140f,false);

		// Only the four guards, Captain included, are set to 105 hit points; the snipers keep
		// whatever Spawn gives them.
		SetHitPoints("Enemy02",105f);
		SetHitPoints("Enemy04",105f);
		SetHitPoints("Enemy05",105f);
		SetHitPoints("Captain",105f);

		// These are the only objectives, and they match the three IsAlive waits that gate
		// SetMissionSuccessful.
		SetAsObjective("Enemy01");
		SetAsObjective("Enemy03");
		SetAsObjective("Sniper01");

		// Every enemy gets SetFullFastAlert, and only Enemy05 and Enemy02 are also NearSighted.
		SetFullFastAlert("Captain");
		SetFullFastAlert("Enemy05");
		NearSighted("Enemy05");
		SetFullFastAlert("Enemy01");
		SetFullFastAlert("Enemy02");
		NearSighted("Enemy02");
		SetFullFastAlert("Enemy03");
		SetFullFastAlert("Enemy04");
		SetFullFastAlert("Sniper01");

		while (PlayIntros()) yield return 0;

		while(!Wait(0.25f)) yield return 0;

		SetTutorialText("$[68:The Herencia Cartel is using this monsatery as a distribution hub.  Drugs, kidnapping, you name it.]",7f);

		while(!Wait(4f)) yield return 0;

		// Truck01 drives once from WPRoad_0001 to WPRoad_0016, and StartEngine is called right
		// after with the same "Truck" string that was passed as its movement style.
		Spawn("Truck01","EuroTruck",AIArchetype.Scripted,"WPRoad_0001",-90f,"WPRoad_0016",-90f,"Truck",AIController.PathingType.Once,true);
		StartEngine("Truck01","Truck");

		while(!Wait(3.25f)) yield return 0;

		// The lookout prompt appears only if Enemy01 or Enemy03 is still alive after about 7.5
		// seconds of waits (0.25 + 4 + 3.25). Sniper01 is not tested here.
		if (IsAlive("Enemy01") || IsAlive("Enemy03")) 
			SetTutorialText("$[69:Get to know the compound by picking off its three lookouts.]",9f);

		// Hostage03, 04 and 05 share one five-waypoint LoopTeleport route that starts at WPG_0244,
		// and the 1.25 second waits between spawns stagger them along it.
		Spawn("Hostage03","Male_Hostage_C",AIArchetype.Scripted,"WPG_0244",0f,"WPG_0244",0f,"Walk",AIController.PathingType.LoopTeleport);
		SetAIProof("Hostage03",true);
		HideMark("Hostage03");

		AddLocation("Hostage03","WPG_0244",string.Empty,0f);
		AddLocation("Hostage03","WPG_0242",string.Empty,0f);
		AddLocation("Hostage03","WPG_0189",string.Empty,0f);
		AddLocation("Hostage03","WPG_0171",string.Empty,0f);
		AddLocation("Hostage03","WPG_0095",string.Empty,0f);

		while (!Wait(1.25f)) yield return 0;

		Spawn("Hostage04","Female_Hostage_C",AIArchetype.Scripted,"WPG_0244",0f,"WPG_0244",0f,"Walk",AIController.PathingType.LoopTeleport);
		SetAIProof("Hostage04",true);
		HideMark("Hostage04");

		AddLocation("Hostage04","WPG_0244",string.Empty,0f);
		AddLocation("Hostage04","WPG_0242",string.Empty,0f);
		AddLocation("Hostage04","WPG_0189",string.Empty,0f);
		AddLocation("Hostage04","WPG_0171",string.Empty,0f);
		AddLocation("Hostage04","WPG_0095",string.Empty,0f);

		while (!Wait(1.25f)) yield return 0;

		Spawn("Hostage05","Male_Hostage_C",AIArchetype.Scripted,"WPG_0244",0f,"WPG_0244",0f,"Walk",AIController.PathingType.LoopTeleport);
		SetAIProof("Hostage05",true);
		HideMark("Hostage05");

		AddLocation("Hostage05","WPG_0244",string.Empty,0f);
		AddLocation("Hostage05","WPG_0242",string.Empty,0f);
		AddLocation("Hostage05","WPG_0189",string.Empty,0f);
		AddLocation("Hostage05","WPG_0171",string.Empty,0f);
		AddLocation("Hostage05","WPG_0095",string.Empty,0f);

		while (IsAlive("Enemy01")) yield return 0;
		while (IsAlive("Enemy03")) yield return 0;
		while (IsAlive("Sniper01")) yield return 0;

		while(!Wait(2f)) yield return 0;

		// This line is reached once all three objectives are dead in any order, because each
		// IsAlive loop above passes at once if its target is already dead.
		SetMissionSuccessful();
		
		yield return 0;
	}
}
