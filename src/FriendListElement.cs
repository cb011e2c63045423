/*
 * Holds one friend row's picture, name text and user id.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendListElement : MonoBehaviour
{
	public Image ProfilePicture;
	public Text Name;
	public string UserID;

}
