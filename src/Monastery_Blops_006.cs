/*
 * Scripts a hold-the-position mission in four timed phases: two waves of Basic_A fighters with a
 * scripted sniper, then two walking heavies with a Basic_C fighter, then a van that brings two
 * squaddies. Phases advance only on Wait polling, so spawns follow a fixed timeline rather than
 * kills. The ending blocks on Enemy02, Heavy01, Heavy02 and Enemy06 dying, checked in that order,
 * then shows the victory camera on Squaddie2 and reports success; no other enemy is checked.
 */
using UnityEngine;
					using System.Collections;
			 
					public class Monastery_Blops_006 : DesignLib
					{
						public override IEnumerator MissionScript()
						{
							// Set Camera
							SetCamera( "Camera_Position_A", true, false );
							AllowMarking( true );
							AllowFinalBullet( false );
							
							ActivateTransform( "SmokeColumn", false );
							
							while ( !IsResourceReady( "FuelTruckDestroyed" ) )
								yield return 0;
							SpawnProp( "FuelTruck", "FuelTruckDestroyed", new Vector3( -42.88f, -0.09f, 18.21f ), 324.8112f, 0 );
							ActivateTransform( "FuelTruck_Explode", false );

							while ( !IsResourceReady( "Male_Enemy_Basic_A" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Enemy_Basic_B" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Enemy_Basic_C" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Enemy_Sniper_A" ) )
								yield return 0;

							while ( PlayIntros() )
								yield return 0;

							// 1.
							Spawn( "Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0086", 0, "WPG_0260", 0, "Sprint" );
							// Each Basic_A fighter gets CanTargetPlayer right after its Spawn; the
							// same pattern repeats for Enemy04 and Enemy05 and later for both
							// heavies.
							CanTargetPlayer( "Enemy01", true );
							Spawn( "Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0086", 0, "WPG_0228", 0, "Sprint" );
							CanTargetPlayer( "Enemy02", true );
							Spawn( "Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0151", 0 );
							
							while ( !Wait( 0.25f ) )
								yield return 0;
							
							SetTutorialText( "$[656:Looks like you've got heavy hostile activity on route to your location. \n\nDefend your position!]", 6.0f, -1 );
							
							SetDamage( "Enemy01", 0.01f );
							SetDamage( "Enemy02", 0.01f );
							
							while ( !Wait( 4 ) )
								yield return 0;
							// Sniper01 was spawned as Scripted and enters combat only 0.25 + 4
							// after the first wave appears.
							EnableCombat( "Sniper01", true );
							
							// 2.
							while ( !Wait( 7 ) )
								yield return 0;
							Spawn( "Enemy04", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0351", 0, "WPG_0198", 0, "Sprint" );
							CanTargetPlayer( "Enemy04", true );
							Spawn( "Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0348", 0, "WPG_0196", 0, "Sprint" );
							CanTargetPlayer( "Enemy05", true );
							
							SetDamage( "Enemy04", 0.01f );
							SetDamage( "Enemy05", 0.01f );
							
							while ( !Wait( 2 ) )
								yield return 0;
							SetTutorialText( "$[657:You've got more inbound from the main building!]", 6.0f, -1 );
							
							// 3.
							while ( !Wait( 4 ) )
								yield return 0;
							// Each heavy spawns on a Walk path and then gets a further waypoint
							// through AddLocation; Heavy02 gets EnableCombat here, while Heavy01
							// gets no EnableCombat call anywhere in this script.
							Spawn( "Heavy01", "Male_Enemy_Heavy_A", AIArchetype.Scripted, "WPG_0390", 180, "WPG_0355", 0, "Walk" );
							AddLocation( "Heavy01", "WPG_0378", "Walk", 100 );
							Spawn( "Heavy02", "Male_Enemy_Heavy_A", AIArchetype.Scripted, "WPG_0405", 180, "WPG_0383", 0, "Walk" );
							AddLocation( "Heavy02", "WPG_0252", "Walk" );
							EnableCombat( "Heavy02", true );
							
							Spawn( "Enemy06", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0348", 0, "WPG_0309", 0, "Run" );
							SetDamage( "Enemy06", 0.01f );
							
							// 4.
							while ( !Wait( 5 ) )
								yield return 0;
							// The van spawns 5 after phase 3 and the squaddies appear at road
							// waypoints 9 later, 14 in all after the heavies.
							Spawn( "Van01", "PanelVan_A", AIArchetype.Scripted, "WPRoad_0012", 90, "WPRoad_0040", 65, "PickupTruck" );
							StartEngine( "Van01", "PickupTruck" );
							
							while ( !Wait( 9 ) )
								yield return 0;
							
							SetTutorialText( "$[658:The cavalry's arrived!]", 2 );
	               			Spawn( "Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPRoad_0041", 180, "WPRoad_0042", 180, "Walk");
							Spawn( "Squaddie2", "Male_Squad_B", AIArchetype.Scripted, "WPRoad_0043", 180, "WPRoad_0044", 180, "Walk" );
							SetDamage( "Squaddie1", 0.01f );
							SetDamage( "Squaddie2", 0.01f );

							while ( !Wait( 2.25f ) )
								yield return 0;
							SetTutorialText( "$[659:Sorry I had to skip out before, Herencia's been holding my sister hostage so I really needed that intel.]", 16 );

							EnableCombat( "Squaddie1", true );
							MoveToCover( "Squaddie2" );
							while ( !Wait( 0.25f ) )
								yield return 0;
							EnableCombat( "Squaddie2", true );
							// Each squaddie targets one heavy, and both heavies get a 200 vision
							// range on every axis, CanTargetPlayer and a SetDamage value of 0.005.
							SetTarget( "Squaddie1", "Heavy01" );
							SetTarget( "Squaddie2", "Heavy02" );
							FarSighted( "Squaddie1" );
							SetVisionRange( "Heavy01", new Vector3( 200, 200, 200 ) );
							CanTargetPlayer( "Heavy01", true);
							SetVisionRange( "Heavy02", new Vector3( 200, 200, 200 ) );
							CanTargetPlayer( "Heavy02", true);
							SetDamage( "Heavy01", 0.005f );
							SetDamage( "Heavy02", 0.005f );
							while ( !Wait( 3.5f ) )
								yield return 0;
							EnableCombat( "Heavy02", true );
							while ( !Wait( 1.5f ) )
								yield return 0;
							// Enemy06's SetDamage value drops from 0.01 to 0.003 as it enters
							// combat, 3.5 + 1.5 = 5 after the squaddie targets are set.
							SetDamage( "Enemy06", 0.003f );
							FarSighted( "Enemy06" );
							EnableCombat( "Enemy06", true );
							

							// Kills are awaited one name at a time; a unit that is already dead
							// passes its loop on the first check, so the order matters only while
							// several of them are alive.
							while ( IsAlive( "Enemy02" ) )
								yield return 0;
							while ( IsAlive( "Heavy01" ) )
								yield return 0;
							while ( IsAlive( "Heavy02" ) )
								yield return 0;
							while ( IsAlive( "Enemy06" ) )
								yield return 0;
							
							while ( !Wait( 1 ) )
								yield return 0;
							SetVictoryCamera( "Squaddie2", 2f, 2.5f, 1.5f, 4.5f, 0.55f );
							while ( !Wait( 2 ) )
								yield return 0;
							SetMissionSuccessful();
						}
					}
