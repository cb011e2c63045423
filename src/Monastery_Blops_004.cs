/*
 * Runs a defend-the-squad sequence: once the destroyed fuel truck prop and two squad resources are
 * ready and the intros have finished, it places the wrecked truck, sends two squaddies forward and
 * releases three enemy waves over four numbered phases. Phases advance by polling Wait and
 * WaitOnMove once per frame, and the mission succeeds once EnemyCountGreaterThan(0) turns false.
 */
using UnityEngine;
					using System.Collections;
			 
					public class Monastery_Blops_004 : DesignLib
					{
						public override IEnumerator MissionScript()
						{
							// 1.
							SetCamera( "Camera_Position_A", true, false );
							AllowMarking( true );
							AllowFinalBullet( false );
							
							while ( !IsResourceReady( "FuelTruckDestroyed" ) )
								yield return 0;
							while ( !IsResourceReady( "Male_Squad_C" ) )
								yield return 0;
							while ( !IsResourceReady( "Female_Squad_A" ) )
								yield return 0;

							while ( PlayIntros() )
								yield return 0;

							// The wreck is placed only after IsResourceReady has confirmed
							// FuelTruckDestroyed, and it uses the same transform as the end of
							// Monastery_Blops_003.
							SpawnProp( "FuelTruck", "FuelTruckDestroyed", new Vector3( -42.88f, -0.09f, 18.21f ), 324.8112f, 0 );
							ActivateTransform( "FuelTruck_Explode", false );

							Spawn( "Squaddie1", "Male_Squad_C", AIArchetype.Fighter, "WPG_0235", 180f, "WPG_0550", 180, "Run" );
							Spawn( "Squaddie2", "Female_Squad_A", AIArchetype.Fighter, "WPG_0236", 180f, "WPG_0549", 180, "Run" );
							SetDamage( "Squaddie1", 0.035f );
							SetDamage( "Squaddie2", 0.035f );
							
							SetTutorialText( "$[649:We can handle threats on the ground. You watch the roofs.]", 6 );
							
							// Only Squaddie2's arrival gates phase 2, so Squaddie1 may still be
							// running when the first enemies spawn.
							while ( !WaitOnMove( "Squaddie2" ) )
								yield return 0;
							
							// 2.
							Spawn( "Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0887", 0f, "WPG_0872", 0, "Sprint" );
							Spawn( "Enemy02", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0771", 0f, "WPG_0715", 0, "Run" );
							SetDamage( "Enemy01", 0.02f );
							SetDamage( "Enemy02", 0.02f );
							// Both enemies must finish their moves, checked one after the other,
							// before the wait of 3 starts.
							while ( !WaitOnMove( "Enemy01" ) )
								yield return 0;
							while ( !WaitOnMove( "Enemy02" ) )
								yield return 0;

							while ( !Wait( 3 ) )
								yield return 0;
							
							// 3.
							Spawn( "Enemy04", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0219", 0, "WPG_0554", 0, "Run" );
							Spawn( "Enemy06", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0166", 0f, "WPR_0163", 0, "Run" );
							Spawn( "Enemy07", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0185", 0f, "WPR_0037", 0, "Run" );
							SetDamage( "Enemy04", 0.02f );
							HyperAlertVision( "Enemy07" );
							// Only the roof-waypoint spawns Enemy06 and Enemy07 get SetAIProof in
							// this wave; the ground enemy Enemy04 does not.
							SetAIProof( "Enemy06", true );
							SetAIProof( "Enemy07", true );
							while ( !Wait( 8 ) )
								yield return 0;
							
							// 4.
							Spawn( "Enemy08", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0771", 0f, "WPG_0778", 0, "Run" );
							Spawn( "Enemy09", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0887", 0f, "WPG_0859", 0, "Run" );
							Spawn( "Enemy11", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0185", 0f, "WPR_0038", 0, "Sprint" );
							// The squaddies gain combat only in the last wave, and
							// AllowFinalBullet flips from the false value set at the start to
							// true.
							EnableCombat( "Squaddie1", true );
							EnableCombat( "Squaddie2", true );
							SetDamage( "Enemy08", 0.02f );
							SetDamage( "Enemy09", 0.02f );
							SetAIProof( "Enemy11", true );
							HyperAlertVision( "Enemy11" );
							AllowFinalBullet( true );

							// Success requires every enemy from all waves to be down, not just the
							// phase 4 spawns.
							while ( EnemyCountGreaterThan( 0 ) )
								yield return 0;
							SetMissionSuccessful();
							yield return 0;
						}
					}
