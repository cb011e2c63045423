/*
 * Scrolls a fixed pool of text lines upward and recycles them. When the tracked line passes
 * threshHoldHeight, it moves creditSpacing below the line recycled before it and takes the next
 * line of the credits text, wrapping at the end. The text loads from a Resources asset on enable,
 * and the lines return to their starting heights on disable.
 */
using System;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

public class CreditsView : MonoBehaviour
{
	public LocalizedText[] creditLines;

	public float scrollSpeed;

	public float threshHoldHeight;

	public float creditSpacing;

	public string creditsFile;

	private int m_CurrentViewLine;

	private int m_CurrentDataLine;

	private string[] m_CreditsArray;

	private float[] m_CreditStartHeights;

	private float m_StartHeight;

	private void Update()
	{
		for (int i = 0; i < this.creditLines.Length; i++)
		{
			RectTransform rectTransform = this.creditLines[i].rectTransform;
			rectTransform.localPosition += new Vector3(0f, this.scrollSpeed * Time.deltaTime, 0f);
		}
		// Only the line at m_CurrentViewLine is checked, and lines are recycled in index order,
		// wrapping to 0.
		Vector3 localPosition = this.creditLines[this.m_CurrentViewLine].rectTransform.localPosition;
		if (localPosition.y > this.threshHoldHeight)
		{
			this.m_StartHeight = this.creditLines[PreviousViewLine()].rectTransform.localPosition.y - this.creditSpacing;
			this.creditLines[this.m_CurrentViewLine].rectTransform.localPosition = new Vector3(0f, this.m_StartHeight, 0f);
			this.creditLines[this.m_CurrentViewLine].SetTemplateText(this.NextDataLine());
			this.m_CurrentViewLine++;
			if (this.m_CurrentViewLine >= this.creditLines.Length)
			{
				this.m_CurrentViewLine = 0;
			}
		}
	}

	private void OnEnable()
	{
		TextAsset textAsset = Resources.Load(this.creditsFile) as TextAsset;
		this.m_CreditsArray = textAsset.text.Split(new char[]
		{
			"\n"[0]
		});
		this.m_CurrentViewLine = 0;
		this.m_CurrentDataLine = 0;
		this.m_CreditStartHeights = new float[this.creditLines.Length];
		for (int i = 0; i < this.creditLines.Length; i++)
		{
			this.creditLines[i].SetTemplateText(this.NextDataLine());
			this.m_CreditStartHeights[i] = this.creditLines[i].rectTransform.localPosition.y;
		}
	}

	public void OnDisable()
	{
		for (int i = 0; i < this.creditLines.Length; i++)
		{
			this.creditLines[i].rectTransform.localPosition = new Vector3(0f, this.m_CreditStartHeights[i], 0f);
		}
		this.m_CreditsArray = null;
	}

	/// <summary>
	/// Advances before reading, so the first call returns entry 1 and entry 0 appears only after
	/// wrapping past the last entry.
	/// </summary>
	private string NextDataLine()
	{
		this.m_CurrentDataLine++;
		if (this.m_CurrentDataLine >= this.m_CreditsArray.Length)
		{
			this.m_CurrentDataLine = 0;
		}
		return this.m_CreditsArray[this.m_CurrentDataLine];
	}

	/// <summary>
	/// Wraps backward; with 4 lines, the line before 0 is 3.
	/// </summary>
	private int PreviousViewLine()
	{
		if (this.m_CurrentViewLine == 0)
		{
			return this.creditLines.Length - 1;
		}
		return this.m_CurrentViewLine - 1;
	}
}
