using UnityEngine;
using UnityEngine.EventSystems;
using GameClient.Analytics;
using System.Collections;
using System.Collections.Generic;

// this class is really kind of a wrapper of all the common behaviors for a Screen to be displayed
// it ties in with the frontendmenu manager, so you can use BackTransition / ForwardTransition

public class FrontEndMenu : MonoBehaviour
{
	[System.Flags]
	public enum DisplayType
	{
		Overlay = 1 << 0,	// This menu is displayed on top of other menus.
		FullScreen = 1 << 1,	// This menu takes up the whole screen.
	}

	// ----------------------------------------------------- MEMBERS ---------------------------------------
	public bool frontEndMenuDebug;
	public List<FrontEndMenu> Transitions;
	public FrontEndMenuTransitionAnimation TransitionAnimation;

	[EnumFlags]
	public DisplayType displayType;
	public FrontEndMenu IpadOverride;
	
	// ---------------------------------------------------- ACCESSORS --------------------------------------
	public bool Active
	{
        get
        {
            return FrontEndManager.Instance.CurrentMenu==this;
        }
	}

	public bool IsOverlay
	{
		get
		{
			// DisplayType is a flags enum, so a menu can be both Overlay and FullScreen.
			return (displayType & DisplayType.Overlay) > 0;
		}
	}
	
	protected bool m_Transitioning = false;
	public bool IsTransitioning
	{
		get
		{
			return m_Transitioning;
		}
	}
	
	/// <summary>
	/// The wait runs on the manager, so it keeps going even if this menu's GameObject is
	/// deactivated.
	/// </summary>
	public Coroutine WaitForTransition()
	{
		return FrontEndManager.Instance.StartCoroutine( _WaitForTransition() );
	}
	
	protected virtual void Awake()
	{
		if ( TransitionAnimation != null )
		{
			// m_Transitioning follows the animation events. Without a TransitionAnimation it stays
			// false, and WaitForTransition returns after one frame.
			TransitionAnimation.m_onHideEnd.AddListener( delegate()
	        {
				m_Transitioning = false;
			});
		 
			TransitionAnimation.m_onHideStart.AddListener( delegate()
			{
				m_Transitioning = true;
			});
			
			TransitionAnimation.m_onShowEnd.AddListener( delegate()
		    {
				m_Transitioning = false;
			});
		 
			TransitionAnimation.m_onShowStart.AddListener( delegate()
			{
				m_Transitioning = true;
			});
		}
		
		if ( frontEndMenuDebug )
			Debug.Log( "FrontEndMenu:Awake:" + gameObject.name );
	}

	IEnumerator _WaitForTransition()
	{
		// wait at least one frame before we check our transition, so we don;t get the accepted-it-before-it-started bug.
		yield return 1;
		// If the hide-end or show-end event never fires, this loop never ends and the task queue
		// stalls behind it.
		while( m_Transitioning ) // infinite loop? kind of a dangerous but effective solution
			yield return 1;
	}
	
	public virtual IEnumerator OnTransitionIn()
	{
		gameObject.SetActive( true );

		if ( TransitionAnimation != null )
			TransitionAnimation.Showing = true;
		
		// Full-screen menus hide the header, and all other menus show it.
		Header.Instance.SetShowing( (displayType & DisplayType.FullScreen) == 0 );
		FlowManager.TriggerEvent( FlowEvent.OnMenuTransition );
		
		if ( frontEndMenuDebug )
			Debug.Log( "FrontEndMenu.OnTransitionIn:" + gameObject.name );
		yield return null;
	}
	
	// when deactivate is false, we don't tell ourselves to dissapear properly
	// so we don;'t really have to do anything. The next menu will handle it.
	public virtual void OnTransitionOut( bool deactivate )
	{
		if ( deactivate )
		{
			// With an animation, hiding leaves deactivation to the animation. Without one, the
			// object is switched off at once.
			if ( TransitionAnimation != null )
				TransitionAnimation.Showing = false;
			else
				gameObject.SetActive( false );
		}
		if ( frontEndMenuDebug )
			Debug.Log( "FrontEndMenu.OnTransitionOut:" + gameObject.name );
	}

	// Just here so we can register events in our prefab
	public void StartTransition( int transitionIndex )
	{
        // The index must be within Transitions, or this throws.
        FrontEndManager.Instance.ForwardTransition( Transitions[transitionIndex] );
	}
	
	// Just here so we can register events in our prefab
	public void StartTransition( string screenName )
	{
        // Only the first menu whose name matches is used. If no name matches, nothing happens.
        for (int i = 0; i < Transitions.Count; i++)
        {
            if (Transitions[i].name == screenName)
            {
                FrontEndManager.Instance.ForwardTransition(Transitions[i]);
                break;
            }
        }
	}
	
	// Just here so we can register events in our prefab
	public void BackTransition()
	{
		FrontEndManager.Instance.BackTransition();
	}
	
	public void TransitionInto()
	{
		FrontEndManager.Instance.ForwardTransition( this );
	}
}
