namespace chat.api
{
    /// <summary>
    /// The server's config node (src/Resources/database.json holds the copy the database starts
    /// from).
    /// </summary>
    public class Config
    {
        public string minimumVersion;
        public int photoQuotaLimit;
        public int messageViewRadius;
        public int minMessageQueryThreshold;
        public int minUserQueryThreshold;
        public int messageLifespanHours;
        public int photoCompressionValue;
    }
}
