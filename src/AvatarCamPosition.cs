/*
 * Camera placement choices for avatar views: front end, VS left, VS right.
 */
using UnityEngine;

public enum AvatarCamPosition
{
	FrontEnd,
	VSLeft,
	VSRight
}
