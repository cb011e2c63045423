/*
 * Fills the sibling SocialMenu's friend list from two sources in turn: Facebook friends first,
 * then friends from Unity's Social platform. Enabling the component runs the refresh coroutine,
 * after a Facebook login if needed. Each source is fetched through a callback that stores its
 * result in a field, and the coroutine checks that field every frame until it is non-null. For
 * this reason the failure callbacks store empty collections, so the wait can end. Profile pictures
 * arrive later and are matched to rows by the index returned when each row is spawned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SocialMenu))]
public class SocialMenuController : MonoBehaviour
{
    private SocialMenu m_SocialMenu;
    private IEnumerable<FacebookFriend> m_FacebookFriends;
    private UnityEngine.SocialPlatforms.IUserProfile[] m_SocialFriends;

    private void Awake()
    {
        m_SocialMenu = GetComponent<SocialMenu>();
    }

    private void OnEnable()
    {
        if (FacebookManager.IsLoggedIn)
        {
            StartCoroutine(RefreshFriendsList());
        }
        else
        {
            // When the user is not logged in, the refresh starts only from the login success
            // callback. Null is passed as the other callback.
            FacebookManager.Login(
                () => StartCoroutine(RefreshFriendsList()),
                null);
        }
    }

    private void Update()
    {
    }

    private void LoadProfilePic(Texture2D texture, int index)
    {
        // Uses the whole texture, with its pivot at the centre.
        Sprite sprite = Sprite.Create(
            texture,
            new Rect(0, 0, texture.width, texture.height),
            new Vector2(0.5f, 0.5f));
        m_SocialMenu.SetFriendListProfilePicture(index, sprite);
    }

    public IEnumerator RefreshFriendsList()
    {
        // The counter goes up before both fetches and down after both, so the popup stays up for
        // the whole refresh.
        BlockingAsyncTaskPopup.Instance.IncrementTaskCount();
        m_SocialMenu.DestroyFriendsList();

        yield return SpawnFacebookFriends();
        yield return SpawnSocialFriends();

        BlockingAsyncTaskPopup.Instance.DecrementTaskCount();
    }

    private IEnumerator SpawnFacebookFriends()
    {
        if (FacebookManager.IsLoggedIn)
        {
            // Reset to null so the loop below waits for this request's callback and not an earlier
            // result.
            m_FacebookFriends = null;
            FacebookManager.GetFriends(GetFriendsSuccess, GetFriendsFail);

            while (m_FacebookFriends == null)
            {
                yield return null;
            }

            foreach (FacebookFriend friend in m_FacebookFriends)
            {
                int index = m_SocialMenu.SpawnFriendsListElement(friend.name);
                // Each request gets its own handler holding the row index, so a picture that
                // arrives late still lands on that friend's row.
                FacebookManager.GetProfilePic(friend.id, new ProfilePicCallbackHandler(this, index).Invoke, null);
            }
        }
    }

    private class ProfilePicCallbackHandler
    {
        readonly SocialMenuController m_Controller;
        readonly int m_Index;

        public ProfilePicCallbackHandler(SocialMenuController controller, int index)
        {
            m_Controller = controller;
            m_Index = index;
        }

        public void Invoke(Texture2D x)
        {
            m_Controller.LoadProfilePic(x, m_Index);
        }
    }

    private IEnumerator SpawnSocialFriends()
    {
        if (SocialManager.IsAuthenticated)
        {
            m_SocialFriends = null;
            Social.localUser.LoadFriends(LoadFriendsResult);

            while (m_SocialFriends == null)
            {
                yield return null;
            }

            foreach (UnityEngine.SocialPlatforms.IUserProfile friend in m_SocialFriends)
            {
                int index = m_SocialMenu.SpawnFriendsListElement(friend.userName);
                // A friend without an image keeps a row but gets no picture.
                if (friend.image != null)
                {
                    LoadProfilePic(friend.image, index);
                }
            }
        }
    }

    private void LoadFriendsResult(bool success)
    {
        if (success)
        {
            m_SocialFriends = Social.localUser.friends;
        }
        else
        {
            // An empty array ends the wait loop and spawns no rows.
            m_SocialFriends = new UnityEngine.SocialPlatforms.IUserProfile[0];
        }
    }

    private void GetFriendsSuccess(IEnumerable<FacebookFriend> friends)
    {
        m_FacebookFriends = friends;
    }

    private void GetFriendsFail()
    {
        // An empty list lets the Facebook wait loop finish with no rows.
        m_FacebookFriends = new List<FacebookFriend>();
    }
}
