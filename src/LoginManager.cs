/*
 * Runs the client's login sequence as a singleton. It connects to the game server anonymously with
 * the device id, then authenticates with the social platform, then runs a name prompt that
 * completes at once. Execute drives these steps in order, waiting each frame on flags set by
 * callbacks and reporting waits to StuckTask. A failed remote login stops the routine through
 * CleanupConnect. The callback passed to StartLogin hears only the outcome of the remote connect.
 * Unexpected connection closes open a delayed error popup unless the game is rebooting.
 */
#define ENABLE_STUCKTASK
using GooglePlayGames;
using UnityEngine;
using System.Collections;
using SniperRemote.Client;
using GameClient.UI;
using AssetBundles;
using HfxCore;

public class LoginManager : MonoBehaviour, ISingleton
{
	string m_ShadowNetUrl;
	static LoginManager s_Instance;

	IEnumerator m_ExecuteRoutine;
	
	bool m_SocialAuthenticationComplete;
	public string userId { get; private set; }

	bool m_NamePromptComplete;
	
	bool m_RemoteLoginComplete;
	
	bool m_IsDone;
	public bool IsDone { get { return m_IsDone; } }

	bool m_IsInitialConnect = true;
	public bool IsInitialConnect { get { return m_IsInitialConnect; } }

	public string shadownetURL { get { return m_ShadowNetUrl; } }

	System.Action<bool> m_ConnectionAttemptCompleteCallback;

	public static LoginManager Instance { 	get { return s_Instance; 			} }
	
	public void Init(string gameServerUrl)
	{
		// A second instance destroys its own GameObject instead of replacing the registered one;
		// the first instance starts logging in right away.
		if ( (s_Instance != null) && (s_Instance != this) )
		{
			Destroy(gameObject);
		}
		else
		{
			s_Instance = this;
			SingletonList.Add(s_Instance);
			m_IsInitialConnect = true;
			m_ShadowNetUrl = gameServerUrl;
			StartCoroutine(StartLoginInternal());
		}
	}

	public void OnDisable()
	{
		RemoteApi.connectionClosedEvent -= ConnectionClosePopup;
	}

	public void Destroy()
	{
		RemoteApi.Disconnect();
		SingletonList.Remove(s_Instance);
		s_Instance = null;
	}

	public void StartLogin(System.Action<bool> callback = null)
	{
		StartCoroutine(StartLoginInternal(callback));
	}

	IEnumerator StartLoginInternal(System.Action<bool> callback = null)
	{
		// Replaces any pending callback; CleanupConnect then stops an Execute already running, so
		// only one login runs at a time and the old callback is never invoked.
		m_ConnectionAttemptCompleteCallback = callback;
		CleanupConnect();
		m_ExecuteRoutine = Execute();
		yield return StartCoroutine(m_ExecuteRoutine);
	}

	IEnumerator Execute()
	{

		// Unhooks the close handler so it is not subscribed twice when DoRemoteLogin adds it
		// again.
		RemoteApi.connectionClosedEvent -= ConnectionClosePopup;
		RemoteApi.Disconnect();
		
		FacebookManager.Init();
		while (!FacebookManager.IsInitialized)
		{
			StuckTask.Report("FacebookManager init.");
			yield return null;
		}
		Facebook.Unity.FB.ActivateApp();

		// Waits until the earlier connection has fully closed before opening a new one.
		while (RemoteApi.isConnected)
		{
			yield return null;
		}
		
		yield return DoRemoteLogin();
		string msg = string.Format("Remote login to {0}.", m_ShadowNetUrl);
		// If the login fails, RemoteLoginFail stops this routine through CleanupConnect, so it
		// never reaches the later steps and IsDone stays false.
		while (!m_RemoteLoginComplete)
		{
			StuckTask.Report(msg);
			yield return null;
		}
		
		DoSocialAuthentication();
		// The flag is set whether or not authentication succeeded, so the flow continues; the
		// server sign-in that follows is not awaited.
		while (!m_SocialAuthenticationComplete)
		{
			StuckTask.Report("Social authentication.");
			yield return null;
		}

		DoNamePrompt();
		while (!m_NamePromptComplete)
		{
			yield return null;
		}

		m_ExecuteRoutine = null;
		m_IsDone = true;
		// IsInitialConnect turns false only after the first complete run.
		m_IsInitialConnect = false;
	}

    public void CleanupConnect()
	{
		m_IsDone = false;
		if (m_ExecuteRoutine != null)
		{
			StopCoroutine(m_ExecuteRoutine);
			m_ExecuteRoutine = null;
		}
	}
	
//  REMOTE STUFF
	
	IEnumerator DoRemoteLogin()
	{
		m_RemoteLoginComplete = false;
		
		string deviceUniqueId = null;
		
		TelmerelToolkit tk = TelmerelToolkit.instance;
		
		int tries = 0;
		// Polls the toolkit once per frame until it returns a non-empty device id.
		while (string.IsNullOrEmpty(deviceUniqueId))
		{
			yield return null;
			tries += 1;
			deviceUniqueId = tk.valdemexDeviceUniqueId();
			StuckTask.Report("Waiting for deviceUniqueId", stuckIterations: 2);
		}
		
		RemoteApi.connectionClosedEvent += ConnectionClosePopup;
		
		RemoteApi.Disconnect();

		// Retries each frame until the connect request is accepted; the success or failure
		// callback later decides the outcome.
		while (!RemoteApi.ConnectAnonymous(m_ShadowNetUrl, deviceUniqueId, RemoteLoginSuccess, RemoteLoginFail))
		{
			yield return null;
		}
	}
	
	private void RemoteLoginSuccess(string userId)
	{
		this.userId = userId;
		LoadingScreen.SetId(userId);
		m_RemoteLoginComplete = true;
		
		// The callback runs at most once per attempt and is then cleared, so a later reconnect
		// cannot call it again.
		if (m_ConnectionAttemptCompleteCallback != null)
		{
			m_ConnectionAttemptCompleteCallback(true);
			m_ConnectionAttemptCompleteCallback = null;
		}
	}

	public void RemoteLoginFail(int code, string message)
	{	
		if (m_ConnectionAttemptCompleteCallback != null)
		{
			m_ConnectionAttemptCompleteCallback(false);
			m_ConnectionAttemptCompleteCallback = null;
		}

		CleanupConnect();
	}

	public bool IsConnectedAndLoggedIn()
	{
		return m_RemoteLoginComplete && RemoteApi.isConnected;
	}
	
	private void DoSocialAuthentication()
	{
		if (BuildInfo.Instance != null && BuildInfo.Instance.buildConfig == "Debug")
		{
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		}
		GooglePlayGames.PlayGamesPlatform.Activate();
		m_SocialAuthenticationComplete = false;
		SocialManager.Authenticate(CompleteSocialAuthentication);
	}

	void CompleteSocialAuthentication(bool success)
	{
		m_SocialAuthenticationComplete = true;
		if (success && UnityEngine.Social.localUser.authenticated)
		{
			var ShadowNetSocialSignInRequestDto = new SniperRemote.Dtos.SocialSignInRequestDto
			{
				id = UnityEngine.Social.localUser.id
			};
			RemoteApi.GooglePlayGameServiceSignIn(ShadowNetSocialSignInRequestDto, 
				OnGPGSSignInToShadowNetSuccess, OnGPGSSignInToShadowNetFail);
		}
	}

	void OnGCSignInToShadowNetSuccess(SniperRemote.Dtos.SocialSignInResponseDto gcSignInResponseDto)
	{
	}

	void OnGPGSSignInToShadowNetSuccess(SniperRemote.Dtos.SocialSignInResponseDto gpgsSignInResponseDto)
	{
	}

	void OnGCSignInToShadowNetFail(SniperRemote.Client.FailResponse x)
	{
		ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message);
	}

	void OnGPGSSignInToShadowNetFail(SniperRemote.Client.FailResponse x)
	{
		ShadowNetPopups.Instance.ShowShadowNetError(x.code, x.message);
	}
	
	void DoNamePrompt()
	{
		m_NamePromptComplete = false;
		CompleteNamePrompt();
	}

	void CompleteNamePrompt()
	{
		m_NamePromptComplete = true;
	}
	
	IEnumerator ShowConnectionError(int closeCode, string message)
	{
		// Delay so that the popup order is respected
		yield return new WaitForSeconds(.25f);
        if (!FlowManager.Rebooting)
        {
            ShadowNetPopups.Instance.ShowConnectionError(closeCode, message, m_ShadowNetUrl);
        }
	}

	void ConnectionClosePopup(bool clientRequested, int closeCode, string message)
	{
		// Closes the client asked for itself, such as the Disconnect calls in this class, raise no
		// popup.
		if (!clientRequested)
		{
			StartCoroutine(ShowConnectionError(closeCode, message));
		}
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// On resume, reports app activation again if the SDK is initialized.
		if (!pauseStatus && Facebook.Unity.FB.IsInitialized)
		{
			Facebook.Unity.FB.ActivateApp();
		}
	}

}
