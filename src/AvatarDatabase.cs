/*
 * Serializable avatar data tree: male and female avatar lists, each avatar split into ethnicities
 * and themes.
 */
using System;
using UnityEngine;

[Serializable]
public class AvatarBodyPart
{
    public AvatarLivery[] liveries;
}

[Serializable]
public class AvatarEthnicity
{
    public Ethnicity ethnicity;
    public AvatarTheme[] themes;

}

[Serializable]
public class AvatarInfo
{
	public string avatarName;
	public AvatarEthnicity[] ethnicities;
}

public class AvatarDatabase : ScriptableObject
{
	public AvatarInfo[] maleAvatars;
	public AvatarInfo[] femaleAvatars;
}
