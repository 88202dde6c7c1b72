// Stand-in for the HASP dongle API. There is no dongle on this machine and none is simulated:
// every login and key query answers that no key is present, so the callers' licence checks stay
// in force and take their own no-dongle paths.
using System;

namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        /// <summary>No key is attached to this machine.</summary>
        KeyNotFound = 7,
        /// <summary>The call needs a logged-in session.</summary>
        NotLoggedIn = 9,
    }

    /// <summary>
    /// A licence feature of the key, by its id.
    /// </summary>
    public class HaspFeature
    {
        public HaspFeature(int featureId)
        {
        }

        /// <summary>The feature every key holds.</summary>
        public static HaspFeature Default
        {
            get { return new HaspFeature(0); }
        }
    }

    /// <summary>
    /// A session with the key for one feature.
    /// </summary>
    public class Hasp
    {
        public Hasp(HaspFeature feature)
        {
        }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.KeyNotFound;
        }

        public HaspStatus Login(string vendorCode, string scope)
        {
            return HaspStatus.KeyNotFound;
        }

        public bool IsLoggedIn()
        {
            return false;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.NotLoggedIn;
        }

        public HaspStatus Encrypt(byte[] data)
        {
            return HaspStatus.NotLoggedIn;
        }

        public HaspStatus Decrypt(byte[] data)
        {
            return HaspStatus.NotLoggedIn;
        }

        public HaspStatus GetSessionInfo(string format, ref string info)
        {
            info = "";
            return HaspStatus.NotLoggedIn;
        }

        /// <summary>
        /// Information on the keys in scope: none is attached.
        /// </summary>
        public static HaspStatus GetInfo(string scope, string format, string vendorCode, ref string info)
        {
            info = "";
            return HaspStatus.KeyNotFound;
        }
    }
}
