/*
 * Scripts a capture-the-lieutenant mission whose outcome depends on whether Squaddie2 gets within
 * 2.0 of Enemy03. After resources and intros, it spawns two squaddies, three Watcher_Agressive
 * snipers and three scripted ground enemies under SetStupid, with Enemy03 set as the objective. It
 * waits for the snipers to die, then smokes the building and sends the ground enemies running. The
 * same proximity check is then polled across three windows in turn: a Wait(3) window, a Wait(1)
 * window after Squaddie1 is redirected, and a window that lasts until Enemy03 finishes its move. A
 * hit in any window leads to success; missing all three ends in failure, with the reason chosen by
 * whether Enemy03 is still alive.
 */
using UnityEngine;
					using System.Collections;
			 
					public class Monastery_Blops_005 : DesignLib
					{
						public override IEnumerator MissionScript()
						{
							ActivateTransform( "SmokeColumn", false );
							
							// Set Camera
							SetCamera( "Camera_Position_A", true, false );
							AllowMarking( true );
							AllowFinalBullet( false );
							
							while ( !IsResourceReady( "FuelTruckDestroyed" ) )
								yield return 0;
							// The wreck is spawned as soon as its own resource is ready, before
							// any character resource is checked.
							SpawnProp( "FuelTruck", "FuelTruckDestroyed", new Vector3( -42.88f, -0.09f, 18.21f ), 324.8112f, 0 );
							ActivateTransform( "FuelTruck_Explode", false );

							while ( !IsResourceReady( "Male_Squad_B" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Squad_C" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Enemy_Sniper_A" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Enemy_Basic_Blind" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Enemy_Captain_A" ) )
								yield return 0;

							while ( PlayIntros() )
								yield return 0;

							Spawn( "Squaddie1", "Male_Squad_B", AIArchetype.Scripted, "WPG_0399", 100 );
							Spawn( "Squaddie2", "Male_Squad_C", AIArchetype.Scripted, "WPG_0516", 100 );
							SetAIProof( "Squaddie2", true );

							// 1.
							Spawn( "Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0036", 0, "WPR_0038", 0, "Walk" );
							Spawn( "Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0167", 0 );
							Spawn( "Sniper03", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0099", 0 );
							Spawn( "Enemy01", "Male_Enemy_Basic_Blind", AIArchetype.Scripted, "WPG_0391", 0 );
							Spawn( "Enemy02", "Male_Enemy_Basic_Blind", AIArchetype.Scripted, "WPG_0388", 0 );
							Spawn( "Enemy03", "Male_Enemy_Captain_A", AIArchetype.Scripted, "WPG_0389", 0 );
							
							SetStupid( "Enemy01" );
							SetStupid( "Enemy02" );
							SetStupid( "Enemy03" );
							SetAsObjective( "Enemy03" );

							MoveToCover( "Squaddie1", CoverSide.Right );
							MoveToCover( "Squaddie2", CoverSide.Right );
							PlayCoverAnim( "Squaddie1", CoverAnim.Hold_R );

							SetTutorialText("$[650:One of Herencia's key <color=#ff2222ff><b><i>Cartel Lieutenants</i></b></color> is holed up inside and we need him alive.]", 6.25f);
							while ( !Wait( 6.5f ) )
								yield return 0;
							
							// If all three snipers died during the 6.5 wait, the prompt and its
							// wait loop are skipped and the script goes straight to the praise
							// text.
							if ( IsAlive("Sniper01") || IsAlive("Sniper02") || IsAlive("Sniper03") )
							{
								SetTutorialText("$[651:Take out the snipers up top and I’ll smoke out the target.]", 6.25f, 1);
								
								while ( IsAlive("Sniper01") || IsAlive("Sniper02") || IsAlive("Sniper03") )
									yield return 0;
								SetTutorialText( string.Empty, -1, -1 );
							}

							SetTutorialText("$[652:Nice work!]", 3);
							while ( !Wait( 2.5f ) )
								yield return 0;
							// Throw animation first, smoke at WPG_0404 2.5 later, then the
							// animation is reset to None before Squaddie1 is taken off cover and
							// moved.
							PlayCoverAnim( "Squaddie1", CoverAnim.ThrowGrenade_R );
							while ( !Wait( 2.5f ) )
								yield return 0;
							Spawn( "GrenadeSmoke", "VFX_GrenadeSmoke", AIArchetype.Scripted, "WPG_0404" );
							while ( !Wait( 0.5f ) )
								yield return 0;
							PlayCoverAnim( "Squaddie1", CoverAnim.None );
							SetTutorialText("$[653:Heading in!]", 3,1);
							while ( !Wait( 0.25f ) )
								yield return 0;
							SetOffCover( "Squaddie1" );
							AddLocation( "Squaddie1", "WPG_0387", "Run", 2f  );
							
							while ( !Wait( 3.75f ) )
								yield return 0;
							Spawn( "GrenadeSmoke2", "VFX_GrenadeSmoke", AIArchetype.Scripted, "WPG_0390" );
							while ( !Wait( 0.5f ) )
								yield return 0;
							SetTutorialText("$[654:Target’s on the move.  Take down the grunts while I grab our target.]", 10f);
							
							// Enemy03 is marked through Squaddie1 just before the three ground
							// enemies are sent running, 0.25 and 0.5 apart.
							MarkEnemy( "Squaddie1", "Enemy03", 0.10f );
							
							AddLocation( "Enemy02", "WPG_0264", "Run", 2f  );
							while ( !Wait( 0.25f ) )
								yield return 0;
							AddLocation( "Enemy03", "WPG_0224", "Run", 2f  );
							while ( !Wait( 0.5f ) )
								yield return 0;
							AddLocation( "Enemy01", "WPG_0683", "Run", 2f );

							while ( !Wait( 3.5f ) )
								yield return 0;
							
							// Van01 is given three comma-separated road waypoints; only the third
							// capture branch uses it again, sending it to WPRoad_0026.
							Spawn( "Van01", "PanelVan_A", AIArchetype.Scripted, "WPRoad_0018", 90, "WPRoad_0045, WPRoad_0047, WPRoad_0048", 75, "PickupTruck" );
							StartEngine( "Van01", "PickupTruck" );
							
							// Unlike the plain waits, this loop body runs the capture check on
							// every frame until Wait(3) reports done. A hit makes Enemy03
							// surrender, pulls Squaddie2 out of cover, sends both Squaddie1 and
							// Enemy03 to WPG_0067, and ends the coroutine with success through
							// yield break.
							while ( !Wait( 3 ) )
							{
								if ( IsWithinRange( "Squaddie2", "Enemy03", 2.0f ) )
								{
									SetMovementData( "Enemy03", "Surrender" );
									ClearTargetWaypoint( "Squaddie2" );
									SetOffCover( "Squaddie2" );
									
									EnableCombat( "Squaddie1", false );
									
									AddLocation( "Squaddie1", "WPG_0067", "Run", 2f  );
									SetMovementData( "Enemy03", "Surrender" );
									AddLocation( "Enemy03", "WPG_0067", "Run", 2f  );
									
									while ( !Wait( 4, 1 ) )
										yield return 0;

									SetMissionSuccessful();
									yield break;
								}
								
								yield return 0;
							}
							
							
							// With no capture in the first window, Squaddie1 is redirected and the
							// same check repeats for a Wait(1) window.
							AddLocation( "Squaddie1", "WPG_0138", "Run", 2f  );

							while ( !Wait( 1f ) )
							{
								if ( IsWithinRange( "Squaddie2", "Enemy03", 2.0f ) )
								{
									SetMovementData( "Enemy03", "Surrender" );
									ClearTargetWaypoint( "Squaddie2" );
									SetOffCover( "Squaddie2" );
									
									EnableCombat( "Squaddie1", false );
									
									AddLocation( "Squaddie1", "WPG_0067", "Run", 2f  );
									SetMovementData( "Enemy03", "Surrender" );
									AddLocation( "Enemy03", "WPG_0067", "Run", 2f  );
									
									while ( !Wait( 4, 1 ) )
										yield return 0;

									SetMissionSuccessful();
									yield break;
								}
								
								yield return 0;
							}

							// The last window lasts until Enemy03 finishes its move. A capture
							// here also shows a line, removes Enemy03 and Squaddie2 with
							// GameScript.Unspawn and points the victory camera at Van01 before
							// reporting success.
							while ( !WaitOnMove("Enemy03") )
							{
								if ( IsWithinRange( "Squaddie2", "Enemy03", 2.0f ) )
								{
									SetMovementData( "Enemy03", "Surrender" );
									ClearTargetWaypoint( "Squaddie2" );
									SetOffCover( "Squaddie2" );
									
									EnableCombat( "Squaddie1", false );
									
									AddLocation( "Squaddie1", "WPG_0067", "Run", 2f  );
									SetMovementData( "Enemy03", "Surrender" );
									AddLocation( "Enemy03", "WPG_0067", "Run", 2f  );
									
									SetTutorialText("$[655:Sorry, but I need to grill this asshole off the books.  Go!  Go!]", 8.5f);
									
									while ( !Wait( 5, 2 ) )
										yield return 0;
									
									// remove character
									GameScript.Unspawn( "Enemy03");
									GameScript.Unspawn( "Squaddie2");
									while ( !Wait( 1, 2 ) )
										yield return 0;
									
									SetVictoryCamera( "Van01", 2f, 0.5f, 1, 6, 0.5f );
									AddLocation( "Van01", "WPRoad_0026" );
									
									while ( !Wait( 2, 2 ) )
										yield return 0;
									SetMissionSuccessful();
									yield break;
								}
								yield return 0;
							}
							
							// Reaching this point means no window produced a capture: a living
							// Enemy03 is swapped for the escaping truck, and a dead one fails the
							// mission at once.
							if ( IsAlive("Enemy03") )
							{
								GameScript.Unspawn( "Enemy03" );
								// Spawns Truck01 and moves it off with the target.
								Spawn( "Truck01", "PanelVan_A", AIArchetype.Scripted, "WPRoad_0018", 90 );
								StartEngine( "Truck01", "PickupTruck" );
								AddLocation( "Truck01", "WPRoad_0027" );

								EnableCombat( "Squaddie1", true );
								SetTarget( "Squaddie1", "Truck01" );
								
								// The failure waits only on the truck entering WPRoad_0026 plus
								// the 1.5 camera pause that follows.
								while ( !WaitOnEnterWP( "Truck01", "WPRoad_0026" ) )
									yield return 0;
								
								SetVictoryCamera( "Truck01", 1f, 1, 1.5f, 3.5f, 0.55f );
								
								while ( !Wait( 1.5f ) )
									yield return 0;
								SetMissionFailed( "Enemy escaped" );
							}
							else
							{
								SetMissionFailed( "We needed the target alive" );
							}
							yield return 0;
						}
					}
