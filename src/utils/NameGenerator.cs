/*
 * Supplies display names from a fixed list of twenty first names, either by index or as a random
 * combination.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace chat.utils
{
    public class NameGenerator
    {
        private static readonly string[] names = new string[] {
            "Viki",
            "Tessa",
            "Holli",
            "Jonah",
            "Kumar",
            "Stefany",
            "Giovanni",
            "Riva",
            "Enrique",
            "Cassidy",
            "Chance",
            "Zenobia",
            "Latrina",
            "Donnie",
            "Marcelo",
            "Sondra",
            "Sharon",
            "Janeth",
            "Lavonne",
            "Argentina"
        };

        public NameGenerator()
        {
        }

        public static string getName(int index)
        {
            // Valid indexes are 0 to 19; any other value throws IndexOutOfRangeException.
            return names[index];
        }

        public static string GetAlmostRandomName()
        {
            // Range with int arguments excludes its upper bound, so indexes run 0–19 and the
            // suffix −999 to 998. The second name keeps its first half, rounded down: a
            // five-letter name keeps two letters, and the number follows with no space.
            var firstNameIter = UnityEngine.Random.Range(0, names.Length);
            var lastNameIter = UnityEngine.Random.Range(0, names.Length);
            var name = names[firstNameIter] + " " + names[lastNameIter].Substring(0, names[lastNameIter].Length / 2) + UnityEngine.Random.Range(-999, 999);
            return name;
        }
    }
}
