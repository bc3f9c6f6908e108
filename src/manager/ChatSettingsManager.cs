/*
 * Copies the server config's values into this object once, at construction, so later changes to
 * that config object do not show up here.
 */
using chat.api;

namespace chat.manager
{
    /// <summary>
    /// The settings read from the server's config node.
    /// </summary>
    public class ChatSettingsManager
    {
        public string minimumVersion { get; private set; }
        public int phototQuotaLimit { get; private set; }
        // metres
        public int messageViewRadius { get; private set; }
        public int photoCompressionValue { get; private set; }
        /// <summary>
        /// These three are reachable only through the getter methods below.
        /// </summary>
        private int minMessageQueryThreshold;
        private int minUserQueryThreshold;
        private int messageLifespanHours;

        public ChatSettingsManager(Config config)
        {
            minimumVersion = config.minimumVersion;
            phototQuotaLimit = config.photoQuotaLimit;
            messageViewRadius = config.messageViewRadius;
            photoCompressionValue = config.photoCompressionValue;
            minMessageQueryThreshold = config.minMessageQueryThreshold;
            minUserQueryThreshold = config.minUserQueryThreshold;
            messageLifespanHours = config.messageLifespanHours;
        }

        public int Get_MIN_Message_QUERY_THRESHOLD()
        {
            return minMessageQueryThreshold;
        }

        public int Get_MIN_USER_QUERY_THRESHOLD()
        {
            return minUserQueryThreshold;
        }

        // milliseconds
        public long GetMessageLifespan()
        {
            // Converts hours to milliseconds; the long factors make the multiplication 64-bit, so
            // a large hour count cannot overflow int. For example, 24 hours gives 24 × 3,600,000 =
            // 86,400,000.
            return messageLifespanHours * 3600L * 1000L;
        }
    }
}
