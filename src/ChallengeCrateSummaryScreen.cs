/*
 * Animates a summary of up to three challenge progress bars and one crate progress bar. ShowScreen
 * pulls view data from ChallengeManager, turns every progress value into a fraction of its
 * threshold, resets the bars, texts and check marks, and starts a timed sequence. SetAnimState
 * does each state's entry work and loads m_Timer, while Update counts the timer down and moves on
 * when it reaches zero. The challenge bars fill first. Only if at least one challenge completed do
 * the checks appear, completed rows switch to their replacement text, and the crate bar fills.
 */
using GameClient.Localization.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeCrateSummaryScreen : MonoBehaviour
{
    public LocalizedText crateProgressText;
    public List<LocalizedText> challengeProgressTexts;
    public Slider crateProgressBar;
    public List<Slider> challengeProgressBars;
    public Image crateCompleteCheck;
    public List<Image> challengeCompleteChecks;
    /// <summary>
    /// Seconds spent in each pause state; progressBarFillDuration is the length of each bar fill.
    /// </summary>
    public float delayDuration;
    public float progressBarFillDuration;

    private float m_Timer;
    private EScreenAnimationState m_CurrentState;
    /// <summary>
    /// Three parallel slots, indexed in the order in which the view data's challengeSubData values
    /// are enumerated.
    /// </summary>
    private bool[] m_ChallengesCompleted;
    private float[] m_StartingNormalizedChallengeProgressValues;
    private float[] m_FinalNormalizedChallengeProgressValues;
    private bool m_CrateComplete;
    private float m_StartingNormalizedCrateProgressValue;
    private float m_FinalNormalizedCrateProgressValue;
    private ChallengeManager.ChallengeSummaryViewData m_ViewData;

    public void ShowScreen()
    {
        int i;
        // All three arrays hold three entries, so the view data must hold at most three
        // challenges, and the bar, text and check lists must hold at least three.
        m_StartingNormalizedChallengeProgressValues = new float[3];
        m_FinalNormalizedChallengeProgressValues = new float[3];
        m_ChallengesCompleted = new bool[3];
        m_ViewData = ChallengeManager.Instance.GetViewData();

        for (i = 0; i < 3; i++)
        {
            challengeProgressBars[i].gameObject.SetActive(true);
            challengeProgressTexts[i].gameObject.SetActive(true);
        }

        i = 0;
        foreach (ChallengeManager.ChallengeSummarySubData subData in m_ViewData.challengeSubData.Values)
        {
            // For example, startingProgress 2, finalProgress 5 and threshold 10 make that bar move
            // from 0.2 to 0.5.
            m_StartingNormalizedChallengeProgressValues[i] = (float)subData.startingProgress / (float)subData.threshold;
            m_FinalNormalizedChallengeProgressValues[i] = (float)subData.finalProgress / (float)subData.threshold;
            m_ChallengesCompleted[i] = subData.complete;
            challengeProgressBars[i].value = m_StartingNormalizedChallengeProgressValues[i];
            challengeProgressTexts[i].SetTemplateText(subData.formattedDescription);

            ++i;
        }

        // Slots after the last challenge are hidden, and their array entries stay at zero.
        for (; i < 3; ++i)
        {
            challengeProgressBars[i].gameObject.SetActive(false);
            challengeProgressTexts[i].gameObject.SetActive(false);
        }

        // With a threshold of 3, the label reads "Complete 3 challenges".
        crateProgressText.SetTemplateText(String.Format("Complete {0} challenges", m_ViewData.threshold));
        m_StartingNormalizedCrateProgressValue = (float)m_ViewData.startingProgress / (float)m_ViewData.threshold;
        m_FinalNormalizedCrateProgressValue = (float)m_ViewData.finalProgress / (float)m_ViewData.threshold;
        m_CrateComplete = m_ViewData.complete;
        crateProgressBar.value = m_StartingNormalizedCrateProgressValue;

        // Make sure checks are hidden at the start
        challengeCompleteChecks.ForEach(x => x.gameObject.SetActive(false));
        if (crateCompleteCheck != null)
        {
            crateCompleteCheck.gameObject.SetActive(false);
        }

        // Activating the object lets Update run, and setting the first delay state last starts its
        // timer from the full delayDuration.
        gameObject.SetActive(true);
        SetAnimState(EScreenAnimationState.DelayBeforeGrowingChallengeProgressBars);
    }

    /// <summary>
    /// Loading the timer here means each state starts with its full duration on the frame it is
    /// entered.
    /// </summary>
    private void SetAnimState(EScreenAnimationState state)
    {
        switch (state)
        {
            case EScreenAnimationState.Inactive:
                gameObject.SetActive(false);
                break;

            case EScreenAnimationState.DelayBeforeGrowingChallengeProgressBars:
                m_Timer = delayDuration;
                break;

            case EScreenAnimationState.GrowChallengeProgressBars:
                m_Timer = progressBarFillDuration;
                break;

            // Checks appear only for challenges marked complete and remain for one delay.
            case EScreenAnimationState.DelayBeforeReplacingCompletedChallenges:
                for (int i = 0; i < m_ChallengesCompleted.Length; ++i)
                {
                    challengeCompleteChecks[i].gameObject.SetActive(m_ChallengesCompleted[i]);
                }

                m_Timer = delayDuration;
                break;

            case EScreenAnimationState.DelayBeforeGrowingCrateProgressBar:
                // Hide the challenge checks again
                challengeCompleteChecks.ForEach(x => x.gameObject.SetActive(false));

                int j = 0;
                // Walks the same Values collection as ShowScreen, so j lines up with the saved
                // arrays. Completed rows drop to an empty bar and show their replacement text.
                foreach (ChallengeManager.ChallengeSummarySubData subData in m_ViewData.challengeSubData.Values)
                {
                    challengeProgressBars[j].value = subData.complete ? 0f : m_FinalNormalizedChallengeProgressValues[j];
                    challengeProgressTexts[j].SetTemplateText(subData.complete ? subData.replacementDescription : subData.formattedDescription);
                    ++j;
                }

                m_Timer = delayDuration;
                break;

            case EScreenAnimationState.GrowCrateProgressBar:
                m_Timer = progressBarFillDuration;
                break;

            case EScreenAnimationState.DelayAfterCrateComplete:
                if (crateCompleteCheck != null)
                {
                    crateCompleteCheck.gameObject.SetActive(true);
                }
                
                m_Timer = delayDuration;
                break;

            case EScreenAnimationState.DelayBeforeLeavingScreen:
                m_Timer = delayDuration;
                break;
        }

        m_CurrentState = state;
    }

    private void Update()
    {
        // Inactive is the enum's default value, so nothing runs before ShowScreen.
        if (m_CurrentState == EScreenAnimationState.Inactive)
        {
            return;
        }

        // The timer is clamped at zero, so the lerp factor never goes past 1.
        m_Timer = Mathf.Max(0f, m_Timer - Time.deltaTime);
        switch (m_CurrentState)
        {
            case EScreenAnimationState.DelayBeforeGrowingChallengeProgressBars:
                if (m_Timer <= 0f)
                {
                    SetAnimState(EScreenAnimationState.GrowChallengeProgressBars);
                }

                break;

            case EScreenAnimationState.GrowChallengeProgressBars:
                // The factor is 1 minus the remaining fraction. With a fill duration of 2 and 0.5
                // s elapsed, m_Timer is 1.5 and normalizedTimer is 0.75, so a bar moving from 0.2
                // to 0.5 shows 0.2 + 0.25 × 0.3 = 0.275.
                float normalizedTimer = m_Timer / progressBarFillDuration;
                // All three slots are updated, including hidden ones, whose start and end values
                // are zero.
                for (int i = 0; i < 3; ++i)
                {
                    challengeProgressBars[i].value = Mathf.Lerp(m_StartingNormalizedChallengeProgressValues[i], m_FinalNormalizedChallengeProgressValues[i], 1f - normalizedTimer);
                }

                if (m_Timer <= 0f)
                {
                    bool anyComplete = false;
                    for (int i = 0; i < m_ChallengesCompleted.Length; ++i)
                    {
                        if (m_ChallengesCompleted[i])
                        {
                            anyComplete = true;
                            break;
                        }
                    }

                    // With no completed challenge, the crate bar is never animated and the
                    // sequence jumps to the final delay.
                    SetAnimState(anyComplete ? EScreenAnimationState.DelayBeforeReplacingCompletedChallenges : EScreenAnimationState.DelayBeforeLeavingScreen);
                }

                break;

            case EScreenAnimationState.DelayBeforeReplacingCompletedChallenges:
                if (m_Timer <= 0f)
                {
                    SetAnimState(EScreenAnimationState.DelayBeforeGrowingCrateProgressBar);
                }

                break;

            case EScreenAnimationState.DelayBeforeGrowingCrateProgressBar:
                if (m_Timer <= 0f)
                {
                    SetAnimState(EScreenAnimationState.GrowCrateProgressBar);
                }

                break;

            case EScreenAnimationState.GrowCrateProgressBar:
                normalizedTimer = m_Timer / progressBarFillDuration;
                crateProgressBar.value = Mathf.Lerp(m_StartingNormalizedCrateProgressValue, m_FinalNormalizedCrateProgressValue, 1f - normalizedTimer);

                if (m_Timer <= 0f)
                {
                    // A complete crate shows its check for one delay before the final delay.
                    SetAnimState(m_CrateComplete ? EScreenAnimationState.DelayAfterCrateComplete : EScreenAnimationState.DelayBeforeLeavingScreen);
                }

                break;

            case EScreenAnimationState.DelayAfterCrateComplete:
                if (m_Timer <= 0f)
                {
                    SetAnimState(EScreenAnimationState.DelayBeforeLeavingScreen);
                }

                break;

            case EScreenAnimationState.DelayBeforeLeavingScreen:
                if (m_Timer <= 0f)
                {
                }

                break;
        }
    }

    private enum EScreenAnimationState
    {
        Inactive,
        DelayBeforeGrowingChallengeProgressBars,
        GrowChallengeProgressBars,
        DelayBeforeReplacingCompletedChallenges,
        DelayBeforeGrowingCrateProgressBar,
        GrowCrateProgressBar,
        DelayAfterCrateComplete,
        DelayBeforeLeavingScreen
    }
}
