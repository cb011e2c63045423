using System.IO;
using GameClient.PersistentData;
using UnityEngine;

/// <summary>
/// Stores settings as "name=value;" pairs in one text file; every read and write reopens the whole
/// file.
/// </summary>
public class SaveFile : IKeyValueStore, IPersistentData
{
	private string m_CachedSavePath;

	public string GetValue(string flag)
	{
		string value = string.Empty;
		string text = File.ReadAllText(SavePath());
		// The key must start the text or follow a ';' or whitespace, so "Volume" does not match
		// inside "MusicVolume".
		int num = FindKey(text, flag);
		if (num >= 0)
		{
			int num2 = text.IndexOf("=", num) + 1;
			int num3 = text.IndexOf(";", num2);
			value = text.Substring(num2, num3 - num2);
		}
		return value;
	}

	public void SetValue(string flag, string value)
	{
		string text = File.ReadAllText(SavePath());
		int num = FindKey(text, flag);
		if (num >= 0)
		{
			int num2 = text.IndexOf("=", num) + 1;
			int num3 = text.IndexOf(";", num2);
			// Keeps everything up to the '=' and from the ';' onward, so only the value text is
			// replaced.
			text = text.Substring(0, num2) + value + text.Substring(num3);
		}
		else
		{
			// New keys are appended at the end, always terminated by ';' so that GetValue can find
			// where the value ends.
			text = text + flag + "=" + value + ";";
		}
		File.WriteAllText(SavePath(), text);
	}

	private static int FindKey(string text, string flag)
	{
		string token = flag + "=";
		int num = text.IndexOf(token);
		while (num > 0 && text[num - 1] != ';' && !char.IsWhiteSpace(text[num - 1]))
		{
			num = text.IndexOf(token, num + 1);
		}
		return num;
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
			// Computed once per instance and cached; the file name is the OS user name under the
			// persistent data folder.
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
		CreateProfile(string.Empty);
	}
}
