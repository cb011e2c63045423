/*
 * Keeps the profile as one text file of key=value; pairs under Unity's persistentDataPath, named
 * after the OS user. GetValue and SetValue each read the whole file, and SetValue writes it back
 * in full.
 */
using System.IO;
using GameClient.PersistentData;
using UnityEngine;

public class SaveFile : IKeyValueStore, IPersistentData
{
	private string m_CachedSavePath;

	public string GetValue(string key)
	{
		string value = string.Empty;
		string fileText = File.ReadAllText(SavePath());
		// The key must start the text or follow a ';' or whitespace, so "Volume" does not match
		// inside "MusicVolume".
		int keyIndex = FindKey(fileText, key);
		if (keyIndex >= 0)
		{
			// The value runs from after '=' to the next ';': in "a=1;Volume=5;" the key Volume
			// yields "5".
			int valueStart = fileText.IndexOf("=", keyIndex) + 1;
			int valueEnd = fileText.IndexOf(";", valueStart);
			value = fileText.Substring(valueStart, valueEnd - valueStart);
		}
		return value;
	}

	public void SetValue(string key, string value)
	{
		string fileText = File.ReadAllText(SavePath());
		int keyIndex = FindKey(fileText, key);
		if (keyIndex >= 0)
		{
			int valueStart = fileText.IndexOf("=", keyIndex) + 1;
			int valueEnd = fileText.IndexOf(";", valueStart);
			fileText = fileText.Substring(0, valueStart) + value + fileText.Substring(valueEnd);
		}
		else
		{
			// New keys are appended at the end with their terminating ';'.
			fileText = fileText + key + "=" + value + ";";
		}
		File.WriteAllText(SavePath(), fileText);
	}

	private static int FindKey(string fileText, string key)
	{
		string token = key + "=";
		int keyIndex = fileText.IndexOf(token);
		// A match that fails the check is skipped and the search resumes one character later; -1
		// is returned when no match qualifies.
		while (keyIndex > 0 && fileText[keyIndex - 1] != ';' && !char.IsWhiteSpace(fileText[keyIndex - 1]))
		{
			keyIndex = fileText.IndexOf(token, keyIndex + 1);
		}
		return keyIndex;
	}

	public bool ProfileExists()
	{
		return File.Exists(SavePath());
	}

	public void CreateProfile(string profileData)
	{
		File.WriteAllText(SavePath(), profileData);
	}

	private string SavePath()
	{
		if (m_CachedSavePath == null)
		{
			m_CachedSavePath = Application.persistentDataPath + "/" + System.Environment.UserName;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				m_CachedSavePath = m_CachedSavePath.Replace("game.app/Data", "Documents/");
			}
		}
		return m_CachedSavePath;
	}

	public void EraseData()
	{
		// Leaves an empty file, so ProfileExists still returns true.
		CreateProfile(string.Empty);
	}
}
