using System;
using System.Text.RegularExpressions;

/// <summary>
/// Censor words from a block of text.
/// Replaces swearwords with random grawlixes (symbols).
/// </summary>
/// 

namespace chat.utils
{
    public static class Censor
    {
        /// <summary>
        /// Shared across all calls and never reset, so the same word can get different symbols each
        /// time it is masked.
        /// </summary>
        private static int curGrawlixIndex;
        
        private static char[] grawlixes = new char[]{'@', '!', '#', '$', '%', '^', '&', '*'};

        /// <summary>
        /// Replaces all swear words with grawlixes and returns
        /// the censored block of text.
        /// </summary>
        public static string CensorText(string text)
        {
            if (text == null)
            {
                throw new System.ArgumentNullException("text");
            }

            string result = text;

            // Each word's pattern runs over the output of the previous one, so already-masked text
            // is searched again.
            foreach (string word in BadWords.censoredWords)
            {
                var rx = ToRegexPattern(word);
                result = Regex.Replace(
                            result,
                            rx,
                            StarCensoredMatch,
                            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
            return result;
        } //CensorText

        static MatchEvaluator gx;

        private static string StarCensoredMatch(Match m)
        {
            // Output length equals match length, so text length stays the same after censoring.
            string word = m.Captures[0].Value;
            int wordLength = word.Length;
            string grawlixesForWord = string.Empty;
            for (int i = 0; i < wordLength; i++)
            {
                int nextGrawlixesIndex = curGrawlixIndex % grawlixes.Length;
                grawlixesForWord += grawlixes[nextGrawlixesIndex];
                curGrawlixIndex++;
            }
            return grawlixesForWord;
        }

        /// <summary>
        /// Converts a wildcardSearch string to a regex pattern.
        /// </summary>
        /// <param name="wildcardSearch">
        /// A search string that uses * and ? for wildcard searching. 
        /// * represents a search for zero or more characters
        /// ? represents a search for exactly one character.
        /// All other characters are treated literally.
        /// </param> 
        /// <returns>a regex string</returns>
        private static string ToRegexPattern(string wildcardSearch)
        {
            string regexPattern = Regex.Escape(wildcardSearch);

            // Runs after escaping, so only wildcards from the input turn into regex tokens; *
            // becomes a lazy match of any characters.
            regexPattern = regexPattern.Replace(@"\*", ".*?");
            regexPattern = regexPattern.Replace(@"\?", ".");

            // A leading * matches word characters only, as .*? would stretch the match back to the
            // start of the text.
            if (regexPattern.StartsWith(".*?"))
            {
                regexPattern = regexPattern.Substring(3);
                regexPattern = @"\w*?" + regexPattern;
            }

            // Word boundaries keep a listed word from matching inside a longer word, except where
            // wildcards allow it.
            regexPattern = @"\b" + regexPattern + @"\b";

            return regexPattern;
        }

    }
}
