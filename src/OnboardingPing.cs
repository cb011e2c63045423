using UnityEngine;

/// <summary>
/// Attaches a one-shot ping that bounces the thing it's attached to
/// </summary>
/// 
[RequireComponent( typeof ( Animator ) )]
public class OnboardingPing : MonoBehaviour
{
	private Animator m_Animator;

	private InteractiveObject m_Target;

	private bool m_EffectActive;

	public string animationTrigger;

	private void Awake( )
	{
		m_Animator = GetComponent<Animator>( );

		m_Target = null;

		m_EffectActive = false;

		// Reparenting to the root keeps world scale, so scale is reset to 1 afterwards. The ping
		// is then not moved by the object it marks.
		transform.SetParent( transform.root  );

		transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
	}

	public void SetTarget ( InteractiveObject target, bool disableOnNullTarget = true )
	{
		m_Target = target;

		if ( m_Target != null )
		{
			// Position is copied once, so the ping does not follow the target afterwards.
			transform.position = m_Target.transform.position;

			// enable effect
			ToggleEffect( true );
		}
		else
		{
			// turn off effect, we are disabled
			if( disableOnNullTarget == true && m_EffectActive )
			{
				m_EffectActive = false;

				UpdateState( );
			}
		}
	}

	public void ToggleEffect ( bool toggle )
	{
		// With no target the state stays unchanged.
		if ( m_Target == null )
		{
			return;
		}

		if ( m_EffectActive != toggle )
		{
			m_EffectActive = toggle;

			UpdateState ( );
		}
	}

	private void UpdateState ()
	{
		if ( m_Animator != null )
		{
			if ( !string.IsNullOrEmpty ( animationTrigger ) )
			{
				// animationTrigger names a bool parameter. An empty name leaves the animator
				// untouched.
				m_Animator.SetBool ( animationTrigger, m_EffectActive );
			}
		}
		else
		{
			// different way if the scripts are on different prefabs, give it another chance to work.
			if ( GetComponent<Animator>( ) != null )
			{
				// This recursion runs at most once, because m_Animator is non-null on the second
				// pass.
				m_Animator = GetComponent<Animator>( );

				UpdateState( );
			}
		}
	}

	public bool EffectActive()
	{
		return m_EffectActive;
	}
}
