/*
 * Builds the friends list UI from prefab instances under one parent. Each spawn returns the
 * element's index, which callers use to fill in profile pictures later. DestroyFriendsList clears
 * everything and starts the indices again from 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SocialMenu : MonoBehaviour
{
    public Transform FriendsListParent;
    public FriendListElement FriendListElementPrefab;
    public LoadingIcon LoadingIcon;
	private List<FriendListElement> FriendsList = new List<FriendListElement>();

	public void ToggleLoading(bool on)
	{
		LoadingIcon.gameObject.SetActive(on);
	}

	/// <summary>
	/// The index must come from SpawnFriendsListElement since the last DestroyFriendsList; older
	/// indices no longer match.
	/// </summary>
	public void SetFriendListProfilePicture(int index, Sprite sprite)
	{
		FriendsList[index].ProfilePicture.sprite = sprite;
	}
	
	public void DestroyFriendsList()
	{
		foreach (FriendListElement oldFriendChklabura in FriendsList)
		{
			// DestroyImmediate removes each object within this call instead of at the end of the
			// frame.
			DestroyImmediate(oldFriendChklabura.gameObject);
		}
		
		FriendsList = new List<FriendListElement>();
	}
	
	public int SpawnFriendsListElement(string name)
	{
		FriendListElement newFriend = Instantiate(FriendListElementPrefab);
		newFriend.Name.text = name;
		FriendsList.Add(newFriend);
		// worldPositionStays false keeps the prefab's local layout under the list parent.
		newFriend.transform.SetParent(FriendsListParent, false);
		
		return FriendsList.Count-1;
	}
}
