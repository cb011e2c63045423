public class Monastery_Assault_Hangar_Vantages : AssaultMission {
	public Monastery_Assault_Hangar_Vantages() { }
	protected override void SetupSpawns() {
		CreateSpawn("Grunt_01A","Male_Enemy_Basic_Assault","WPG_0113","WPG_0069",5f,5f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_02A","Male_Enemy_Basic_Assault","WPG_0113","WPG_0070",2f,2f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_03A","Male_Enemy_Basic_Assault","WPG_0113","WPG_0053",4f,4f,1f,1f,"Hurry","Crouch","Left",true);
		CreateSpawn("Grunt_04A","Male_Enemy_Basic_Assault","WPG_0004","WPG_0055",3f,3f,3f,3f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_05A","Male_Enemy_Basic_Assault","WPG_0116","WPG_0074",4f,4f,2f,2f,"Hurry","Crouch","Left",true);
		CreateSpawn("Grunt_06A","Male_Enemy_Basic_Assault","WPG_0116","WPG_0077",2f,2f,1f,1f,"Hurry","Crouch","Right",true);
		CreateSpawn("Grunt_07A","Male_Enemy_Basic_Assault","WPG_0011","WPG_0008",4f,4f,1f,1f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_01B","Male_Enemy_Basic_Assault","WPG_0113","WPG_0053",2f,2f,1f,1f,"Hurry","Crouch","Right",true);
		CreateSpawn("Grunt_02B","Male_Enemy_Basic_Assault","WPG_0011","WPG_0008",4f,4f,1f,1f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_03B","Male_Enemy_Basic_Assault","WPG_0116","WPG_0074",3f,3f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_04B","Male_Enemy_Basic_Assault","WPG_0109","WPG_0077",2f,2f,1f,1f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_05B","Male_Enemy_Basic_Assault","WPG_0095","WPG_0066",100f,100f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_06B","Male_Enemy_Basic_Assault","WPG_0004","WPG_0055",4f,4f,5f,5f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_07B","Male_Enemy_Basic_Assault","WPG_0013","WPG_0050",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_08B","Male_Enemy_Basic_Assault","WPG_0109","WPG_0106",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_01C","Male_Enemy_Basic_Assault","WPG_0109","WPG_0077",3f,3f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_02C","Male_Enemy_Basic_Assault","WPG_0011","WPG_0106",2f,2f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_03C","Male_Enemy_Basic_Assault","WPG_0116","WPG_0073",3f,3f,3f,3f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_04C","Male_Enemy_Basic_Assault","WPG_0004","WPG_0012",8f,8f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_05C","Male_Enemy_Basic_Assault","WPG_0001","WPG_0058",2f,2f,3f,3f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_01D","Male_Enemy_Basic_Assault","WPG_0109","WPG_0096",5f,5f,3f,3f,"Hurry","Crouch","Right",true);
		CreateSpawn("Grunt_02D","Male_Enemy_Basic_Assault","WPG_0011","WPG_0108",6f,6f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_03D","Male_Enemy_Basic_Assault","WPG_0011","WPG_0101",100f,100f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_04D","Male_Enemy_Basic_Assault","WPG_0004","WPG_0058",10f,10f,2f,2f,"Hurry","Crouch","Right",true);
		CreateSpawn("Grunt_05D","Male_Enemy_Basic_Assault","WPG_0013","WPG_0061",3f,3f,2f,2f,"Hurry","Crouch","Right",true);
		CreateSpawn("Grunt_01E","Male_Enemy_Basic_Assault","WPG_0109","WPG_0107",5f,5f,1f,1f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_02E","Male_Enemy_Basic_Assault","WPG_0011","WPG_0106",2f,2f,2f,2f,"Hurry","Crouch","Left",true);
		CreateSpawn("Grunt_03E","Male_Enemy_Basic_Assault","WPG_0116","WPG_0073",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_04E","Male_Enemy_Basic_Assault","WPG_0004","WPG_0006",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_05E","Male_Enemy_Basic_Assault","WPG_0001","WPG_0059",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_01F","Male_Enemy_Basic_Assault","WPG_0112","WPG_0038",5f,5f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_02F","Male_Enemy_Basic_Assault","WPG_0011","WPG_0074",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_03F","Male_Enemy_Basic_Assault","WPG_0117","WPG_0051",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_04F","Male_Enemy_Basic_Assault","WPG_0079","WPG_0050",5f,5f,3f,3f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_05F","Male_Enemy_Basic_Assault","WPG_0079","WPG_0076",2f,2f,3f,3f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_01G","Male_Enemy_Basic_Assault","WPG_0112","WPG_0035",3f,3f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_02G","Male_Enemy_Basic_Assault","WPG_0102","WPG_0007",120f,120f,0f,0f,"Hurry","Crouch","Crouch",true);
		CreateSpawn("Grunt_03G","Male_Enemy_Basic_Assault","WPG_0109","WPG_0073",5f,5f,1f,1f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_04G","Male_Enemy_Basic_Assault","WPG_0112","WPG_0090",120f,120f,0f,0f,"Hurry","Crouch","Left",true);
		CreateSpawn("Grunt_05G","Male_Enemy_Basic_Assault","WPG_0079","WPG_0076",4f,4f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_01H","Male_Enemy_Basic_Assault","WPG_0117","WPG_0021",2f,2f,1f,1f,"Hurry","Crouch","Left",true);
		CreateSpawn("Grunt_02H","Male_Enemy_Basic_Assault","WPG_0028","WPG_0039",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_03H","Male_Enemy_Basic_Assault","WPG_0011","WPG_0106",4f,4f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_04H","Male_Enemy_Basic_Assault","WPG_0079","WPG_0015",120f,120f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_05H","Male_Enemy_Basic_Assault","WPG_0117","WPG_0019",120f,120f,0f,0f,"Hurry","Crouch","Left",true);
		CreateSpawn("Grunt_01I","Male_Enemy_Basic_Assault","WPG_0118","WPG_0118",100f,100f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_02I","Male_Enemy_Basic_Assault","WPG_0119","WPG_0119",100f,100f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_03I","Male_Enemy_Basic_Assault","WPG_0120","WPG_0120",100f,100f,0f,0f,"Hurry","Crouch","Stand",true);
	}
}
public class Monastery_Assault_Vantage01 : AssaultMission {
	public Monastery_Assault_Vantage01() { }
	protected override void SetupSpawns() {
		CreateSpawn("Grunt_0405_0486_0770","Male_Enemy_Basic_Assault","WPG_0405","WPG_0498",3f,3f,4f,4f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_0405_0460_0880","Male_Enemy_Basic_Assault","WPG_0405","WPG_0483",2f,2f,4f,4f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_0352_0502_0770","Male_Enemy_Basic_Assault","WPG_0352","WPG_0521",2f,2f,4f,4f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_0352_0495_0880","Male_Enemy_Basic_Assault","WPG_0405","WPG_0570",200f,200f,0f,0f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_0382_0587_0770","Male_Enemy_Basic_Assault","WPG_0382","WPG_0587",2f,2f,4f,4f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_0382_0710_0880","Male_Enemy_Basic_Assault","WPG_0382","WPG_0710",5f,5f,3f,3f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_0985_0574","Male_Enemy_Basic_Assault","WPG_0985","WPG_0574",2f,2f,3f,3f,"Run","Crouch","Stand",true);
	}
}
public class Monastery_Assault_Vantage02 : AssaultMission {
	public Monastery_Assault_Vantage02() { }
	protected override void SetupSpawns() {
		CreateSpawn("Grunt_01","Male_Enemy_Basic_Assault","WPG_0390","WPG_0301",6f,6f,2f,2f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_02","Male_Enemy_Basic_Assault","WPG_0340","WPG_0762",200f,200f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_03","Male_Enemy_Basic_Assault","WPG_0351","WPG_0898",200f,200f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_04","Male_Enemy_Basic_Assault","WPG_0350","WPG_0902",200f,200f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_05","Male_Enemy_Basic_Assault","WPG_0101","WPG_0294",200f,200f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_06","Male_Enemy_Basic_Assault","WPG_0328","WPG_0312",200f,200f,0f,0f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_07","Male_Enemy_Basic_Assault","WPG_0911","WPG_0163",5f,5f,4f,4f,"Hurry","Crouch","Stand",true);
		CreateSpawn("Grunt_08","Male_Enemy_Basic_Assault","WPG_0335","WPG_0766",200f,200f,0f,0f,"Hurry","Crouch","Stand",true);
	}
}
public class Monastery_Assault_Vantage03 : AssaultMission {
	public Monastery_Assault_Vantage03() { }
	protected override void SetupSpawns() {
		CreateSpawn("Grunt_01A","Male_Enemy_Basic_Assault","WPR_0185","WPR_0038",100f,100f,0f,0f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_02A","Male_Enemy_Basic_Assault","WPR_0185","WPR_0047",5f,5f,5f,5f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_03A","Male_Enemy_Basic_Assault","WPR_0188","WPR_0077",200f,200f,0f,0f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_04A","Male_Enemy_Basic_Assault","WPR_0058","WPR_0062",10f,10f,4f,4f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_05A","Male_Enemy_Basic_Assault","WPR_0058","WPR_0064",8f,8f,4f,4f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_06A","Male_Enemy_Basic_Assault","WPG_0723","WPG_0495",5f,5f,4f,4f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_07A","Male_Enemy_Basic_Assault","WPG_0723","WPG_0494",5f,5f,4f,4f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_08A","Male_Enemy_Basic_Assault","WPG_0723","WPG_0486",3f,3f,6f,6f,"Run","Crouch","Stand",true);
		CreateSpawn("Grunt_09A","Male_Enemy_Basic_Assault","WPG_0723","WPG_0483",5f,5f,5f,5f,"Run","Crouch","Stand",true);
	}
}
public class Monastery_Blops_001 : DesignLib {
	public Monastery_Blops_001() { }
	public override System.Collections.IEnumerator MissionScript() {
		SetCamera("Camera_Position_A",true,false);
		AllowMarking(true);
		AllowFinalBullet(false);
		while (!IsResourceReady("Male_Squad_A")) { yield return 0; }
		while (!IsResourceReady("Female_Squad_A")) { yield return 0; }
		while (!IsResourceReady("Male_Squad_C")) { yield return 0; }
		while (PlayIntros()) { yield return 0; }
		Spawn("Squaddie1","Male_Squad_A",AIArchetype.Scripted,"WPG_0910",0,"WPG_0039",0,"Run",AIController.PathingType.Once,true);
		Spawn("Squaddie2","Female_Squad_A",AIArchetype.Scripted,"WPG_0086",0,"WPG_0052",0,"Run",AIController.PathingType.Once,true);
		Spawn("Squaddie3","Male_Squad_C",AIArchetype.Scripted,"WPG_0104",0,"WPG_0046",0,"Sprint",AIController.PathingType.Once,true);
		while (!IsResourceReady("ExplosiveBarrelB")) { yield return 0; }
		SpawnProp("Barrel01","ExplosiveBarrelB",new UnityEngine.Vector3(53.66f,0f,58.27f),0f,-90f);
		SetDefenseWaypoint("Squaddie3","WPG_0047",0f,0.75f,0.75f,false);
		SetDamage("Squaddie1",0.0175f);
		SetDamage("Squaddie2",0.0175f);
		SetDamage("Squaddie3",0.0175f);
		SetAmmo("Squaddie1",10,false);
		SetAmmo("Squaddie2",10,false);
		SetAmmo("Squaddie3",10,false);
		while (!Wait(0.1f)) { yield return 0; }
		SetTutorialText("$[268:We have the intel, heading out.]",5f);
		while (!IsResourceReady("EuroTruck")) { yield return 0; }
		Spawn("Truck01","EuroTruck",AIArchetype.Scripted,"WPRoad_0034",-90f,"WPRoad_0031",-10f,"PickupTruck",AIController.PathingType.Once,true);
		while (!Wait(0.1f)) { yield return 0; }
		StartEngine("Truck01","PickupTruck");
		while (!Wait(3.25f)) { yield return 0; }
		SetTutorialText(string.Empty,-1f,-1);
		while (!Wait(0.25f)) { yield return 0; }
		SetTutorialText("$[269:Cartel reinforcements inbound on our position!]",5f);
		while (!Wait(0.5f)) { yield return 0; }
		MoveToCover("Squaddie3",CoverSide.Middle);
		while (!Wait(1.25f)) { yield return 0; }
		MoveToCover("Squaddie1",CoverSide.Middle);
		while (!Wait(0.25f)) { yield return 0; }
		MoveToCover("Squaddie2",CoverSide.Middle);
		Spawn("Enemy01","Male_Enemy_Basic_A",AIArchetype.Fighter,"WPG_0973",180f,"WPG_0208",180f,"Run",AIController.PathingType.Once,true);
		Spawn("Enemy02","Male_Enemy_Basic_B",AIArchetype.Fighter,"WPG_0973",180f,"WPG_0837",180f,"Run",AIController.PathingType.Once,true);
		Spawn("Enemy03","Male_Enemy_Basic_C",AIArchetype.Fighter,"WPG_0972",180f,"WPG_0201",180f,"Run",AIController.PathingType.Once,true);
		SetDamage("Enemy01",0.005f);
		SetDamage("Enemy02",0.005f);
		SetDamage("Enemy03",0.005f);
		while (!Wait(3.5f)) { yield return 0; }
		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");
		SetOffCover("Squaddie3");
		while (!Wait(0.5f)) { yield return 0; }
		EnableCombat("Squaddie1",true);
		EnableCombat("Squaddie2",true);
		EnableCombat("Squaddie3",true);
		while (EnemyCountGreaterThan(0)) { yield return 0; }
		Spawn("Truck02","EuroTruck",AIArchetype.Scripted,"WPRoad_0038",90f,"WPRoad_0036",20f,"PickupTruck",AIController.PathingType.Once,true);
		while (!Wait(0.1f)) { yield return 0; }
		StartEngine("Truck02","PickupTruck");
		SetTutorialText("$[270:Sounds like another truck, we'll hold position.  Reload if you can.]",7f);
		EnableCombat("Squaddie1",false);
		EnableCombat("Squaddie2",false);
		EnableCombat("Squaddie3",false);
		while (!Wait(0.1f)) { yield return 0; }
		MoveToCover("Squaddie3",CoverSide.Middle);
		while (!Wait(0.1f)) { yield return 0; }
		MoveToCover("Squaddie1",CoverSide.Middle);
		while (!Wait(0.25f)) { yield return 0; }
		MoveToCover("Squaddie2",CoverSide.Middle);
		while (!Wait(7.5f)) { yield return 0; }
		Spawn("Heavy01","Male_Enemy_Heavy_A",AIArchetype.Watcher_Agressive,"WPG_0975",180f,"WPG_0978",180f,"Walk",AIController.PathingType.Once,true);
		while (!Wait(0.2f)) { yield return 0; }
		Spawn("Heavy02","Male_Enemy_Heavy_A",AIArchetype.Watcher_Agressive,"WPG_0975",180f,false);
		AllowFinalBullet(true);
		SetDamage("Heavy01",0.0095f);
		SetDamage("Heavy02",0.0095f);
		AddLocation("Heavy01","WPG_0175","Walk",10f,false,false,0f);
		AddLocation("Heavy02","WPG_0189","Walk",10f,false,false,0f);
		SetTutorialText("$[271:Eyes on two heavies.  Don't let either spool up or we're dogfood.]",8f);
		while (!Wait(7.5f)) { yield return 0; }
		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");
		SetOffCover("Squaddie3");
		SetDamage("Squaddie1",0.0025f);
		SetDamage("Squaddie2",0.0025f);
		SetDamage("Squaddie3",0.0025f);
		while (!Wait(1f)) { yield return 0; }
		EnableCombat("Squaddie1",true);
		EnableCombat("Squaddie2",true);
		EnableCombat("Squaddie3",true);
		while (EnemyCountGreaterThan(0)) { yield return 0; }
		EnableCombat("Squaddie1",false);
		EnableCombat("Squaddie2",false);
		EnableCombat("Squaddie3",false);
		AddLocation("Squaddie2","WPG_0973","Run",10f,false,false,0f);
		while (!Wait(0.2f)) { yield return 0; }
		AddLocation("Squaddie1","WPG_0814","Run",10f,false,false,0f);
		while (!Wait(0.6f)) { yield return 0; }
		AddLocation("Squaddie3","WPG_0202","Run",10f,false,false,0f);
		while (!Wait(2.7f)) { yield return 0; }
		SetMissionSuccessful();
	}
}
public class Monastery_Blops_002 : DesignLib {
	public Monastery_Blops_002() { }
	System.Collections.IEnumerator SubScript() {
		SetInt("PreviousCount",0);
		while (true) {
			SetInt("Count",0);
			foreach (string enemy in GameScript.ForEachEnemy("Enemy07, Enemy08, Enemy09")) {
				if (Exists(enemy) && IsMarked(enemy)) Add("Count",1);
			}
			if (!IsEqual("PreviousCount","Count")) {
				SetInt("PreviousCount","Count");
				if (IsEqual("Count",2)) {
					SetTutorialText("$[277:These cabrons are really far apart.  We'll need to be quick.]",4f);
				} else if (IsEqual("Count",3)) {
					SetTutorialText("$[278:The second you fire they'll start running.  Play this smart and fast.]",4f);
				}
			}
			yield return 0;
		}
	}
	public override System.Collections.IEnumerator MissionScript() {
		GameScript.LaunchSubscript(SubScript());
		SetCamera("Camera_Position_A",true,false);
		AllowMarking(true);
		AllowFinalBullet(true);
		while (!IsResourceReady("Male_Squad_C")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_VIPBlind")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_B")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_C")) { yield return 0; }
		while (PlayIntros()) { yield return 0; }
		Spawn("Squaddie1","Male_Squad_C",AIArchetype.Scripted,"WPG_0211",0,false);
		Spawn("Enemy07","Male_Enemy_Basic_VIPBlind",AIArchetype.Watcher_Runner,"WPG_0925",0,"WPG_0925",0,"Walk",AIController.PathingType.Once,true);
		SetAlertWaypoint("Enemy07","WPG_0350",0f,"Hurry",false);
		Spawn("Enemy08","Male_Enemy_Basic_VIPBlind",AIArchetype.Watcher_Runner,"WPG_0986",0,"WPG_0986",0,"Walk",AIController.PathingType.Once,true);
		SetAlertWaypoint("Enemy08","WPG_0676",0f,"Hurry",false);
		Spawn("Enemy09","Male_Enemy_Basic_VIPBlind",AIArchetype.Watcher_Runner,"WPG_0389",0,"WPG_0389",0,"Walk",AIController.PathingType.Once,true);
		SetAlertWaypoint("Enemy09","WPG_0942",0f,"Hurry",false);
		Spawn("Enemy01","Male_Enemy_Basic_A",AIArchetype.Scripted,"WPG_0852",0,"WPG_0852",0,"Walk",AIController.PathingType.PingPong,true);
		SetAlertWaypoint("Enemy01","WPG_0250",0f,"Hurry",false);
		Spawn("Enemy02","Male_Enemy_Basic_A",AIArchetype.Scripted,"WPG_0266",0,"WPG_0266",0,"Walk",AIController.PathingType.PingPong,true);
		SetAlertWaypoint("Enemy02","WPG_0228",0f,"Hurry",false);
		Spawn("Enemy03","Male_Enemy_Basic_B",AIArchetype.Scripted,"WPG_0144",0,"WPG_0144",0,"Walk",AIController.PathingType.PingPong,true);
		SetAlertWaypoint("Enemy03","WPG_0109",0f,"Hurry",false);
		Spawn("Enemy05","Male_Enemy_Basic_C",AIArchetype.Scripted,"WPG_0430",0,"WPG_0430",0,"Walk",AIController.PathingType.PingPong,true);
		SetAlertWaypoint("Enemy05","WPG_0447",0f,"Hurry",false);
		Spawn("Enemy06","Male_Enemy_Basic_C",AIArchetype.Scripted,"WPR_0008",0,"WPR_0008",0,"Walk",AIController.PathingType.PingPong,true);
		SetAlertWaypoint("Enemy06","WPR_0001",0f,"Hurry",false);
		SetAIProof("Squaddie1",true);
		SetVIP("Enemy07","VIP");
		SetVIP("Enemy08","VIP");
		SetVIP("Enemy09","VIP");
		SetAsObjective("Enemy07");
		SetAsObjective("Enemy08");
		SetAsObjective("Enemy09");
		AddEscapeWaypoint("WPG_0942");
		AddEscapeWaypoint("WPG_0676");
		AddEscapeWaypoint("WPG_0350");
		MoveToCover("Squaddie1",CoverSide.Middle);
		SetTutorialText("$[276:ID the three VIPs before engaging.]",8f);
		AddLocation("Enemy01","WPG_0217","Walk",8f,false,false,0f);
		AddLocation("Enemy02","WPG_0837","Walk",5f,false,false,0f);
		AddLocation("Enemy03","WPG_0502","Walk",6f,false,false,0f);
		AddLocation("Enemy05","WPG_0571","Walk",5f,false,false,0f);
		AddLocation("Enemy06","WPR_0001","Walk",3f,false,false,0f);
		AddLocation("Enemy07","WPG_0179","Walk",8f,false,false,0f);
		AddLocation("Enemy08","WPG_0664","Walk",8f,false,false,0f);
		AddLocation("Enemy09","WPG_0380","Walk",7f,false,false,0f);
		while (EnemyCountGreaterThan(7)) { yield return 0; }
		PanicAttack("Enemy07");
		PanicAttack("Enemy08");
		PanicAttack("Enemy09");
		while (IsAlive("Enemy07") || IsAlive("Enemy08") || IsAlive("Enemy09")) { yield return 0; }
		while (!Wait(2f)) { yield return 0; }
		SetMissionSuccessful();
		yield return 0;
	}
}
