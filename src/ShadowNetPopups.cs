/*
 * Singleton that turns login, connection and server errors into ShadowNetPopupData and shows them
 * through one ShadowNetErrorPopup. Every Show method returns without showing anything while
 * FlowManager.Rebooting is set. The data picks the message, the button label and what the button
 * does: retry login, reboot the game, or nothing.
 */
using System;
using GameClient.UI.ErrorPopup;
using UnityEngine;

class ShadowNetPopups : MonoBehaviour, ISingleton
{
    public static ShadowNetPopups Instance;

    [SerializeField]
    private ShadowNetErrorPopup m_ShadownetPopup;

    void Awake()
    {
        // A second instance destroys its own GameObject. The first instance registers itself in
        // SingletonList and is handed to SingletonHost.
        if(Instance != null && Instance != this)
        {
            Destroy( gameObject );
        }
        else
        {
            Instance = this;
            SingletonList.Add( Instance );
            SingletonHost.Instance.Subsume( gameObject );
        }
    }

    /// <summary>
    /// Unregisters from SingletonList and clears Instance, so a later Awake can register a new one.
    /// </summary>
    public void Destroy()
    {
        SingletonList.Remove( Instance );
        Instance = null;
    }

    public void ShowConnectionError( int closeCode, string message, string url )
    {
        if( FlowManager.Rebooting ) { return; }

        // The incoming message is replaced in both branches and never shown. During the initial
        // connect the popup offers RETRY, which restarts login; otherwise it offers RESTART, which
        // reboots the game.
        var isInitialConnect = LoginManager.Instance.IsInitialConnect;

        string buttonText;
        Action buttonHandler;

        if( isInitialConnect )
        {
            // Initial connect should be visible to user.
            message = "$[1790:Failed to connect to the ShadowBreak server.]";
            buttonText = "RETRY";
            buttonHandler = () => { LoginManager.Instance.StartLogin(); };
        }
        else
        {
            buttonText = "RESTART";
            // Close code 1001 picks the maintenance message; any other code picks the session
            // recovery message.
            if( closeCode == 1001 )
            {
                message = "$[1781:The ShadowBreak game server is shutting down for maintenance.]";
            }
            else
            {
                message = "$[1521:Session recovery failed. Restart Now.]";
            }
            buttonHandler = () => { FlowManager.Reboot(); };
        }

        m_ShadownetPopup.Show( new ShadowNetPopupData
            {
                message = message,
                buttonText = buttonText,
                buttonHandler = buttonHandler,
                url = url,
            } );
    }

    public void ShowShadowNetError( string errorMessage, string button = "OK" )
    {
        if( FlowManager.Rebooting ) { return; }

        // The popup's url is the LoginManager's shadownet URL, or null when there is no
        // LoginManager. No button handler is passed.
        string serverURL = null;

        if( LoginManager.Instance != null )
        {
            serverURL = LoginManager.Instance.shadownetURL;
        }

        m_ShadownetPopup.Show( new ShadowNetPopupData
            {
                message = errorMessage,
                buttonText = button,
                url = serverURL
            } );
    }

    public void ShowShadowNetError( int code, string errorMessage, string button = "OK" )
    {
        if( FlowManager.Rebooting ) { return; }

        // Codes below 400 show nothing. For example, 503 with "Unavailable" shows "(503)
        // Unavailable".
        if( code >= 400 )
        {
            ShowShadowNetError( string.Format( "({0}) {1}", code, errorMessage ), button );
        }
    }

    public void ShowFatalError( string error ) 
    {
        if( FlowManager.Rebooting ) { return; }

        // Only a message is passed: no button text and no handler.
        m_ShadownetPopup.Show( new ShadowNetPopupData
            {
                message = error,
            } );
    }

    public void ShowContinuablePopup( string message, ContinuablePopup.EButtonConfiguration buttonConfiguration, Action buttonHandler = null )
    {
        if( FlowManager.Rebooting ) { return; }

        string buttonString = null;
        // A configuration not listed here leaves the button text null.
        switch( buttonConfiguration )
        {
            case ContinuablePopup.EButtonConfiguration.ContinueButton:
                buttonString = "CONTINUE";
                break;
            case ContinuablePopup.EButtonConfiguration.OkButton:
                buttonString = "OK";
                break;
            case ContinuablePopup.EButtonConfiguration.RetryButton:
                buttonString = "RETRY";
                break;
        }

        m_ShadownetPopup.Show( new ShadowNetPopupData
            {
                message = message,
                buttonText = buttonString,
                buttonHandler = buttonHandler,
            } );
    }

    public bool IsShowingPopup
    {
        get
        {
            return m_ShadownetPopup.isShowing;
        }
    }
}
