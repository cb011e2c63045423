/*
 * Scripts a timed squad-support sequence as a coroutine: MissionScript waits for four character
 * resources and the intros, then runs four numbered phases in a fixed order. Each phase starts
 * only after the previous phase's polling loop ends. Every pause is a while loop that calls a
 * DesignLib query (Wait, WaitOnMove, IsAlive or EnemyCountGreaterThan) and yields 0 until the
 * result flips, so the script moves on at most one check per frame. Actors are addressed only by
 * the string names given to Spawn, so later calls such as SetDamage or EnableCombat reach only
 * units spawned earlier under the same name. The run ends in SetMissionSuccessful after the
 * closing explosions.
 */
using UnityEngine;
					using System.Collections;
			 
					public class Monastery_Blops_003 : DesignLib
					{
						public override IEnumerator MissionScript()
						{
							SetCamera( "Camera_Position_B", true, false );
							AllowMarking( true );
							AllowFinalBullet( false );
							ActivateTransform( "SmokeColumn", false );

							// Each of the four resources is polled in turn until it reports ready,
							// and the intros start only after all four have done so.
							while ( !IsResourceReady( "Male_Enemy_Sniper_A" ) )
								yield return 0;
							while ( !IsResourceReady( "Female_Squad_A" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Squad_A" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Squad_C" ) )
								yield return 0;

							// PlayIntros is polled until it returns false, so the first Spawn
							// cannot run while it still reports true.
							while ( PlayIntros() )
								yield return 0;

							// 1.
							Spawn( "Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0099", 30, false );
							EnableWaypointLock( false );
							Spawn( "Squaddie1", "Female_Squad_A", AIArchetype.Scripted, "WPG_0688", 180f );
							Spawn( "Squaddie2", "Male_Squad_A", AIArchetype.Scripted, "WPG_0688", 180f );
							Spawn( "Squaddie3", "Male_Squad_C", AIArchetype.Scripted, "WPG_0688", 180f );
							
							SetDamage( "Squaddie1", 0.035f );
							SetDamage( "Squaddie2", 0.035f );
							SetDamage( "Squaddie3", 0.035f );

							AddLocation( "Squaddie1", "WPG_0992", "Sprint", 1 );
							// Squaddie2 and Squaddie3 are sent off 0.30 and then 0.15 (the Wait
							// arguments) after the squaddie before them, which staggers their
							// departures.
							while ( !Wait( 0.30f ) )
								yield return 0;
							SetTutorialText( "$[283:We need time to set the explosives.  Keep these assholes off of us.]", 8 );
							AddLocation( "Squaddie2", "WPG_0993", "Sprint", 1, false, true, 70 );
							while ( !Wait( 0.15f ) )
								yield return 0;
							AddLocation( "Squaddie3", "WPG_0658", "Sprint", 1, false, true );
							// Because the conditions are joined with &&, this loop exits as soon
							// as any one of the three WaitOnMove calls returns true, so the code
							// below can run while the other two squaddies are still moving.
							while ( !WaitOnMove( "Squaddie1" ) && !WaitOnMove( "Squaddie2" ) && !WaitOnMove( "Squaddie3" ) )
								yield return 0;
							MoveToCover( "Squaddie1" );
							EnableWaypointLock( true );
							// Enemy01 was spawned as Scripted and gets combat only here, after the
							// waypoint lock is restored; the phase then blocks until it is dead.
							EnableCombat( "Enemy01", true );
							while ( IsAlive( "Enemy01" ) )
								yield return 0;
							SetTutorialText( "$[284:Nice Shot.]", 5 );

							while ( !Wait( 1 ) )
								yield return 0;

							// 2.
							Spawn( "Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0405", 0, "WPG_0721", -90, "Sprint", AIController.PathingType.Once, true );
							while ( !Wait( 0.25f ) )
								yield return 0;
							// This waypoint argument carries two comma-separated names, while
							// Enemy02 and Enemy04 are given a single waypoint each.
							Spawn( "Enemy03", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0405", 0, "WPG_0435, WPG_0670", -90, "Sprint", AIController.PathingType.Once, true );
							while ( !Wait( 0.25f ) )
								yield return 0;
							Spawn( "Enemy04", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0405", 0, "WPG_0430", -90, "Sprint", AIController.PathingType.Once, true );

							SetDamage( "Enemy02", 0.008f );
							SetDamage( "Enemy03", 0.008f );
							SetDamage( "Enemy04", 0.008f );

							SetTutorialText( "$[285:More inbound.]", 3 );
							AddLocation( "Squaddie3", "WPG_0643", "Sprint", 1 );
							while ( !Wait( 4.5f ) )
								yield return 0;
							MoveToCover( "Squaddie3" );
							EnableCombat( "Squaddie2", true );
							EnableCombat( "Squaddie3", true );
							while ( EnemyCountGreaterThan( 0 ) )
								yield return 0;
							
							// Between waves each squaddie is set to 12 ammo and its SetDamage
							// value drops from 0.035 to 0.005; Squaddie2 and Squaddie3 also lose
							// combat until after the heavy warning.
							SetAmmo( "Squaddie1", 12 );
							SetAmmo( "Squaddie2", 12 );
							SetAmmo( "Squaddie3", 12 );
							SetDamage( "Squaddie1", 0.005f );
							SetDamage( "Squaddie2", 0.005f );
							SetDamage( "Squaddie3", 0.005f );
							
							EnableCombat( "Squaddie2", false );
							EnableCombat( "Squaddie3", false );
							
							// 3.
							Spawn( "Enemy05", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0188", 0f, "WPR_0077", 0, "Run", AIController.PathingType.Once, true );
							Spawn( "Heavy01", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WPG_0405", 0, "WPG_0435", 0, "Walk", AIController.PathingType.Once, true );
							AddLocation( "Heavy01", "WPG_0670", "Walk" );
							FarSighted( "Heavy01" );
							SetDamage( "Heavy01", 0.03f );
							while ( !Wait( 5.5f ) )
								yield return 0;
							SetTutorialText( "$[286:We got a heavy on your eleven.  And we're sitting on F*ing fuel truck.  Take him down!!!]", 5 );
							while ( !Wait( 3 ) )
								yield return 0;
							// Combat resumes 5.5 + 3 = 8.5 (the two Wait arguments) after Heavy01
							// spawns, once the warning text has been shown.
							EnableCombat( "Squaddie2", true );
							EnableCombat( "Squaddie3", true );
							// Both kills are required and are checked in this order; if Enemy05 is
							// already dead, its loop passes on the first check.
							while ( IsAlive( "Heavy01" ) )
								yield return 0;
							while ( IsAlive( "Enemy05" ) )
								yield return 0;

							while ( !Wait( 0.25f ) )
								yield return 0;

							// 4.
							SetTutorialText( "$[287:What the hell are the Federales doing here?  Go!  Go! Go!]", 8 );
							
							// All three squaddies drop out of combat before leaving cover, so the
							// exit runs only on their AddLocation orders.
							EnableCombat( "Squaddie1", false );
							EnableCombat( "Squaddie2", false );
							EnableCombat( "Squaddie3", false );

							while ( !Wait( 2 ) )
								yield return 0;

							SetOffCover( "Squaddie1" );
							SetOffCover( "Squaddie2" );
							SetOffCover( "Squaddie3" );

							while ( !Wait( 1 ) )
								yield return 0;
							AddLocation( "Squaddie1", "WPG_0685", "Run", 100 );
							AddLocation( "Squaddie2", "WPG_0683", "Hurry", 100 );
							while ( !Wait( 0.25f ) )
								yield return 0;
							AddLocation( "Squaddie3", "WPG_0687", "Hurry", 100 );
							
							Spawn( "Truck01", "PoliceCarFederale", AIArchetype.Scripted, "WPG_0874", -160, "WPG_0980", -135, "PickupTruck" );
							StartEngine( "Truck01", "PickupTruck" );
							Spawn( "Truck02", "PoliceCarFederale", AIArchetype.Scripted, "WPG_0547", -160, "WPG_0670", -160, "PickupTruck" );
							StartEngine( "Truck02", "PickupTruck" );
							SetVictoryCamera( "Squaddie2", 2, 1, 1, 13, 0.75f );
							
							while ( !Wait( 3.75f ) )
								yield return 0;
							// Three explosions are spawned under the same name "Explosion" at
							// WPG_0992, the second 0.25 after the first and the third 0.1 after
							// that; the destroyed fuel truck prop is placed with the second one.
							Spawn( "Explosion", "VFX_TowerExplosion", AIArchetype.Scripted, "WPG_0992", 0, false );
							while ( !Wait( 0.25f ) )
								yield return 0;
							Spawn( "Explosion", "VFX_TowerExplosion", AIArchetype.Scripted, "WPG_0992", 0, false );
							// The later Monastery_Blops scripts spawn this prop with the same
							// position and 324.8112 rotation.
							SpawnProp( "FuelTruck", "FuelTruckDestroyed", new Vector3( -42.88f, -0.09f, 18.21f ), 324.8112f, 0 );
							ActivateTransform( "FuelTruck_Explode", false );
							while ( !Wait( 0.1f ) )
								yield return 0;
							Spawn( "Explosion", "VFX_TowerExplosion", AIArchetype.Scripted, "WPG_0992", 0, false );
							while ( !Wait( 2.25f ) )
								yield return 0;
							SetMissionSuccessful();
						}

					}
