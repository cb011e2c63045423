/*
 * Serializable named theme holding AvatarBodyPart arrays for each of six body slots.
 */
using UnityEngine;

[System.Serializable]
public class AvatarTheme
{

    public string themeName;

    public AvatarBodyPart[] head;
    public AvatarBodyPart[] body;
    public AvatarBodyPart[] arms;
    public AvatarBodyPart[] legs;
    public AvatarBodyPart[] cape;
    public AvatarBodyPart[] belt;


}
