using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

///<summary>Displays one of a number of choices, defined by gameObjects. Navigate back and forth using the <c>Prev</c> and <c>Next</c> functions. Optionally uses <c>Toggle</c>s.</summary>
/// <remarks>
/// Added capability to remove options by setting content active/inactive
/// (UnityEngine.UI.Toggle objects are required to remove options)
/// </remarks>
public class ChoiceDisplay : MonoBehaviour 
{
	[Serializable]
	public class ChoiceSelectCallback : UnityEvent<int> { }

	public enum BoundaryBehaviour
	{
		Clamp,
		Repeat
	}

	//Choices are now defined as PARENT objects of the Toggle OR PARENT of the content
	//				(in the case that there isn't a Toggle, ChoiceDisplay will manually activate/deactivate the content)
	[SerializeField]
	[FormerlySerializedAs("choices")]
	GameObject[] m_choices;

	[FormerlySerializedAs("onExceedBounds")]
	[SerializeField]
	BoundaryBehaviour m_onExceedBounds;

	[SerializeField]
	int m_defaultChoice;

	[SerializeField]
	ChoiceSelectCallback m_onSelect;

	Toggle[] m_toggles;
	int m_currentChoice;

	void Awake()
	{
		// Init may have been called before Awake, so toggles are wired only once.
		if(m_toggles == null)
		{
			Init();
		}
	}

	public void Init(int startingChoice=-1)
	{
		m_toggles = new Toggle[m_choices.Length];

		//hook toggles up to choice setting
		for (int i = 0; i < m_choices.Length; i++)
		{
			var t = m_choices[i].GetComponentInChildren<Toggle>();
			if (t != null)
			{
				int index = i;
				// A copy of i is captured so each toggle selects its own index rather than the
				// last one.
				t.onValueChanged.AddListener(delegate(bool value) { if (value) Choose(index); });
			}

			m_toggles[i] = t;
		}

		// Every choice is deselected first so exactly one ends up selected.
		for(int i = 0; i < m_choices.Length; i++)
		{
			SetSelected(i, false);
		}

		// A negative startingChoice means use the serialized default, which is not bounds-checked.
		startingChoice = startingChoice >= 0 ? startingChoice : m_defaultChoice;
		m_currentChoice = startingChoice;
		SetSelected(startingChoice, true);

		if (m_onSelect != null)
			m_onSelect.Invoke(m_currentChoice);
	}

	public void SetOptionCount(int count)
	{
		// A count of at least the number of choices changes nothing, so hidden options are not
		// shown again by this call.
		if(count >= m_choices.Length) return;
		for (int i = 0; i < m_choices.Length; i++)
		{
			// Change the visibility of the parent container
			m_choices[i].transform.parent.gameObject.SetActive(i < count);
		}
	}

	public void Choose(int i)
	{
		// Selecting the current choice does nothing and no event fires.
		if(i == m_currentChoice || m_choices.Length == 0)
			return;

		int length = m_choices.Length;

		// Wrap or clamp.
		switch (m_onExceedBounds)
		{
			case BoundaryBehaviour.Clamp:
				i = Mathf.Clamp(i, 0, length-1);
				break;
			case BoundaryBehaviour.Repeat:
				// Double modulo keeps negatives in range, e.g. -1 with length 4 gives 3.
				i = (i % length + length) % length;
				break;
		}

		// Deselect the old one.
		SetSelected(m_currentChoice, false);

		// Select the new one.
		m_currentChoice = i;
		SetSelected(m_currentChoice, true);
		
		if (m_onSelect != null)
			m_onSelect.Invoke(m_currentChoice);
	}

	void SetSelected(int index, bool value)
	{
		// Choices with a Toggle are selected through it; others are shown or hidden directly.
		if(m_toggles[index] != null)
		{
			m_toggles[index].isOn = value;
		}
		else
		{
			m_choices[index].SetActive(value);
		}
	}

}
