/*
 * Reads commands from standard input, one per line, and passes each to a single HostSession built
 * from the command-line flags. Blank lines and lines starting with # are skipped. Every other line
 * is echoed with a "> " prefix, and non-empty results are printed. The loop ends on "quit" or at
 * end of input.
 */
using System;
using UnityEngine;

namespace chat.host
{
    /// <summary>
    /// The example that plays Unity's part: starts the main scene and reads the user's commands
    /// from standard input, one a line (see HostSession.Execute).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool simulation = Array.IndexOf(args, "--simulation") >= 0;
            bool offline = Array.IndexOf(args, "--offline") >= 0;
            bool locationOff = Array.IndexOf(args, "--location-off") >= 0;
            // --location-off disables the location service before the scene loads, so startup sees
            // it turned off.
            HostSession session = new HostSession(simulation, offline, locationOff ? () => Input.location.SetEnabledByUser(false) : null);
            Console.WriteLine("> started; commands: tap, type, submit, gps, facebook, zoom, back, swipe, verify, push, net, db, wait, screen, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line.Equals("quit"))
                {
                    break;
                }
                string output = session.Execute(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }
            }
            // The exit code is 0 whether the loop ended on quit or at end of input.
            return 0;
        }
    }
}
