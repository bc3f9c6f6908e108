/*
 * Static helpers for chat text and map grids. They pick random colours, build initials, find and
 * highlight the first '#' topic, reduce topics to a restricted character set, sum votes and check
 * message bodies. They also convert between GPS points and square grid cells in world units around
 * TransformManager.refCenterLatLon. The grid helpers need ChatManagers.Instance for the
 * geo-to-world conversion.
 */
using chat.entity;
using chat.manager;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace chat.utils
{
    public static class ChatUtils
    {
        static string prefix = "<color=#0000ffff>";
        static string suffix = "</color>";
        const float minSat = 1f;
        const float maxSat = 1.5f;
        static char symbol = '#';

        public static Color RandomColor()
        {
            return UnityEngine.Random.ColorHSV(hueMin: 0f, hueMax: 1f, saturationMin: 1f, saturationMax: maxSat, valueMin: .85f, valueMax: 1f);
        }

        /// <summary>
        /// Returns hue in [0,1], saturation in [1,1.5] and value in [0.85,1] as x, y and z; float
        /// Random.Range includes both ends.
        /// </summary>
        public static Vector3 RandomColorHSV()
        {
            float hue = UnityEngine.Random.Range(0f, 1f);
            float sat = UnityEngine.Random.Range(minSat, maxSat);
            float value = UnityEngine.Random.Range(.85f, 1f);
            return new Vector3(hue, sat, value);
        }

        /// <summary>
        /// Takes the first character of at most two words, so "ada king lovelace" gives "ak", one
        /// word gives one letter, and empty text gives "".
        /// </summary>
        public static string GetInitials(string displayName)
        {
            // Splits on any whitespace; runs of spaces give no empty parts, so each word counts.
            var split = displayName.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string initials = string.Empty;
            int charLimit = 2;
            int exclusiveBound = Math.Min(charLimit, split.Length);
            for (int i = 0; i < exclusiveBound; i++)
            {
                if (split[i].Length > 0)
                {
                    initials += split[i][0];
                }
            }
            return initials;
        }

        /// <summary>
        /// Gets the 2D world offset from the reference centre, divides it by the cell length and
        /// floors each axis, so offset (250, -30) with length 100 gives (2.5, -0.3) and index (2,
        /// -1).
        /// </summary>
        public static MessageNodeIndex UnityToIndex(GPSPoint location, float length)
        {
            var worldPosition = ChatManagers.Instance.GetWorldPositionV2IgnoreScale(new Vector2d(location.latitude, location.longitude), TransformManager.refCenterLatLon);
            Vector2 boardPosition = worldPosition / length;
            return new MessageNodeIndex((int)Mathf.Floor(boardPosition.x), (int)Mathf.Floor(boardPosition.y));
        }

        /// <summary>
        /// Reverse direction, returning the cell centre: index (2, -1) with length 100 gives world
        /// point (250, 0, -50), with index.y on the z axis at height 0.
        /// </summary>
        public static Vector2d IndexToCenteredGPSPoint(MessageNodeIndex index, float length)
        {
            Vector3 center = new Vector3(index.x * length + length * 0.5f, 0, index.y * length + length * 0.5f);
            return ChatManagers.Instance.WorldToGeoVector2dIgnoreScale(center, TransformManager.refCenterLatLon);
        }

        /// <summary>
        /// Wraps the first '#' and the text after it, up to the next whitespace, in the colour tag;
        /// later '#' marks are left as they are. "hi #food now" becomes "hi
        /// &lt;color=#0000ffff&gt;#food&lt;/color&gt; now".
        /// </summary>
        public static string AddTopicHighlightToMessage(string text)
        {
            System.Text.StringBuilder formattedText = new System.Text.StringBuilder();
            int count = text.Length;
            if (count == 0)
            {
                return string.Empty;
            }

            bool didBeginTopic = false;
            bool didEndTopic = false;

            for (int i = 0; i < count; i++)
            {
                char token = text[i];

                if (token.Equals(symbol) && !didBeginTopic)
                {
                    formattedText.Append(prefix);
                    didBeginTopic = true;
                }

                if (char.IsWhiteSpace(token) && didBeginTopic && !didEndTopic)
                {
                    didEndTopic = true;
                    formattedText.Append(suffix);
                }

                formattedText.Append(token);

                if (didBeginTopic && !didEndTopic && text.Length - 1 == i)
                {
                    formattedText.Append(suffix);
                }
            }

            return formattedText.ToString();
        }

        /// <summary>
        /// "Got #FreeFood here" gives "freefood"; text with no '#' gives an empty string.
        /// </summary>
        public static string ExtractTopic(string text)
        {
            string topicFromText = ExtractTopicDirty(text);
            if (topicFromText.Equals(String.Empty))
            {
                return topicFromText;
            }
            return topicFromText.ToLower();
        }

        /*
            https://stackoverflow.com/questions/10105593/remove-invalid-characters-from-firebase-node-names     ""Please also note that firebase also wont let you save a dot or spaces "
            Fixes this error
            Key names must be non-empty UTF-8 encoded strings, with a maximum size of 768 bytes, and cannot contain ., $, #, [, ], /, or ASCII control characters 0-31 or 127.
        */
        public static string CleanTopic(string dirty)
        {
            // Replaces every character other than a letter, digit, space or hyphen with '0', so
            // "c++ help" becomes "c00 help".
            var regEx = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9 -]");
            var cleaned = regEx.Replace(dirty.ToLower(), "0");
            return cleaned;
        }

        static string ExtractTopicDirty(string text){
            int startIndex = text.IndexOf(symbol);

            if (startIndex > -1){
                startIndex += 1; // dont want to grab #

                int count = text.Length;
                for(int endIndex = startIndex; endIndex < text.Length; endIndex++){
                    if(char.IsWhiteSpace(text[endIndex])){
                        count = endIndex;
                        break;
                    }
                }

                // check if topic string is empty
                if(startIndex >= count){
                    // A '#' followed directly by whitespace, or at the very end, leaves nothing
                    // between start and end; "# hi" gives start 1 and end 1.
                    return String.Empty;
                }

                string extractedTopic = text.Substring(startIndex, count - startIndex);

                return extractedTopic;
            }

            return string.Empty;

        }

        /// <summary>
        /// An empty map sums to 0.
        /// </summary>
        public static int CountVotes(Dictionary<string, int> voteMap)
        {
            int sum = 0;
            foreach (int value in voteMap.Values)
            {
                sum += value;
            }
            return sum;
        }

        public static bool IsMessageBodyValid(string body)
        {
            // Only spaces are removed, so a body made only of tabs or line breaks still counts as
            // valid.
            if(body.Replace(" ", string.Empty).Length == 0)
                return false;
            if (body.Length < 1)
                return false;
            return true;
        }

    }
}
