/*
 * Static wrapper over the Facebook Unity SDK that tracks initialization and login state and turns
 * SDK callbacks into caller-supplied success and failure actions. Login has to succeed first,
 * because it stores the user ID that GetFriends builds its Graph path from. Friend lists are
 * parsed from raw JSON with JsonFx, and profile pictures arrive as textures decoded by the SDK.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Facebook manager handles the requesting of player's friends and profile photos. This happens through beginning an asynchronous
/// REST method to the Facebook servers.
/// </summary>
public static class FacebookManager
{
    public static bool IsLoggedIn { get; private set; }
    public static bool IsInitialized { get; private set; }
    private static string m_MyId;

    public static void Init()
    {
        // Cleared first so that IsInitialized stays false while FB.Init is pending;
        // OnInitializeDone then sets it from FB.IsInitialized.
        IsInitialized = false;

        if (!FB.IsInitialized)
        {
            FB.Init(OnInitializeDone);
        }
        else
        {
            IsInitialized = true;
        }
    }

    private static void OnInitializeDone()
    {
        if (FB.IsInitialized)
        {
            IsInitialized = true;
        }
        else
        {
            IsInitialized = false;
        }
    }

    public static void Login(Action onSuccess = null, List<string> permissions = null)
    {
        if (permissions == null)
        {
            permissions = new List<string>() { "public_profile", "email", "user_friends" };
        }

        FB.LogInWithReadPermissions(permissions, x => HandleLoginResult(x, onSuccess));
    }

    private static void HandleLoginResult(IResult result, Action onSuccess)
    {
        // A cancelled login counts as a failure even without an error: IsLoggedIn becomes false
        // and onSuccess is not called.
        if (result.Error == null && !result.Cancelled)
        {
            // Kept for GetFriends, which builds its request path from it.
            m_MyId = (string)result.ResultDictionary["user_id"];

            IsLoggedIn = true;

            if (onSuccess != null)
            {
                onSuccess();
            }
        }
        else
        {
            IsLoggedIn = false;
        }
    }

    public static void GetFriends(Action<IEnumerable<FacebookFriend>> onSuccess, Action onFail = null)
    {
        // Before a successful Login, m_MyId is null and the path is just "/friends".
        FB.API(m_MyId + "/friends", HttpMethod.GET, x => HandleGetFriendsResult(x, onSuccess, onFail));
    }

    private static void HandleGetFriendsResult(IResult result, Action<IEnumerable<FacebookFriend>> onSuccess, Action onFail)
    {
        // An "error" key in the parsed result also counts as a failure, and so does a cancelled
        // request.
        if (result.Error != null || result.ResultDictionary.ContainsKey("error") || result.Cancelled)
        {
            if (onFail != null)
            {
                onFail();
            }
        }
        else
        {
            var json = result.RawResult;
            // RawResult is deserialized into GetFriendsSuccessResponse, and its data list becomes
            // the friends passed to onSuccess.
            var friendsResponse = JsonReader.Deserialize<GetFriendsSuccessResponse>(json);
            if (onSuccess != null)
            {
                onSuccess(friendsResponse.data);
            }
        }
    }

    public static void GetProfilePic(string id, Action<Texture2D> onSuccess, Action onFail = null)
    {
        FB.API(id + "/picture", HttpMethod.GET, x => HandleGetProfilePic(x, onSuccess, onFail));
    }

    private static void HandleGetProfilePic(IGraphResult result, Action<Texture2D> onSuccess, Action onFail)
    {
        if (result.Error != null || result.Cancelled)
        {
            if (onFail != null)
            {
                onFail();
            }
        }
        else
        {
            if (onSuccess != null)
            {
                onSuccess(result.Texture);
            }
        }
    }

    private class GetFriendsSuccessResponse
    {
        public List<FacebookFriend> data { get; set; }
    }

    private class GetProfilePicResponse
    {
        public ProfilePic data { get; set;}
    }
}

/// <summary>
/// The property names match the JSON fields of each friend entry, which JsonFx maps by name.
/// </summary>
public class FacebookFriend
{
    public string name { get; set; }
    public string id { get; set; }
}

public class ProfilePic
{
    public bool is_silhouette { get; set; }
    public string url { get; set; }
}
