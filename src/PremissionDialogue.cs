/*
 * Plays a short dialogue script when the component is enabled. The static Context picks the
 * script: the mission briefing before a mission, or the success cutscene after a successful one.
 * The coroutine shows one line at a time through the CharacterBox, then waits each frame until
 * Proceed moves CurrentLine past that line, so outside input sets the pace. After the last line it
 * hides the current popup. If no script applies, the object turns itself off at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PremissionDialogue : MonoBehaviour 
{
	
	[System.Serializable]
	public class CharacterBox
	{
		public Image CharacterImage;
		public Text LineText;

		public void Reset()
		{
			LineText.text = string.Empty;
		}

		public void Say(Line line)
		{
			// A negative index keeps whatever picture is already shown. Otherwise the image is
			// hidden while the sprite loads, shown again on success, and cleared if the load
			// fails.
			if(line.CharacterImageIndex >= 0)
			{
				CharacterImage.enabled = false;

				// The sprite key joins the mission name, "handler" and the index, and the same
				// index selects the link from the mission's DialogueSpriteLinks.
				SpriteDictionary.LoadSprite(MissionManager.Instance.CurrentMission.name + "handler" + line.CharacterImageIndex, "agent_pictures",
				                            MissionManager.Instance.CurrentMission.DialogueSpriteLinks[line.CharacterImageIndex], 
				                            (s) =>
				                            {
					CharacterImage.sprite = s;
					CharacterImage.enabled = true;
				},
				() => { CharacterImage.sprite = null; });
			}

			LineText.text = HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders(line.Text);
		}
	}

	[System.Serializable]
	public class Script
	{
		public Line[] Lines;

		public bool HasLines
		{
			get { return Lines.Length > 0; }
		}
	}

	[System.Serializable]
	public struct Line
	{
		public int CharacterImageIndex;

		[TextArea]
		public string Text;
	}

	public enum DialogueContext
	{
		Premission,
		PostMission
	}

	[SerializeField]
	private CharacterBox Character;

	[SerializeField]
	private Button	m_ContinueButton;

	private int CurrentLine;

	/// <summary>
	/// Static and read only in OnEnable, so it must be set before the dialogue object is enabled.
	/// </summary>
	public static DialogueContext Context;

	void OnEnable()
	{


		Script script = null;

		switch (Context)
		{
		case DialogueContext.Premission:
		{
			MissionData mission = MissionManager.Instance.CurrentMission;
			if (mission != null && mission.MissionBriefingCutscene.HasLines)
			{
				script = mission.MissionBriefingCutscene;
			}
		}
			break;
		case DialogueContext.PostMission:
		{
			MissionStatus status = MissionManager.Instance.LastPlayedMissionStatus;
			if (status != null && status.Success && status.Mission.MissionSuccessCutscene.HasLines)
			{
				script = status.Mission.MissionSuccessCutscene;
			}
		}
			break;
		}

		if (script != null)
		{
			StartCoroutine(AnimateDialogue(script));
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	
	public IEnumerator AnimateDialogue(Script s)
	{
		// Resetting the counter stops Proceed calls from an earlier run from skipping lines in
		// this one.
		CurrentLine = 0;
		Character.Reset();
		return _AnimateDialogue(s);
	}

	private IEnumerator _AnimateDialogue(Script script)
	{
		for(int i = 0;i < script.Lines.Length;++i)
		{
			Line line = script.Lines[i];

			Character.Say(line);

			while(i >= CurrentLine)
			{
				yield return 1;
			}
		}

		// Runs only after every line has been dismissed, and closes whatever popup is currently
		// shown.
		PopupManager.Instance.Hide();
	}

	public void Proceed()
	{
		CurrentLine++;
	}
}
