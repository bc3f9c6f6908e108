/*
 * Supplies canned message text for the simulator: GetRandomMessage returns one of fourteen fixed
 * strings, chosen uniformly at random.
 */
using System.Collections.Generic;
using UnityEngine;

namespace chat.TestSimulation
{
    public static class SimulatedMessages
    {
        static readonly string m1 = "#pizza There is a great talk happening here today about investing";
        static readonly string m2 = "Is the bookstore still open? #gordonLibrary";
        static readonly string m3 = "Just kidding. #jokes";
        static readonly string m4 = "Anyone good at quantum mechanics here?? Need help with my hw.#ME";
        static readonly string m5 = "Free Donuts! Take a break from finals and enjoy #FreeFood Donuts!";
        static readonly string m6 = "How long is the wait for coffee?";
        static readonly string m7 = "DON'T WORRY! Your dreams have finally come true in the form of a ROCK!!";
        static readonly string m8 = "Ah much better";
        static readonly string m9 = "Crypto is so dead.#investing Time to re-invest and penny stocks lol.";
        static readonly string m10 = "I lost my goat... #lost_and_found Has anyone seen it?";
        static readonly string m11 = "Don't step on the seal. #wpi If you do you won't graduate on time.";
        static readonly string m12 = "I stepped on the seal #wpi everyday freshman year and I'm about to graduate on time. Myth busted";
        static readonly string m13 = "Why is it snowing in April!? #wtf https://news.google.com";
        static readonly string m14 = "MY VM just broke for OS. #cs Help me somebody!!!";

        /// <summary>
        /// Rebuilds the list on every call and draws an index with the int Random.Range, whose
        /// upper bound is exclusive, so every index from 0 to 13 can come up. Most strings carry a
        /// '#' tag that ChatUtils topic extraction picks up, and three carry none. Extraction
        /// starts at any '#', so "hw.#ME" still yields the topic "me".
        /// </summary>
        public static string GetRandomMessage()
        {
            var msgs = new List<string>();
            msgs.Add(m1);
            msgs.Add(m2);
            msgs.Add(m3);
            msgs.Add(m4);
            msgs.Add(m5);
            msgs.Add(m6);
            msgs.Add(m7);
            msgs.Add(m8);
            msgs.Add(m9);
            msgs.Add(m10);
            msgs.Add(m11);
            msgs.Add(m12);
            msgs.Add(m13);
            msgs.Add(m14);
            var i = Random.Range(0, msgs.Count);
            return msgs[i];
        }
    }
}
