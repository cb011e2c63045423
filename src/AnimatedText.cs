/*
 * Replaces the attached Text's string with one produced from the animation parameter by a
 * caller-supplied function, remembering the last string so unchanged results are not reassigned.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class AnimatedText : AnimatedUIComponent
{
	public delegate string TextCallback(float t);
	public TextCallback StringGetter;

	string _current;

	public Text text { get; private set; }

	void Awake()
	{
		text = GetComponent<Text>();
	}

	public override void Animate(float t)
	{
		if (text != null && StringGetter != null)
		{
			string str = StringGetter(t);
			if (str != _current)
			{
				text.text = str;
				_current = str;
			}
		}
	}
}
