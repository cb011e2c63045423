/*
 * Label text and image for an emote button; the Button is fetched again on each access.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class EmoteButton : MonoBehaviour
{
	public Text labelText;

	public Image labelImage;

	public Button button
	{
		get
		{
			return GetComponent<Button>();
		}
	}
}
