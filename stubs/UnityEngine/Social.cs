// Stand-in for the Unity engine's Social API (UnityEngine.Social, SocialPlatforms.ILocalUser/IUserProfile): the local user never signs in.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }

        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);

        void LoadFriends(Action<bool> callback);

        IUserProfile[] friends { get; }

        bool authenticated { get; }
    }

    /// <summary>The local user of a platform that signs nobody in: anonymous, without friends.</summary>
    internal sealed class SignedOutLocalUser : ILocalUser
    {
        public string userName
        {
            get { return string.Empty; }
        }

        public string id
        {
            get { return string.Empty; }
        }

        public Texture2D image
        {
            get { return null; }
        }

        public IUserProfile[] friends
        {
            get { return new IUserProfile[0]; }
        }

        public bool authenticated
        {
            get { return false; }
        }

        /// <summary>
        /// Authenticate here always answers false and the user stays signed out, whereas Unity's
        /// default local platform, used in the editor, reports success for a dummy user.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }

        public void LoadFriends(Action<bool> callback)
        {
            callback(false);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly SocialPlatforms.ILocalUser s_LocalUser = new SocialPlatforms.SignedOutLocalUser();

        public static SocialPlatforms.ILocalUser localUser
        {
            get { return s_LocalUser; }
        }
    }
}
