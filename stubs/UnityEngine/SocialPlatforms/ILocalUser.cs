// Stand-in for Unity's ILocalUser (UnityEngine.SocialPlatforms): the player signed in to the social platform.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The local player of the social platform.</summary>
    public interface ILocalUser
    {
        /// <summary>Signs in, then calls back with the outcome.</summary>
        void Authenticate(Action<bool> callback);
    }
}
