/*
 * Runs one sniper player's match state: mana gain, the death-and-respawn countdown with greyscale
 * and HUD changes, vantage moves behind a screen fade, and switching between hiding and aiming.
 * Tick does nothing once the game has ended. While a fade runs it only drives the fade. After
 * that, the local team's player handles respawn, then aims while zoomed and hides otherwise, and
 * the other team aims only through an MPTrainingController. The Hiding flag ties the parts
 * together: aiming clears it and starts the glint coroutine, while hiding sets it, stops glinting
 * and, for the enemy team, hides the model after a delay.
 */
using System;
using System.Collections;
using GameClient;
using GameClient.PersistentData;

using UnityEngine;

public class MPPlayerAIController : AIController
{
	/// <summary>
	/// Compared with MultiplayerManager.Instance.Team throughout to tell the local player from the
	/// opponent.
	/// </summary>
	[HideInInspector]
	public int Team = 0;
	/// <summary>
	/// Seconds spent dead before Respawn is requested; m_RespawnTimer counts up to it.
	/// </summary>
	public float RespawnTimer = 0f;
	public int CurrentVantageIndex = 0;
	public float GreyscaleFadeInDuration;
	public float GreyscaleFadeOutDuration;
	/// <summary>
	/// Accumulated seconds between glint rolls in GlintBehavior; m_GlintChance is the chance, from
	/// 0 to 1, that a roll glints.
	/// </summary>
	public float m_GlintInterveral;
	public float m_GlintChance;
	public int MinimapSpriteSize;
	public Sprite MinimapSprite = null;
	/// <summary>
	/// Capped at MultiplayerMissionData.MaximumMana by IncreaseMana.
	/// </summary>
	public float Mana = 0f;

	private bool Hiding = false;
	private float m_RespawnTimer = 0f;
	/// <summary>
	/// Set when the vantage index changes; cleared by a shot or by AtNewVantage(true).
	/// </summary>
	private bool m_AtNewVantage = false;

	/// <summary>
	/// Zero means no fade is running. Any positive value is the current position along the fade
	/// curve.
	/// </summary>
	private float FadeOutTimer = 0f;
	private ScreenFadeOut m_ScreenFade;

	private Greyscale m_GreyscaleEffect;
	private float m_GreyscaleTimer;

	private bool m_CanGlint;
	private Coroutine m_GlintBehaviorCoroutine;
	private bool m_GlintBehaviorActive;
	private float m_GlintSize;
	private float m_GlintTimer;

	private Coroutine m_HidingBehaviorCoroutine;
	private float m_ModelDisableDelay;
	private bool m_ModelEnabled;
	private bool m_HidingBehaviorActive;

	private int MinimapPoolIndex;

	/// <summary>
	/// Post-respawn countdown. While it is positive, IsRespawning stays true and Tick returns
	/// before aiming.
	/// </summary>
	private float m_RespawnPenaltyTimer;
	private bool m_RespawnVantageChange;

	private bool m_Invincible;
	/// <summary>
	/// Last mana total reported to analytics. It only advances while mana is below the cap.
	/// </summary>
	float prevMana;

    public override void Init()
	{
		base.Init();

		// Both effects are looked up once among the main camera's children and reused on every
		// respawn.
		m_ScreenFade = CameraManager.Instance.main.GetComponentInChildren<ScreenFadeOut>();
		m_GreyscaleEffect = CameraManager.Instance.main.GetComponentInChildren<Greyscale>();
		m_GreyscaleTimer = 0f;

		m_CanGlint = true;
		m_GlintBehaviorCoroutine = null;
		m_GlintBehaviorActive = false;
		m_GlintTimer = 0f;

		m_HidingBehaviorCoroutine = null;
		m_ModelDisableDelay = 1f;
		m_ModelEnabled = true;
		m_HidingBehaviorActive = false;

		m_RespawnPenaltyTimer = 0f;
		m_RespawnVantageChange = false;

		// -1 means no minimap icon has been assigned yet.
		MinimapPoolIndex = -1;

		CurrentVantageIndex = 0;
		m_AtNewVantage = false;

		Mana = 0f;

		m_Invincible = false;
	}

	public override void OnSpawn(float angle, string waypoint)
	{
		if (Team == MultiplayerManager.Instance.Team)
		{
			// Runs before base.OnSpawn, and only for the local team.
			SC_HollowPoints.DisableHollowPoints();
		}

		base.OnSpawn(angle, waypoint);

		m_RespawnTimer = 0f;
		FadeOutTimer = 0f;

		m_RespawnVantageChange = false;

		m_ScreenFade.enabled = false;

		// Any hiding or glint coroutine left from the previous life is stopped, and the fade
		// overlay is switched off.
		StopHidingBehavior();
		StopGlintingBehavior();
	}

	/// <summary>
	/// For the local team, every mesh and skinned renderer is switched off and a minimap icon is
	/// assigned once. Both teams then go through Hide.
	/// </summary>
	public void SetTeamAndHideClientModel(int team)
	{
		Team = team;

		if (Team == MultiplayerManager.Instance.Team)
		{
			MeshRenderer[] modelMeshes = GetComponentsInChildren<MeshRenderer>(true);
			foreach (MeshRenderer mesh in modelMeshes)
				mesh.enabled = false;

			SkinnedMeshRenderer[] modelSkins = GetComponentsInChildren<SkinnedMeshRenderer>(true);
			foreach (SkinnedMeshRenderer skin in modelSkins)
				skin.enabled = false;

			if (MinimapPoolIndex == -1)
			{
				MinimapPoolIndex = TugOWar.Instance.AssignMinimapIcon(MinimapSpriteSize, MinimapSprite, 0f);
				TugOWar.Instance.UpdateIcon(MinimapPoolIndex, Color.white, Owner.transform.position);
			}
		}

		Hide();
	}

	public void EnablePartialUI(bool show)
	{
		UIManager.Instance.HUD.SetActive(show);
	}
	/// <summary>
	/// Overtime takes precedence over the final rush, otherwise 1. Example: not in overtime, with
	/// the clock at or below FinalRushTrigger, FinalRushDPMultiplier is used.
	/// </summary>
	public float GetManaRechargeMultiplier()
	{
		float manaRechargeMultiplier = 1;
		if(MultiplayerMission.SingletonInstance.Overtime == true)
		{
			manaRechargeMultiplier = MultiplayerMissionData.Instance.OvertimeDPMultiplier;
		}
		else if(UIManager.Instance.Clock <= MultiplayerMissionData.Instance.FinalRushTrigger)
		{
			manaRechargeMultiplier = MultiplayerMissionData.Instance.FinalRushDPMultiplier;
		}
		return manaRechargeMultiplier;
	}

	public void IncreaseMana(float time)
	{
		if (UIManager.Instance.Clock > 0)
		{
			if (Owner.CurrentHitPoints > 0 && !IsRespawning())
			{
				// Example: with fill rate 2, a 0.5 s step and multiplier 1.5, mana rises by 1.5.
				Mana += time * (float)MultiplayerMissionData.Instance.ManaFillRate * GetManaRechargeMultiplier();
				if (Mana < MultiplayerMissionData.Instance.MaximumMana)
                {
					// Only gains that leave mana under the cap are reported, so a tick that
					// reaches the cap adds nothing to analytics.
					if (prevMana < Mana)
					{
							GameClient.Analytics.AnalyticsManager.valueStore.OnManaEarned(this.Team != MultiplayerManager.Instance.Team, Mana - prevMana);
					}
					prevMana = Mana;
				}

				Mana = Math.Min(MultiplayerMissionData.Instance.MaximumMana, Mana);
			}

			// The local HUD is refreshed while the clock runs, even when dead or respawning.
			if (Team == MultiplayerManager.Instance.Team)
			{
				TugOWar.Instance.UpdateReinforcementUI(Mana);
			}
		}
	}

	public void ToggleInvincibility(bool toggle)
	{
		m_Invincible = toggle;
	}

	public bool IsInvincibile()
	{
		return m_Invincible;
	}

	public bool IsRespawning()
	{
		// Covers both the dead countdown and the penalty that follows. m_RespawnTimer is only
		// cleared in OnSpawn.
		return m_RespawnPenaltyTimer > 0f || m_RespawnTimer > 0f;
	}

	public bool CanTarget()
	{
		return !IsRespawning() && !Hiding;
	}

	public override void Tick()
	{
		if (MultiplayerManager.Instance == null || MultiplayerMission.SingletonInstance.GameEnded)
		{
			return;
		}

		// The manager is told about a close miss on every tick the flag stays raised. The flag is
		// cleared here only when there is no AlertnessController.
		if (Owner.CloseMiss && Owner.CurrentHitPoints > 0)
		{
			if (Owner.AlertnessController == null)
			{
				Owner.CloseMiss = false;
			}

			MultiplayerManager.Instance.NotifyCloseMiss(CurrentVantageIndex);
		}

		IncreaseMana(ScriptManager.Instance.DeltaTime);

		if (FadeOutTimer > 0f)
		{
			AnimationCurve curve = MultiplayerMissionData.Instance.FadeOutCurve;

			// The respawn curve applies during the penalty and before the game starts.
			if (m_RespawnPenaltyTimer > 0 || MultiplayerMission.SingletonInstance.GameStarted == false)
			{
				curve = MultiplayerMissionData.Instance.FadeOutCurveOnRespawn;
			}

			// The teleport fires on the single frame where the curve crosses up to 1. The fade
			// ends once the curve comes back to 0 or below, and the HUD is shown again.
			float lastValue = curve.Evaluate(FadeOutTimer);
			FadeOutTimer += Time.deltaTime * ValueManager.Instance["Vantage Point Change Time"];
			float value = curve.Evaluate(FadeOutTimer);

			if (!m_ScreenFade.enabled)
			{
				m_ScreenFade.enabled = true;
			}

			m_ScreenFade.alpha = value;

			if (lastValue < 1f && value >= 1f)
			{
				OnChangeVantagePoint(Team, CurrentVantageIndex);
			}

			if (value <= 0f)
			{
				FadeOutTimer = 0f;

				if (m_ScreenFade.enabled)
				{
					m_ScreenFade.enabled = false;
				}

				EnablePartialUI(true);
			}

			// Nothing else runs during a fade, so respawn timing and aiming pause while it runs.
			return;
		}

		// It's my team
		if (MultiplayerManager.Instance.Team == Team)
		{
			// While dead, greyscale ramps in. Example: a 2 s fade-in with 0.5 s elapsed gives
			// strength 0.25, and a zero duration gives strength 0. The zoom slider, shoot button
			// and vantage buttons are hidden meanwhile.
			if (Owner.CurrentHitPoints <= 0f && m_RespawnTimer < RespawnTimer)
			{
				if (m_GreyscaleEffect != null)
				{
					if (m_GreyscaleTimer == 0f)
					{
						m_GreyscaleEffect.ToggleEffect(true);
					}

					m_GreyscaleTimer = Mathf.Min(m_GreyscaleTimer + ScriptManager.Instance.DeltaTime, GreyscaleFadeInDuration);
					m_GreyscaleEffect.SetStrength(GreyscaleFadeInDuration == 0 ? 0 : m_GreyscaleTimer / (float)GreyscaleFadeInDuration);
				}

				UIManager.Instance.ZoomSliderKnob.transform.parent.gameObject.SetActive(false);
				UIManager.Instance.ShootButton.gameObject.SetActive(false);

				//reset zoom with the new slider
				UIManager.Instance.ZoomSliderKnob.SetValueDelta(PlayerProfile.Instance.reverseZoomSlider ? -1: 1);

				TugOWar.Instance.SetVantageButtonsVisibility(false);

				m_RespawnTimer += ScriptManager.Instance.DeltaTime;

				if (m_RespawnTimer >= RespawnTimer)
				{
					// The greyscale timer starts the penalty phase at full strength, so it can
					// ramp down from there.
					m_GreyscaleTimer = GreyscaleFadeOutDuration;

					TugOWar.Instance.SetVantageButtonsVisibility(true);

					MultiplayerManager.Instance.Respawn(Team);
					m_RespawnPenaltyTimer = MultiplayerMissionData.Instance.RespawnPenalty;
				}
			}

			// On its first tick the penalty phase shows the map and death tooltips. Each tick it
			// refills ammo and updates the countdown text. When the timer runs out it restores the
			// map, zoom slider, tooltips and greyscale.
			if (m_RespawnPenaltyTimer > 0f)
			{
				if (!m_RespawnVantageChange)
				{
					m_RespawnVantageChange = true;

					TugOWar.Instance.ToggleMapDisplay(m_RespawnVantageChange);

					TugOWar.Instance.ToggleDeathTooltips(true);

				}

				if (m_GreyscaleEffect != null)
				{
					m_GreyscaleTimer = Mathf.Max(m_GreyscaleTimer - ScriptManager.Instance.DeltaTime, 0f);
					m_GreyscaleEffect.SetStrength(GreyscaleFadeOutDuration == 0 ? 0 : m_GreyscaleTimer / (float)GreyscaleFadeOutDuration);
				}
				Sniper.Instance.RefillAmmo();

				m_RespawnPenaltyTimer -= ScriptManager.Instance.DeltaTime;
				MultiplayerMission.SingletonInstance.ShowRespawnText(m_RespawnPenaltyTimer);
				UIManager.Instance.StartAudioCountdown(UIManager.CountdownType.Strong);

				if (m_RespawnPenaltyTimer <= 0)
				{
					if (m_RespawnVantageChange)
					{
						m_RespawnVantageChange = false;
						TugOWar.Instance.ToggleMapDisplay(m_RespawnVantageChange);
					}

					if (m_GreyscaleEffect != null)
					{
						m_GreyscaleEffect.ToggleEffect(false);
					}
					UIManager.Instance.ZoomSliderKnob.transform.parent.gameObject.SetActive(true);
					UIManager.Instance.CancelCountdownAudio();

					TugOWar.Instance.ToggleDeathTooltips(false);
				}

				return;
			}

			// Update my sniper
			if (Sniper.Instance.IsZoomed() && !Sniper.Instance.IsReloading())
			{
				// Update targeting only if not reloading
				AimGunAt(Camera.main.transform.forward);
			}
			else
			{
				Hide();
			}
		}
		// Other team
		else
		{
			// The opposing player aims only when a training controller is present and aiming while
			// alive.
			MPTrainingController t = GetComponent<MPTrainingController>();
			if (t != null)
			{
				if (t.Aiming && Owner.CurrentHitPoints > 0)
				{
					Vector3 loc = Owner.transform.position;
					loc.y += Owner.TargetController.RayCollisionPoint(0).y + 0; //Place target at the head/Neck area the little sphere in middle of model for better accuaracy to avoid issue.

					if (t.Target != null)
					{
						AimGunAt(t.Target.transform.position - loc);
					}
				}
			}
		}
	}

	/// <summary>
	/// A different index starts a fade at a tiny positive value, so the fade branch of Tick takes
	/// over. It also stores the new index and notifies the manager. The teleport itself happens
	/// later in OnChangeVantagePoint when the curve reaches 1.
	/// </summary>
	public void ChangeVantagePoint(int newVantage)
	{
		if (newVantage != CurrentVantageIndex)
		{
			AudioManager.Instance.PlayCachedSound("ui_button_click_basic");

			FadeOutTimer = 0.0001f;
			EnablePartialUI(false);

			if (newVantage != CurrentVantageIndex)
			{
				CurrentVantageIndex = newVantage;
				m_AtNewVantage = true;
			}

			MultiplayerManager.Instance.ChangeVantagePoint(Team, CurrentVantageIndex);
			MultiplayerManager.Instance.Hide(Team);

			UIManager.Instance.ZoomSliderKnob.SetValueDelta(PlayerProfile.Instance.reverseZoomSlider ? -1 : 1);
	}

		// Runs even when the index is unchanged.
		m_GlintTimer = 0f;
	}

	public void OnChangeVantagePoint(int team, int vantagePoint)
	{
		// Team 0 uses the blue vantage list and any other value the red. vantagePoint must index
		// into it.
		System.Collections.Generic.List<MultiplayerMissionData.VantageData> vantageData = team != 0 ? MultiplayerMissionData.Instance.RedVantageData : MultiplayerMissionData.Instance.BlueVantageData;
		MissionManager.Instance.CurrentMission.MissionScript.Teleport(name, vantageData[vantagePoint].waypoint, Vector3.zero);

		if (vantagePoint != CurrentVantageIndex)
		{
			CurrentVantageIndex = vantagePoint;
			m_AtNewVantage = true;
		}

		// Only the local team switches camera and moves its minimap icon.
		if (team == MultiplayerManager.Instance.Team)
		{
			MissionManager.Instance.CurrentMission.MissionScript.SetCamera(vantageData[vantagePoint].camera, true, false);
			TugOWar.Instance.UpdateIcon(MinimapPoolIndex, Color.white, Owner.transform.position);
		}

		m_GlintTimer = 0f;

	}

	public override void MarkForDeath(Vector3 trajectory, float distance)
	{
		base.MarkForDeath(trajectory, distance);
		// Hides the model after the delay even though the Hiding flag may be unset.
		StartHidingBehavior(m_ModelDisableDelay, true);
	}

	public void Hide()
	{
		// Repeated calls are ignored until aiming clears Hiding.
		if (!Hiding)
		{
			MultiplayerManager.Instance.Hide(Team);
			OnHide();
		}
	}

	/// <summary>
	/// Sets Hiding and puts the animator back to idle in middle cover. It also starts the delayed
	/// model hide, which applies only to the enemy team, and stops glinting.
	/// </summary>
	public void OnHide()
	{
		Hiding = true;
		Owner.SetAnimatorValue("Shooting", false);
		Owner.SetAnimatorValue("Alertness", 0f);
		(Owner as Character).SetCover(CoverSide.Middle, false, 0f);

		StartHidingBehavior(m_ModelDisableDelay);
		StopGlintingBehavior();
	}

	private void SetVisibility(bool enabled)
	{
		m_ModelEnabled = enabled;

		MeshRenderer[] modelMeshes = GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer mesh in modelMeshes)
			mesh.enabled = enabled;

		// Every MeshRenderer is toggled, but only the first SkinnedMeshRenderer found.
		SkinnedMeshRenderer modelSkin = GetComponentInChildren<SkinnedMeshRenderer>(true);
		modelSkin.enabled = enabled;
	}

	public bool IsHidden()
	{
		return Hiding;
	}

	public void AimGunAt(Vector3 forward)
	{
		// The manager gets the main camera's forward, while the local pose uses the forward passed
		// in.
		MultiplayerManager.Instance.AimGunAt(Team, Camera.main.transform.forward);

		OnAimGunAt(forward);
	}

	public void OnAimGunAt(Vector3 forward)
	{
		// Leaving cover raises alertness and starts the glint coroutine. An enemy model hidden
		// earlier is shown again.
		if (Hiding)
		{
			(Owner as Character).SetOffCover();
			Owner.SetAnimatorValue("Alertness", 100f);
			Hiding = false;
			StartGlintBehavior();
		}

		if (!m_ModelEnabled && Team == MultiplayerManager.Instance.EnemyTeam)
		{
			StopHidingBehavior();
			SetVisibility(true);
		}

		float abovePlayerLeftAngle = -45f;
		float abovePlayerRightAngle = -abovePlayerLeftAngle;
		float maxGunHeight = 2f;

		float shotAngle = Utils.GetAngleToPosition(Vector3.zero, forward);
		float curAngle = Owner.transform.rotation.eulerAngles.y;

		float calculatedAngle = shotAngle - curAngle;

		// Brings the difference into -180..180. Example: shot 10 with body 350 gives -340, which
		// becomes 20.
		if (Math.Abs(calculatedAngle) > 180f)
		{
			if (calculatedAngle < 0)
			{
				calculatedAngle += 360f;
			}
			else
			{
				calculatedAngle -= 360f;
			}
		}

		float desiredAngle = curAngle;

		// Beyond ±45 degrees the body turns 67.5 degrees (0.75 of the 90 degree arc) toward that
		// side, wrapped to 0..360. Example: body 30 with difference -60 gives -37.5, then 322.5.
		if (calculatedAngle < abovePlayerLeftAngle || calculatedAngle > abovePlayerRightAngle)
		{
			if (calculatedAngle < 0)
			{
				desiredAngle -= (abovePlayerRightAngle - abovePlayerLeftAngle) * 0.75f;
			}
			else
			{
				desiredAngle += (abovePlayerRightAngle - abovePlayerLeftAngle) * 0.75f;
			}

			if (desiredAngle < 0)
			{
				desiredAngle += 360f;
			}

			if (desiredAngle > 360f)
			{
				desiredAngle -= 360f;
			}
		}

		Owner.PathController.TargetAngle = desiredAngle;

		// Maps -45..45 onto -1..1 and clamps. Example: 22.5 gives -1 + 2 × 67.5/90 = 0.5.
		float perc = -1f + 2f * ((calculatedAngle - abovePlayerLeftAngle) / (abovePlayerRightAngle - abovePlayerLeftAngle));
		perc = Math.Min(perc, 1f);
		perc = Math.Max(perc, -1f);
		Owner.SetAnimatorValue("LateralAimPercentage", perc);

		// top half of circle is positive, bottom is negative
		Vector3 dir = forward;
		float yVal = dir.y;
		float yxVal = new Vector2(dir.x, dir.z).magnitude;
		// Example: forward (0, 0.5, 1) gives a ratio of 0.5, a sine of about 0.479 and a gun
		// height near 0.96.
		float angle = Mathf.Sin(yVal / yxVal);

		float desiredGunHeight = angle * maxGunHeight;
		Owner.SetAnimatorValue("VerticalAimPercentage", desiredGunHeight);

        Owner.SetAnimatorValue("Shooting", true);
	}

	public void OnShotGun()
	{
		AudioManager.Instance.PlaySound("Default Sniper Shot", Sound.AttachTo(gameObject.transform));
		Owner.SetAnimatorTrigger("Shoot");

		// The muzzle flash plays only when the target controller implements IEffectsUser.
		IEffectsUser effectUser = Owner.TargetController as IEffectsUser;
		if (effectUser != null)
		{
			effectUser.effects.TriggerMuzzleFlashEffect();
		}

		ClearNewVantageFlag();
	}

	public void ClearNewVantageFlag()
	{
		m_AtNewVantage = false;
	}

	/// <summary>
	/// Returns the flag as it was before an optional clear.
	/// </summary>
	public bool AtNewVantage(bool reset = false)
	{
		bool temp = m_AtNewVantage;
		if (reset == true)
		{
			ClearNewVantageFlag();
		}
		return temp;
	}

	public void ToggleCanGlint(bool toggle)
	{
		m_CanGlint = toggle;
	}

	public void InterruptGlinting()
	{
		// Only the opposing player's weapon glint is interrupted. Its target controller is cast to
		// HumanoidTargetController.
		if (Team != MultiplayerManager.Instance.Team)
		{
			((HumanoidTargetController)Owner.TargetController).effects.InterruptWeaponGlintEffect();
		}
	}

	private void StartGlintBehavior()
	{
		if (!m_GlintBehaviorActive)
		{
			// Hosted on ScriptManager rather than this component, so StopGlintingBehavior stops it
			// there.
			m_GlintBehaviorCoroutine = ScriptManager.Instance.StartCoroutine(GlintBehavior());
		}
	}

	private IEnumerator GlintBehavior()
	{
		m_GlintBehaviorActive = true;
		// Loops once per frame while aiming, alive and not respawning.
		while (MultiplayerManager.Instance != null && !Hiding && Owner.CurrentHitPoints > 0f && !IsRespawning())
		{
			// Subtracting the interval carries any overshoot forward. Example: interval 2 with the
			// timer at 2.1 rolls once and leaves 0.1. The timer does not grow on the frame that
			// rolls.
			if (m_GlintTimer >= m_GlintInterveral)
			{
				if (UnityEngine.Random.value < m_GlintChance)
				{
					if (Team == MultiplayerManager.Instance.Team)
					{
						MultiplayerManager.Instance.PlayerGlint(Team, ValueManager.Instance["Glint Size Multiplier"]);
					}
					else if (!MultiplayerManager.MultiplayerPlay)
					{
						MultiplayerManager.Instance.PlayerGlint(Team, ValueManager.Instance["Enemy Glint Size Multiplier"]);
					}
				}

				m_GlintTimer -= m_GlintInterveral;
			}
			else
			{
				m_GlintTimer += ScriptManager.Instance.DeltaTime;
			}

			yield return 0;
		}

		m_GlintBehaviorActive = false;

		yield return null;
	}

	public void TriggerGlint(float glintSizeMod)
	{
		// No glint while hidden or while glinting is switched off. Otherwise the frame is recorded
		// on the owner.
		if (Hiding || !m_CanGlint)
		{
			return;
		}

		Owner.LastFrameGlinted = Time.frameCount;

		if (Team == MultiplayerManager.Instance.Team)
		{
			if (Sniper.Instance.scopedRenderer != null)
			{
				Sniper.Instance.scopedRenderer.TriggerGlint();
			}
		}
		else
		{
			((HumanoidTargetController)Owner.TargetController).effects.TriggerWeaponGlintEffect(glintSizeMod);
		}
	}

	private void StopGlintingBehavior()
	{
		if (m_GlintBehaviorActive && m_GlintBehaviorCoroutine != null)
		{
			ScriptManager.Instance.StopCoroutine(m_GlintBehaviorCoroutine);
		}
		// The flag is cleared even when no coroutine was running.
		m_GlintBehaviorActive = false;
	}

	private void StartHidingBehavior(float delay, bool overrideHiding = false)
	{
		// Only the enemy team's model is hidden. Its health meter is hidden even when the
		// coroutine is already running or the model is already off.
		if (Team == MultiplayerManager.Instance.EnemyTeam)
		{
			if (m_ModelEnabled && !m_HidingBehaviorActive)
			{
				m_HidingBehaviorCoroutine = StartCoroutine(HidingBehavior(delay, overrideHiding));
			}
			(Owner as Character).HideHealthMeter();
		}
	}

	IEnumerator HidingBehavior(float delay, bool overrideHiding)
	{
		m_HidingBehaviorActive = true;

		// Counts the delay down while hiding lasts, or always with overrideHiding. If the player
		// aims first, the model stays visible.
		while (delay > 0f && (Hiding || overrideHiding))
		{
			delay -= ScriptManager.Instance.DeltaTime;

			if (MultiplayerManager.Instance == null)
			{
				yield break;
			}

			yield return null;
		}

		if (Hiding || overrideHiding)
		{
			SetVisibility(false);
		}

		m_HidingBehaviorActive = false;
	}

	private void StopHidingBehavior()
	{
		if (m_HidingBehaviorActive && m_HidingBehaviorCoroutine != null)
		{
			// Stops on this component, which is where StartHidingBehavior started it.
			StopCoroutine(m_HidingBehaviorCoroutine);
			m_HidingBehaviorCoroutine = null;
		}
		m_HidingBehaviorActive = false;
	}
}
