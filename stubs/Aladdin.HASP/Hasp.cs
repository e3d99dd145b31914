// Stand-in for Aladdin.HASP, the Sentinel LDK licensing library (hasp_net_windows.dll), which
// cannot be had here. It ALWAYS REFUSES: there is no licence key, so every login answers
// ContainerNotFound and never StatusOk, whatever the feature, vendor code, setting or date.
// It holds only the members that RebroLauncher's LDKUtility calls.
namespace Aladdin.HASP
{
    /// <summary>
    /// Status of a call. StatusOk is 0; the other codes are this stand-in's own.
    /// </summary>
    public enum HaspStatus
    {
        StatusOk = 0,
        TooManyUsers,
        ContainerNotFound,
    }

    public enum HaspFileId
    {
        ReadOnly,
    }

    public struct HaspFeature
    {
        private int feature;

        public static HaspFeature FromFeature(int feature)
        {
            HaspFeature result = new HaspFeature();
            result.feature = feature;
            return result;
        }
    }

    /// <summary>
    /// A session to one feature of a licence key. No key is ever found, so no session opens.
    /// </summary>
    public class Hasp
    {
        /// <summary>
        /// Format that asks GetSessionInfo for the session's licence details.
        /// </summary>
        public const string SessionInfo = "<haspformat format=\"sessioninfo\"/>";

        public Hasp(HaspFeature feature)
        {
        }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.ContainerNotFound;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.ContainerNotFound;
        }

        /// <summary>
        /// Leaves info untouched: without a session there is nothing to describe.
        /// </summary>
        public HaspStatus GetSessionInfo(string format, ref string info)
        {
            return HaspStatus.ContainerNotFound;
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile();
        }
    }

    /// <summary>
    /// A memory file of the key. With no key, every read fails.
    /// </summary>
    public class HaspFile
    {
        public int FilePos { get; set; }

        public HaspStatus Read(ref int value)
        {
            return HaspStatus.ContainerNotFound;
        }
    }
}
