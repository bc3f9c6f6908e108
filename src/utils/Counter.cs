/*
 * Counts how often each string occurs in a list and returns the k most frequent with their counts,
 * plus the number of distinct strings. For example, ["a","b","a"] with k = 1 gives {a: 2} and 2
 * distinct.
 */
using System.Collections.Generic;

using System.Linq;
using System;

namespace chat.utils
{
    public static class Counter
    {
        public struct TopKUsersAndNumUniqueUsers {
            public Dictionary<string, int> topKDict;
            public int numUniqueUsers;

            public TopKUsersAndNumUniqueUsers(Dictionary<string, int> topKDict, int numUniqueUsers) {
                this.topKDict = topKDict;
                this.numUniqueUsers = numUniqueUsers;
            }
        }

        public static TopKUsersAndNumUniqueUsers GetTopKWords(List<string> words, int k) {
            // has to be list of words, and not unique words, since we still need to total words
            var wordsDict = new Dictionary<string, int>();
            foreach(var word in words) {
                if (!wordsDict.ContainsKey(word))
                    wordsDict.Add(word, 1);
                else
                    wordsDict[word] += 1;
            }
            // Sorts by count, highest first, and keeps the first k. A k of zero or less yields an
            // empty dictionary; a k above the distinct count keeps every entry.
            var filteredAndSorted = wordsDict.OrderByDescending(kvp => kvp.Value).Select(wp => wp).Take(k).ToDictionary(kw => kw.Key, kw => kw.Value);
            return new TopKUsersAndNumUniqueUsers(filteredAndSorted, wordsDict.Count);
        }
    }
}
