namespace chat.utils
{
    /// <summary>
    /// The words Censor masks; * and ? are wildcards (see Censor.ToRegexPattern).
    /// </summary>
    public static class BadWords
    {
        public static readonly string[] censoredWords = new string[]
        {
            "damn",
            "hell",
            "crap",
            "shit*",
            "fuck*",
            "bitch*",
            "bastard",
            "asshole",
        };
    }
}
