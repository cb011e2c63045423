/*
 * Shows a PlayerInfo as a front-end menu. The name, medal count and flag go into UI elements, and
 * the avatar is spawned from its saved data with the camera moved beside it. Leaving the menu
 * hides the avatar and returns the camera to the front-end position.
 */
using System.Collections;
using System.Collections.Generic;
using GameClient.Online.DataModel;
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfileView : FrontEndMenu
{
    public Text Name;
    public Text Medals;
    public Image Flag;

    private PlayerInfo m_ViewData;

    public override IEnumerator OnTransitionIn()
    {
        ShowProfile();
        return base.OnTransitionIn();
    }

    public override void OnTransitionOut(bool deactivate)
    {
        AvatarManager.Instance.HideAvatar();
        AvatarManager.Instance.PlaceCamera(AvatarCamPosition.FrontEnd);
        base.OnTransitionOut(deactivate);
    }

    private void ShowProfile()
    {
		Name.text = m_ViewData.Name;
		Medals.text = m_ViewData.Medals.ToString();

        Flag.sprite = m_ViewData.Flag;
        AvatarManager.Instance.SpawnAvatarFromData(m_ViewData.AvatarData);
        AvatarManager.Instance.PlaceCamera(AvatarCamPosition.VSRight);
        AvatarManager.Instance.ShowAvatar();
    }

    /// <summary>
    /// This must run before the menu transitions in, because ShowProfile reads this data.
    /// </summary>
    public void SetViewData(PlayerInfo info)
    {
        m_ViewData = info;
    }
}
