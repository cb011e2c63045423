using UnityEngine;
using UnityEngine.UI;

public class WeaponTypeButton : MonoBehaviour
{	
	[SerializeField]
	private Image m_OnImage = null;
	[SerializeField]
	private AlertMarker m_CountMarker = null;
    
	public delegate void ButtonPressEvent( WeaponTypeButton b );

	/// <summary>
	/// Static, so every instance shares one highlight; each instance subscribes in Awake and
	/// unsubscribes in OnDestroy.
	/// </summary>
	private static event ButtonPressEvent OnChooseHighlight;

	private ButtonPressEvent m_HighlightHandler;

	public static WeaponTypeButton Current
	{
		get;
		private set;
	}

	public AlertMarker countMarker { get { return m_CountMarker; } }

	void Awake()
	{
		// Add this to the ChooseHighlight event, and ensure that
		// when it's called, the button is active only if the
		// if the button instance that called it was "this"
		m_HighlightHandler = delegate (WeaponTypeButton b)
		{
			Highlighted = b == this;
		};
		OnChooseHighlight += m_HighlightHandler;

		Highlighted = Current == this;
	}

	void OnDestroy()
	{
		OnChooseHighlight -= m_HighlightHandler;
	}

	public void OnChoose()
	{
		if (OnChooseHighlight != null)
		{
			OnChooseHighlight(this);
		}

		// Current is set after the handlers run, so Highlighted getters read inside them still
		// return the previous choice.
		Current = this; // track what is currently selected
	}

	public void SelectNone()
	{
		if (OnChooseHighlight != null)
		{
			OnChooseHighlight(null);
		}
	}

	/// <summary>
	/// Redraws the on-image from Current.
	/// </summary>
	public void Refresh()
	{
		Highlighted = Highlighted;
	}

	/// <summary>
	/// The getter reads Current, while the setter only toggles the image; they can differ until
	/// Refresh runs.
	/// </summary>
	public bool Highlighted
	{
		get
		{
			return Current == this;
		}
		set
		{
			if (m_OnImage != null)
			{
				m_OnImage.gameObject.SetActive(value);
			}
		}
	}
}
