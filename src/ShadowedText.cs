using System;

/// <summary>
/// Pairs a lit text with its shadow copy so both always get the same visibility.
/// </summary>
[Serializable]
public class ShadowedText {
	/// <summary>
	/// Draw order follows hierarchy order, so the required placement is what puts the shadow on
	/// top.
	/// </summary>
	public UnityEngine.UI.Text LitUpText; // Must be an object that appears BEFORE the shadow graphic.
	public UnityEngine.UI.Text ShadowText; // Must be an object that appears AFTER the light graphic.

	public void Set( string litUpText, string shadowText ){
		this.LitUpText.text = litUpText;
		this.ShadowText.text = shadowText;
	}

	public void SetActive( bool active ){
		this.LitUpText.gameObject.SetActive( active );
		this.ShadowText.gameObject.SetActive( active );
	}
}
