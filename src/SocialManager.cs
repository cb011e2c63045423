/*
 * Static access to the player's identity. Nationality is cached from save data after the first
 * read. The display name falls back from the saved name to the platform user name to a fixed
 * default. Id, authentication state and sign-in pass straight through to Social.localUser.
 */
using GameClient;
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine;

public static class SocialManager
{
	public enum ENationality
	{
		Argentina,
		Australia,
		Brazil,
		Canada,
		China,
		Egypt,
		France,
		Germany,
		India,
		Israel,
		Italy,
		Japan,
		Mexico,
		Netherlands,
		Nigeria,
		Norway,
		Pakistan,
		Russia,
		SouthAfrica,
		SouthKorea,
		Spain,
		Turkey,
		UnitedArabEmirates,
		UnitedKingdom,
		UnitedStates,
		/// <summary>
		/// Count is placed last so its value equals the number of nationalities; it is not itself a
		/// nationality.
		/// </summary>
		Count
	}

	/// <summary>
	/// Null until first read or set. After that, save data is not read again, so changes written
	/// straight to SaveData are not picked up.
	/// </summary>
	private static ENationality? s_nationality;
	public static ENationality Nationality
	{
		get
		{
			if (!s_nationality.HasValue)
			{
				s_nationality = (ENationality)SaveData.Instance.Nationality;
			}
			return s_nationality.Value;
		}
		set
		{
			// Writes to save data and the cache together, so they stay in step.
			SaveData.Instance.Nationality = (int)value;
			s_nationality = value;
		}
	}

	public static string UserName
	{
		get
		{
			string name = SaveData.Instance.UserName;
			if(string.IsNullOrEmpty(name))
			{
				if(!string.IsNullOrEmpty(Social.localUser.userName))
				{
					name = Social.localUser.userName;
				}
				else
				{
					name = "ShadowBreak";
				}
			}
			return name;
		}
	}

	public static string Id
	{
		get
		{
			return Social.localUser.id;
		}
	}

	public static bool IsAuthenticated
	{
		get
		{
			return Social.localUser.authenticated;
		}
	}

	public static void Authenticate(Action<bool> callback)
	{
		Social.localUser.Authenticate(callback);
	}
}
