/*
 * Plays a one-shot callout: SetData fills its content, StartAnim rewinds time and activates it,
 * and Update fades, raises and shrinks it from one normalized time until it turns itself off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventCalloutFeedItem : MonoBehaviour
{
	public List<MaskableGraphic> FadeObjects;
	public Text Description;
	public Image Icon;
	public GameObject Reward;
	public Text RewardText;

	/// <summary>
	/// Duration in seconds; each curve is sampled at elapsed time divided by this value.
	/// </summary>
	public float ANIMATION_TIME;

	public AnimationCurve FadeCurve;
	public AnimationCurve FloatCurve;
	public AnimationCurve ScaleCurve;

	private readonly Vector2 ANCHOR = new Vector2(322, -636);
	private readonly Vector2 FLOAT_DEST = new Vector2(322, -342);

	private float m_CurrentAlpha;

	public float CurrentAlpha {
		get { return m_CurrentAlpha; }
		set { m_CurrentAlpha = value;
			SetAlpha(value);
		}
	}

	float m_CurAnimTime;

	RectTransform m_RectTransform;

	void Awake()
	{
		m_RectTransform = GetComponent<RectTransform>();
	}

	void Update()
	{
		if(gameObject.activeInHierarchy)
		{
			// With ANIMATION_TIME 2 and 1 s elapsed, curves are sampled at 0.5; a curve value of 0
			// means full alpha, ANCHOR and scale 1, and a value of 1 means alpha 0, FLOAT_DEST and
			// scale 0.
			CurrentAlpha = Mathf.Lerp(1, 0, FadeCurve.Evaluate(m_CurAnimTime / ANIMATION_TIME));
			m_RectTransform.anchoredPosition = Vector2.Lerp(ANCHOR, FLOAT_DEST, FloatCurve.Evaluate(m_CurAnimTime / ANIMATION_TIME));
			m_RectTransform.localScale = Vector3.Lerp(new Vector3(1,1,1), Vector3.zero, ScaleCurve.Evaluate(m_CurAnimTime / ANIMATION_TIME));

			m_CurAnimTime += Time.deltaTime;
			if(m_CurAnimTime >= ANIMATION_TIME)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void StartAnim()
	{
		m_CurAnimTime = 0;
		gameObject.SetActive(true);
	}

	private void SetAlpha(float alpha)
	{
		for(int i=0; i < FadeObjects.Count; i++)
		{
			SetObjectAlpha(FadeObjects[i] as MaskableGraphic, alpha);
		}
	}

	public void SetData(Sprite icon, string name, int reward)
	{
		Description.text = name;
		Icon.sprite = icon;

		// The reward block shows only when the reward is positive, though its text is set either
		// way.
		Reward.SetActive(reward > 0);
		RewardText.text = "" + reward;
	}

	private void SetObjectAlpha(MaskableGraphic graphic, float value)
	{
		Color storedColor = graphic.color;
		storedColor.a = value;
		graphic.color = storedColor;
	}
}
