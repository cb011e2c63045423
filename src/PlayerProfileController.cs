/*
 * Loads one player's profile and avatar from the remote API and passes them to the front end as a
 * PlayerInfo. LoadProfile starts a coroutine that sends both requests at once. It then polls each
 * frame until both success callbacks have set their flags or OnFail has set the failure flag. The
 * result joins the caller's name and flag with the fetched stats and avatar, and is published
 * through FrontEndEventManager.ClickedProfile.
 */
using System.Collections;
using System.Collections.Generic;
using SniperRemote.Dtos;
using UnityEngine;
using SniperRemote.Client;

public class PlayerProfileController : MonoBehaviour, ISingleton
{
    private string m_CurrentProfileName;
    private Sprite m_CurrentFlag;
    private AvatarSaveData m_CurrentAvatar;
    private PlayerProfileDto m_CurrentProfile;
    private PlayerProfileContext m_Context;
    private bool m_ProfileFetched;
    private bool m_AvatarFetched;
    private bool m_Failed;
    private string m_FailMessage = string.Empty;

    public static PlayerProfileController Instance { get; private set; }
    
    public void LoadProfile(PlayerProfileContext context)
    {
        StartCoroutine(LoadProfileCoroutine(context));
    }
    
    void Awake()
    {
        // A second instance destroys its own GameObject and returns, so the first one stays
        // registered as Instance.
        if(Instance != null && Instance != this) 
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
        SingletonList.Add(Instance);
        SingletonHost.Instance.Subsume(gameObject, true);
    }

    private IEnumerator LoadProfileCoroutine(PlayerProfileContext context)
    {
        BlockingAsyncTaskPopup.Instance.IncrementTaskCount();
        // The flags are reset on every load so that results from an earlier call cannot end this
        // wait early. The context is stored for OnGetProfileSuccess to read.
        m_ProfileFetched = false;
        m_AvatarFetched = false;
        m_Failed = false;
        m_Context = context;
        
        UserIdListDto userIdListDto = new UserIdListDto();
        userIdListDto.userIds = new string[] { context.UserId };
        RemoteApi.GetProfiles(userIdListDto, OnGetProfileSuccess, OnFail);
        RemoteApi.GetAvatar(context.UserId, OnGetAvatarSuccess, OnFail);


        // Waits for both responses, or stops at the first failure without waiting for the other
        // request.
        while ((!m_ProfileFetched || !m_AvatarFetched) && !m_Failed)
        {
            yield return null;
        }

        // The count is released before branching, so the blocking popup's count is restored on
        // both the failure and the success path.
        BlockingAsyncTaskPopup.Instance.DecrementTaskCount();

        if (m_Failed)
        {
            ShadowNetPopups.Instance.ShowShadowNetError(m_FailMessage, "OK");
            yield break;
        }

        PlayerInfo playerInfo = new PlayerInfo(
            context.Name,
            m_CurrentProfile.HighestMedals,
            m_CurrentProfile.MatchesWon,
            m_CurrentProfile.Medals,
            m_CurrentProfile.Tier,
            context.Flag,
            m_CurrentAvatar);

        FrontEndEventManager.ClickedProfile(playerInfo);
    }

    private void OnGetProfileSuccess(UserProfilesDto profile)
    {
        if (profile.playerProfiles.Length < 1)
        {
            ShadowNetPopups.Instance.ShowShadowNetError("Profile does not exist", "OK");
            return;
        }

        m_CurrentProfileName = m_Context.Name;
        m_CurrentFlag = m_Context.Flag;
        // Only the first profile is used, since the request asked for a single user id.
        m_CurrentProfile = profile.playerProfiles[0];
        m_ProfileFetched = true;
    }

    private void OnGetAvatarSuccess(AvatarDto avatar)
    {
        AvatarSaveData data = new AvatarSaveData();
        data.FromDto(avatar);
        m_CurrentAvatar = data;
        m_AvatarFetched = true;
    }

    private void OnFail(FailResponse fail)
    {
        m_Failed = true;
        // Either request can fail, so a later failure overwrites the message. For example, code
        // 404 with message Not Found reads "404 - Not Found".
        m_FailMessage = fail.code + " - " + fail.message;
    }

    /// <summary>
    /// Unity does not call this method by itself. It clears the registration made in Awake.
    /// </summary>
    public void Destroy()
    {
        SingletonList.Remove(Instance);
        Instance = null;
    }
}

public class PlayerInfo
{
    public readonly string Name;
    public readonly int HighestMedals;
    public readonly int MatchesWon;
    public readonly int Medals;
    public readonly int Tier;
    public readonly Sprite Flag;
    public readonly AvatarSaveData AvatarData;

    public PlayerInfo(string name, int highestMedals, int wins, int currentMedals, int tier, Sprite flag, AvatarSaveData data)
    {
        this.Name = name;
        this.HighestMedals = highestMedals;
        this.MatchesWon = wins;
        this.Medals = currentMedals;
        this.Tier = tier;
        this.Flag = flag;
        this.AvatarData = data;
    }
}

public class PlayerProfileContext
{
    public string UserId;
    public string Name;
    public Sprite Flag;

    /// <summary>
    /// Builds a new context on every access from the signed-in user's id, name and nationality
    /// flag.
    /// </summary>
    public static PlayerProfileContext LocalPlayer
    {
        get
        {
            PlayerProfileContext context =  new PlayerProfileContext();
            context.Name = SocialManager.UserName;
            context.UserId = LoginManager.Instance.userId;
            context.Flag = MultiplayerDatabase.instance.GetFlag(SocialManager.Nationality);
            return context;
        }
    }
}
