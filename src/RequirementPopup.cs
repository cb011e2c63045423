/*
 * Popup window type that adds nothing to PopupWindow.
 */
using UnityEngine;
using GameClient.Localization;

public class RequirementPopup : PopupWindow
{
}
