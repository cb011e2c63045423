/*
 * Shows every tier as a stacked pane in a vertical scroll view and scrolls to the player's cached
 * tier when the screen opens. Panes are built once on first entry, which also sets the normalized
 * scroll distance of one pane. After a tier-up the view starts at the previous tier and animates
 * one step to the new one, and JustIncreasedTier is cleared on leaving so that animation runs
 * once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TierScreen : FrontEndMenu
{
    public ScrollRect scrollRect;
    public TierPane tierPaneTemplate;

    [Header("Animation")]
    public AnimationCurve tierUpAnimationCurve;
    public float tierUpAnimationTime;

    private TierPane[] panes;
    private int currentTier;
    private bool Initialized = false;

    private float normalizedStep = 1.0f;

    public static bool JustIncreasedTier;

    public override IEnumerator OnTransitionIn()
    {
        yield return base.OnTransitionIn();

        if (Initialized == false)
        {
            Init();
        }

        if (JustIncreasedTier)
        {
            ScrollToPane(SniperRemote.Client.RemoteApi.cache.tier - 1);
            StartCoroutine(AnimateTier(1));
        }
        else
        {
            ScrollToPane(SniperRemote.Client.RemoteApi.cache.tier);
        }
    }

    public override void OnTransitionOut(bool deactivate = false)
    {
        base.OnTransitionOut(deactivate);
        JustIncreasedTier = false;
    }

    public void ScrollToPane(int index)
    {
        // Normalized position 1 is the top and pane index 1 maps to it; with 5 tiers the step is
        // 0.25, so index 3 gives 1 - 2 * 0.25 = 0.5.
        scrollRect.verticalNormalizedPosition = 1.0f - (index - 1) * normalizedStep;
    }

    private void Init()
    {
        var rect = tierPaneTemplate.GetComponent<RectTransform>();
        // A zero sizeDelta makes the template's size equal its anchor area, and that height is
        // copied into the LayoutElement so each pane instantiated from it takes that height in the
        // layout.
        rect.sizeDelta = Vector2.zero;
        tierPaneTemplate.GetComponent<LayoutElement>().preferredHeight = rect.rect.height;

        var content = scrollRect.content;
        var db = TierDatabase.Main;
        var maxTier = db.GetMaxTier();

        for (int i = 1; i <= maxTier; ++i)
        {
            var pane = Instantiate(tierPaneTemplate);

            pane.transform.SetParent(content, false);            
            pane.Init(i);
            pane.gameObject.SetActive(true);
        }

        float viewHeight = scrollRect.viewport.rect.height;
        Vector2 contentSize = content.sizeDelta;
        // Content is the viewport height times the tier count, so each scroll step moves one pane.
        contentSize.y = viewHeight * maxTier;
        content.sizeDelta = contentSize;

        // One step is the normalized distance between neighbouring panes: maxTier panes span
        // maxTier - 1 steps.
        normalizedStep = 1.0f / (maxTier - 1);

        Initialized = true;
    }

    IEnumerator AnimateTier(int direction)
    {
        float start = scrollRect.verticalNormalizedPosition;
        // A positive direction lowers the normalized position, moving the view toward the next,
        // higher tier.
        float end = start - direction * normalizedStep;
        float t = 0.0f;

        while (t < 1.0f)
        {
            // Stops if the screen is deactivated mid-animation so the coroutine does not keep
            // driving a hidden view.
            if (!gameObject.activeInHierarchy)
            {
                yield break;
            }

            scrollRect.verticalNormalizedPosition = Mathf.Lerp(start, end, tierUpAnimationCurve.Evaluate(t));
            yield return null;
            // t advances after each frame's yield, scaled by tierUpAnimationTime, so the curve is
            // sampled from 0 up to just below 1 over roughly that many seconds.
            t += Time.deltaTime / tierUpAnimationTime;
        }

        yield return null;
    }
}
