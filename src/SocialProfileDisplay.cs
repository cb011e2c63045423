/*
 * Fills the profile header with the name, level, XP bar and flag. It keeps the previous level and
 * XP so it can fire level-up and XP animations only when they change. Nothing is updated while the
 * header blocks updates or no profile exists.
 */
using GameClient;
using GameClient.PersistentData;
using UnityEngine;
using UnityEngine.UI;

public class SocialProfileDisplay : MonoBehaviour 
{
	public Image avatar;
	public Image flag;
    public Text usernameText;
    public Text levelText;
    public Text levelHighlightedText;
    public Slider experienceBar;
	public Animator experienceAnimator;

	
	private int oldLevel = 0;
	private int oldXP = 0;

	public string levelFormatString = "LVL {0}";

	public void Refresh()
	{
		if(Header.Instance.BlockUpdates)
			return;

		if(PlayerProfile.Instance == null)
			return;
		
		usernameText.text = SocialManager.UserName;

		int totalExperience = PlayerProfile.Instance.xp;
		int level = PlayerProfile.Instance.GetLevel();
		int min = PlayerProfile.Instance.GetRequiredExperienceForLevel(level);
		int max = PlayerProfile.Instance.GetRequiredExperienceForLevel(level + 1);

		// Progress within the current level. For example, min 100, max 300 and 150 XP give 0.25.
		float percent = (float) (totalExperience - min) / (float) (max - min);

		experienceBar.value = percent;

		levelText.text = string.Format(levelFormatString, level);
		levelHighlightedText.text = string.Format(levelFormatString, level);

		flag.sprite = MultiplayerDatabase.instance.GetFlag(SocialManager.Nationality);

		// oldLevel is 0 before the first refresh, so the first fill never counts as a level-up.
		if(oldLevel != level && level > 1 && oldLevel != 0)
		{
			experienceAnimator.SetTrigger("lvl");
			FrontEndEventManager.GainedLevel();
		}

		// Also fires on the first refresh whenever XP is not zero.
		if(oldXP != totalExperience)
		{
			experienceAnimator.SetTrigger("pct");
		}


		oldLevel = level;
		oldXP = totalExperience;
	}
}
