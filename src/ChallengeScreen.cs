/*
 * When the screen transitions in, it fills per-challenge progress bars and titles from the active
 * challenges, then shows progress toward the challenge crate along with its preview image.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using GameClient.Localization.UI;
using GameClient.Analytics;
using GameClient.Localization;
using UnityEngine.UI;

public class ChallengeScreen : FrontEndMenu
{
	[SerializeField] private LocalizedText m_crateProgressText;
	[SerializeField] private List<LocalizedText> m_challengeTitleTexts;
	[SerializeField] private Slider m_crateProgressBar;
	[SerializeField] private List<Slider> m_crateProgressBars;

	[SerializeField] private Image crateImage;

	public override IEnumerator OnTransitionIn ()
	{
		yield return base.OnTransitionIn ();

		// Shows only as many challenges as there are bars, so neither list is indexed past its
		// end.
		var challengeCount = Mathf.Min (m_crateProgressBars.Count, ChallengeManager.Instance.activeChallenges.Count);
		for (int i = 0; i < challengeCount; i++) 
		{
			var challenge = ChallengeManager.Instance.activeChallenges [i];
			// The float cast keeps the fraction: 3 of 5 gives 0.6 rather than 0.
			m_crateProgressBars [i].value = challenge.progress / (float)challenge.threshold;
			m_challengeTitleTexts [i].SetTemplateText (challenge.formatedDescription);
		}

		var crateInfo = MultiplayerProfile.Instance.challengeCrateProvider;
		m_crateProgressText.SetTemplateText (string.Format ("Complete {0} challenges", crateInfo.threshold));
		m_crateProgressBar.value = crateInfo.progress / (float)crateInfo.threshold;

		if(crateImage != null)
		{
			var crate = MultiplayerDatabase.GetCrate(
				MultiplayerProfile.Instance.challengeCrateProvider.currentCrateGetter());

			if(crate != null)
			{
				// The preview arrives through this callback, which sets the sprite whenever
				// loading finishes.
				crate.LoadPreview(s => { crateImage.sprite = s; });
			}
		}

		yield return null; 
	}

	public override void OnTransitionOut (bool deactivate)
	{
		base.OnTransitionOut(deactivate);
	}
}
