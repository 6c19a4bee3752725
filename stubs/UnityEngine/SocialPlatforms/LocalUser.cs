// Stand-in for the local user of Unity's social platform (UnityEngine.SocialPlatforms): signs in at once.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A local user whose sign-in always succeeds at once.</summary>
    internal class LocalUser : ILocalUser
    {
        bool _authenticated;

        public void Authenticate(Action<bool> callback)
        {
            _authenticated = true;
            if (callback != null) callback(true);
        }

        public bool authenticated { get { return _authenticated; } }
    }
}
