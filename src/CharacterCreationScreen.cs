/*
 * Avatar setup screen. On transition in it picks the onboarding or normal layout and syncs the
 * username fields, flag images and gendered animators with the current profile. Button handlers
 * change nationality, gender or ethnicity and refresh the matching UI, and avatar data is saved on
 * LaunchTraining and when leaving.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameClient.Analytics;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CharacterCreationScreen : FrontEndMenu
{
	[SerializeField]
	private List<InputField> m_userNameInputs = null;
	[SerializeField]
	private List<GameObject> m_toShowForOnboarding = null;
	[SerializeField]
	private List<GameObject> m_toHideForOnboarding = null;
	[SerializeField]
	private List<Image> m_flagImages = null;
	[SerializeField] 
	private Animator[] m_genderSwapAnimators = null;

	public override IEnumerator OnTransitionIn ()
	{
		yield return base.OnTransitionIn ();

		// Uses the onboarding layout while onboarding is not complete.
		ConfigureForOnboarding(!FrontEndOnboarding.Instance.OnboardingComplete);

		// Update the username UI fields.
		SetUserName(SocialManager.UserName);

		// Update the flag.
		UpdateNationality();

		// Update the gendered mesh.
		UpdateGender();
	}

	public override void OnTransitionOut (bool deactivate)
	{
		if(AvatarManager.Instance != null)
		{
			AvatarManager.Instance.SaveAvatarData();
		}
		base.OnTransitionOut(deactivate);
	}

	private void ConfigureForOnboarding(bool isOnboarding)
	{
		// Remove system header
		Header.Instance.SetShowing(!isOnboarding);

		// Null entries in either list are skipped.
		foreach(GameObject go in m_toShowForOnboarding)
		{
			if(go != null)
			{
				go.SetActive(isOnboarding);
			}
		}
		
		foreach(GameObject go in m_toHideForOnboarding)
		{
			if(go != null)
			{
				go.SetActive(!isOnboarding);
			}
		}
	}

	private void UpdateNationality()
	{
		foreach(Image nationalityImage in m_flagImages)
		{
			nationalityImage.sprite = MultiplayerDatabase.instance.GetFlag(SocialManager.Nationality);
		}
		
		//on nationality change, reload the front end header
		Header.Instance.RefreshValues();
	}

	private void UpdateGender()
	{
		foreach(Animator anim in m_genderSwapAnimators)
		{
			// Inactive animators are skipped and keep their old state until UpdateGender runs
			// again while they are active.
			if(anim.isActiveAndEnabled)
			{
				anim.SetBool("IsFemale", AvatarManager.Instance.IsFemale);
			}
		}
	}

	public void LaunchTraining()
	{
		// Save the avatar so it doesn't reset your choices.
		AvatarManager.Instance.SaveAvatarData();
	}

	public void SetUserName(string name)
	{
		// The new name is stored in SaveData, but the fields are filled from
		// SocialManager.UserName.
		SaveData.Instance.UserName = name;

		foreach(InputField input in m_userNameInputs)
		{
			input.text = SocialManager.UserName;
		}
		
		//on username change, reload the front end header
		Header.Instance.RefreshValues();
	}

	public void ChangeNationality(int direction)
	{
		int nationality = (int)SocialManager.Nationality;
		int count = 25;
		// Adding count before the modulo keeps the result non-negative for steps down to -25: 0
		// with direction -1 gives 24, and 24 with +1 gives 0.
		nationality = (nationality + direction + count) % count;
		SocialManager.Nationality = (SocialManager.ENationality)nationality;

		AnalyticsManager.eventProcessor.OnChangedAvatar(
			SocialManager.Nationality.ToString(),
			AvatarManager.Instance.IsFemale,
			AvatarManager.Instance.m_avatarData.ethnicity.ToString());

		// Update the flag.
		UpdateNationality();
	}

	public void ChangeGender(int direction)
	{
		AvatarManager.Instance.SwapGender();
		
		// Update the gendered mesh.
		UpdateGender();
	}

	public void ChangeHead(int direction)
	{
	}

	public void ChangeEthnicity(int direction)
	{
		AvatarManager.Instance.SwapEthnicity(direction);
	}

	public void ChangeSkin(int direction)
	{
	}

	public void UsernameChanged()
	{
		foreach(InputField input in m_userNameInputs)
		{
			string buffer = input.text;
			
			//REMOVE ANY ILLEGAL CHARACTERS
			input.text = Regex.Replace(buffer, @"[^ _+-=~/!@#$%&*\w\.@-]", string.Empty);
		}
	}
}
