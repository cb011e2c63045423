/*
 * Holds a serializable record of an avatar's appearance. It stores gender, avatar and theme
 * indices, and a mesh index plus a livery index for each of six slots: head, scarf, body, arms,
 * belt and legs. It also stores a per-slot generic flag and an ethnicity. Two extension methods
 * copy every field between this record and AvatarDto. The scarf slot pairs with the isGenericCape
 * flag.
 */
using UnityEngine;
using SniperRemote.Dtos;

[System.Serializable]
public class AvatarSaveData
{
    public bool isFemale = false;
    public int avatarIndex = 0;
    public int themeIndex = 0;

    public int headIndex = 0;
    public int scarfIndex = 0;
    public int bodyIndex = 0;
    public int armsIndex = 0;
    public int beltIndex = 0;
    public int legsIndex = 0;

    public int headLiveryIndex = 0;
    public int scarfLiveryIndex = 0;
    public int bodyLiveryIndex = 0;
    public int armsLiveryIndex = 0;
    public int beltLiveryIndex = 0;
    public int legsLiveryIndex = 0;

    /// <summary>
    /// In a new record only the head starts non-generic; the other five slots default to generic.
    /// </summary>
    public bool isGenericHead = false;
    public bool isGenericCape = true;
    public bool isGenericBody = true;
    public bool isGenericArms = true;
    public bool isGenericBelt = true;
    public bool isGenericLegs = true;

    public Ethnicity ethnicity = Ethnicity.Caucasian;
}


public static class AvatarSaveDataExtensions
{
    /// <summary>
    /// Overwrites every field of the record with the DTO's values, including the defaults set
    /// above.
    /// </summary>
    public static void FromDto(this AvatarSaveData avatar, AvatarDto dto)
    {
        avatar.armsIndex = dto.ArmsIndex;
        avatar.armsLiveryIndex = dto.ArmsLiveryIndex;
        avatar.avatarIndex = dto.AvatarIndex;
        avatar.beltIndex = dto.BeltIndex;
        avatar.beltLiveryIndex = dto.BeltLiveryIndex;
        avatar.bodyIndex = dto.BodyIndex;
        avatar.bodyLiveryIndex = dto.BodyLiveryIndex;
        // The DTO carries ethnicity as an int, and casting an int to an enum does no range check,
        // so an undefined number is kept as it is.
        avatar.ethnicity = (Ethnicity)dto.Ethnicity;
        avatar.headIndex = dto.HeadIndex;
        avatar.headLiveryIndex = dto.HeadLiveryIndex;
        avatar.isFemale = dto.IsFemale;
        avatar.isGenericArms = dto.IsGenericArms;
        avatar.isGenericBelt = dto.IsGenericBelt;
        avatar.isGenericBody = dto.IsGenericBody;
        avatar.isGenericCape = dto.IsGenericCape;
        avatar.isGenericHead = dto.IsGenericHead;
        avatar.isGenericLegs = dto.IsGenericLegs;
        avatar.legsIndex = dto.LegsIndex;
        avatar.legsLiveryIndex = dto.LegsLiveryIndex;
        avatar.scarfIndex = dto.ScarfIndex;
        avatar.scarfLiveryIndex = dto.ScarfLiveryIndex;
        avatar.themeIndex = dto.ThemeIndex;
    }

    /// <summary>
    /// Extends the DTO and reads from the record, the reverse of FromDto, so it is called as
    /// dto.ToDto(save) and fills every DTO field.
    /// </summary>
    public static void ToDto(this AvatarDto dto, AvatarSaveData avatar)
    {
        dto.ArmsIndex = avatar.armsIndex;
        dto.ArmsLiveryIndex = avatar.armsLiveryIndex;
        dto.AvatarIndex = avatar.avatarIndex;
        dto.BeltIndex = avatar.beltIndex;
        dto.BeltLiveryIndex = avatar.beltLiveryIndex;
        dto.BodyIndex = avatar.bodyIndex;
        dto.BodyLiveryIndex = avatar.bodyLiveryIndex;
        dto.Ethnicity = (int)avatar.ethnicity;
        dto.HeadIndex = avatar.headIndex;
        dto.HeadLiveryIndex = avatar.headLiveryIndex;
        dto.IsFemale = avatar.isFemale;
        dto.IsGenericArms = avatar.isGenericArms;
        dto.IsGenericBelt = avatar.isGenericBelt;
        dto.IsGenericBody = avatar.isGenericBody;
        dto.IsGenericCape = avatar.isGenericCape;
        dto.IsGenericHead = avatar.isGenericHead;
        dto.IsGenericLegs = avatar.isGenericLegs;
        dto.LegsIndex = avatar.legsIndex;
        dto.LegsLiveryIndex = avatar.legsLiveryIndex;
        dto.ScarfIndex = avatar.scarfIndex;
        dto.ScarfLiveryIndex = avatar.scarfLiveryIndex;
        dto.ThemeIndex = avatar.themeIndex;
    }
}
