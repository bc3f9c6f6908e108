/*
 * Gives the database node names the app reads and writes, the storage folder for uploaded photos
 * and the Resources paths of bundled photos. Each method returns a fixed string, so every call
 * yields the same name.
 */
namespace chat
{
    /// <summary>
    /// Database paths, the storage folder of photos and the Resources paths of the simulator's
    /// photos.
    /// </summary>
    public static class ChatConstants
    {
        public const string CONFIG = "config";
        public const int NOVOTE = 0;

        /// <summary>
        /// These are Resources paths without file extensions, for use with Resources.Load.
        /// HostSession's Convert also accepts such a path for a Texture2D argument.
        /// </summary>
        public const string Pizza_Photo_1 = "Photos/Pizza_Photo_1";
        public const string TEST_PICTURE_1 = "Photos/Test_Picture_1";
        public const string TEST_PICTURE_2 = "Photos/Test_Picture_2";
        public const string TEST_PICTURE_3 = "Photos/Test_Picture_3";

        /// <summary>
        /// GetGeoMessagesPath, GetGeoUsersPath and GetGeoPhotosPath name the geo collections of
        /// messages, users and photos. The methods after them name the other top-level nodes.
        /// </summary>
        public static string GetGeoMessagesPath()
        {
            return "geo_messages";
        }

        public static string GetGeoUsersPath()
        {
            return "geo_users";
        }

        public static string GetGeoPhotosPath()
        {
            return "geo_photos";
        }

        public static string GetStaticUsersPath()
        {
            return "users";
        }

        public static string GetCommentsPath()
        {
            return "comments";
        }

        public static string GetVotesPath()
        {
            return "votes";
        }

        public static string GetInboxPath()
        {
            return "inbox";
        }

        public static string GetSubTopicsPath()
        {
            return "sub_topics";
        }

        public static string GetPhotoQuotaPath()
        {
            return "photo_quota";
        }

        public static string GetMessageSubscriptionsPath()
        {
            return "message_subscriptions";
        }

        public static string GetPhotoStorageDir()
        {
            return "photos";
        }
    }
}
