// Stand-in for the device id plugin (UDID): a stable id derived from the machine and user names.
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>The device's unique id, the same on every run on one machine.</summary>
public static class UDID
{
    static string _udid;

    /// <summary>32 hex digits from a hash of the machine and user names.</summary>
    public static string GetUDID()
    {
        if (_udid == null)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
            _udid = Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
        }
        return _udid;
    }
}
