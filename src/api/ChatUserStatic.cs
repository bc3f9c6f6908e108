namespace chat.api
{
    /// <summary>
    /// A user's profile data that does not change with location.
    /// </summary>
    public class ChatUserStatic
    {
        public string displayName;

        public ChatUserStatic(string displayName)
        {
            this.displayName = displayName;
        }
    }
}
