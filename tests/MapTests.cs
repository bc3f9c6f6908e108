/*
 * Drives a HostSession through text commands ("db", "screen", "zoom", "tap", "gps", "wait") and
 * Steps helpers, then checks the map screen text and the stored geo_users records. The tests cover
 * which avatars are drawn, how zoom and panels affect them, how fixes and drags move the stored
 * user, and the flag and line timing.
 */
using System.Linq;
using System.Text.RegularExpressions;
using chat.controller;
using chat.entity;
using chat.host;
using chat.manager;
using chat.utils;
using UnityEngine;
using Xunit;

namespace chat.tests
{
    public class MapTests
    {
        /// <summary>
        /// One degree of latitude is about 111 km, so the default 0.0001 puts the user about 11 m
        /// north of the device; 0.02 is about 2.2 km.
        /// </summary>
        private static string Near(string id, string name, double north = 0.0001)
        {
            return Steps.User(id, name, Steps.Lat + north, Steps.Lon);
        }

        /// <summary>
        /// Reads the "l":[lat,lon] pair from the user's record; if the record has no such pair, the
        /// groups are empty and double.Parse throws.
        /// </summary>
        private static GPSPoint StoredLocation(string userId)
        {
            var match = Regex.Match(Steps.Db("geo_users/" + userId), "\"l\":\\[([-0-9.]+),([-0-9.]+)\\]");
            return new GPSPoint(double.Parse(match.Groups[1].Value), double.Parse(match.Groups[2].Value));
        }

        [Fact]
        public void NearbyRecentUserIsAnAvatarWithItsNameUntilItGoesInvisible()
        {
            var app = Steps.OnMap();
            Steps.Run(app, Near("bob", "Bob") + "\n" + Near("far", "Far", 0.02));
            // Only bob may be drawn: far lies about 2.2 km north, and old's record carries
            // lastAction 1.
            app.Execute("db geo_users/old {\"g\":\"x\",\"l\":[42.2741,-71.808],\"content\":{\"skinName\":\"Bear\",\"lastAction\":1,\"isVisible\":true}}");
            string screen = app.Execute("screen");
            Assert.Matches("bob at \\(.*\\): \"Bob\"", screen);
            Assert.DoesNotContain("far at", screen);
            Assert.DoesNotContain("old at", screen);
            Assert.Contains("countText: \"1 online\"", screen);

            // Element 1 of Steps.User's output is the record line; rewriting only its visibility
            // flag must remove bob and drop the count to zero.
            app.Execute(Near("bob", "Bob").Split('\n')[1].Replace("\"isVisible\":true", "\"isVisible\":false"));
            screen = app.Execute("screen");
            Assert.DoesNotContain("bob at", screen);
            Assert.Contains("countText: \"0 online\"", screen);
        }

        [Fact]
        public void ZoomingOutBelowSeventeenHidesTheAvatarsAndAPanelOnTopStopsThePinch()
        {
            var app = Steps.OnMap();
            Steps.Run(app, Near("bob", "Bob"));
            app.Execute("zoom 16");
            Assert.DoesNotContain("bob at", app.Execute("screen"));
            app.Execute("zoom 17");
            Assert.Contains("bob at", app.Execute("screen"));

            // With the feedback and photo panels on top, the zoom to 12 must not reach the map, so
            // bob is still drawn after going back.
            app.Execute("tap MapViewController.ShowDeveloloperFeedback");
            app.Execute("tap UIManager.ShowZoomPhotoPanel Photos/Pizza_Photo_1");
            app.Execute("zoom 12");
            app.Execute("back");
            Assert.Contains("bob at", app.Execute("screen"));
        }

        [Fact]
        public void EachFixWritesTheUserAndMovesTheQueries()
        {
            var app = Steps.OnMap();
            // About 3.3 km north, so dan stays off the screen until the device's own fix moves
            // there.
            double north = 0.03;
            Steps.Run(app, Near("dan", "Dan", north));
            Assert.DoesNotContain("dan at", app.Execute("screen"));

            Steps.Fix(app, Steps.Lat + north, Steps.Lon);
            // FastDistance is compared against adjustmentRadiusMeters, so the bound here is 1 m.
            Assert.True(GPSHelpers.FastDistance(StoredLocation(Steps.Me()), new GPSPoint(Steps.Lat + north, Steps.Lon)) < 1);
            Assert.Contains("dan at", app.Execute("screen"));

            // A failure after a fix keeps the user where the last fix was.
            app.Execute("gps fail");
            app.Execute("wait 1");
            Assert.True(GPSHelpers.FastDistance(StoredLocation(Steps.Me()), new GPSPoint(Steps.Lat + north, Steps.Lon)) < 1);
            Assert.Contains("dan at", app.Execute("screen"));
        }

        [Fact]
        public void DraggedAvatarStaysWithinTheRadiusUntilTheFixMovesAway()
        {
            var app = Steps.OnMap();
            var fix = new GPSPoint(Steps.Lat, Steps.Lon);
            // The drag must land at least 45 m from the fix and no more than the adjustment radius
            // plus 1 m away.
            app.Execute("tap DeviceAvatarController.DragTo 42.2750,-71.8080");
            GPSPoint dragged = StoredLocation(Steps.Me());
            Assert.InRange(GPSHelpers.FastDistance(dragged, fix), 45, AdjustPositionManager.adjustmentRadiusMeters + 1);

            // A small gps move must leave the dragged point stored unchanged; only the later fix
            // at 42.2730 replaces it.
            app.Execute("gps 42.27401 -71.8080");
            Assert.Equal(dragged, StoredLocation(Steps.Me()));
            Steps.Fix(app, 42.2730, -71.8080);
            Assert.True(GPSHelpers.FastDistance(StoredLocation(Steps.Me()), new GPSPoint(42.2730, -71.8080)) < 1);
        }

        [Fact]
        public void UsersOnOneSpotAreDrawnInDifferentCells()
        {
            var app = Steps.OnMap();
            Steps.Run(app, Near("bob", "Bob") + "\n" + Near("eve", "Eve"));
            // The lazy pattern takes only the first parenthesised coordinates after each name.
            var positions = Regex.Matches(app.Execute("screen"), "(bob|eve) at (\\(.*?\\))").Select(match => match.Groups[2].Value).ToList();
            Assert.Equal(2, positions.Count);
            Assert.NotEqual(positions[0], positions[1]);
        }

        [Fact]
        public void FlagShowsForEightSecondsAndTheLineJoinsTheFixToItsTarget()
        {
            var app = Steps.OnMap();
            var target = new GPSPoint(Steps.Lat + 0.001, Steps.Lon);
            GameObject flag = null;
            LineController line = null;
            EngineLoop.Run(() =>
            {
                ChatManagers.Instance.flagManager.ShowFlag(target);
                // Single throws unless exactly one TransformConvertorController reports the ID
                // "null".
                flag = Object.FindObjectsOfType<TransformConvertorController>().Single(each => each.GetID() == "null").gameObject;
                line = Object.Instantiate(Resources.Load<GameObject>("LineController")).GetComponent<LineController>();
                line.SetPosition(target);
                line.TurnOn();
            });
            app.Execute("wait 1");
            Assert.True(flag.activeSelf);
            Assert.Equal(ChatManagers.Instance.GetWorldPositionV3(target), flag.transform.position);
            LineRenderer renderer = line.GetComponentInChildren<LineRenderer>();
            Assert.Equal(ChatManagers.Instance.GetWorldPositionV3(ChatManagers.Instance.gpsManager.GetGPS()), renderer.GetPosition(0));
            Assert.Equal(ChatManagers.Instance.GetWorldPositionV3(target), renderer.GetPosition(1));
            // First show at t=0; after 1+3 s the flag is shown again, 7 s later (11 s after the
            // first show) it is still up, and 1 s after that (8 s after the second show) it is
            // hidden.
            app.Execute("wait 3");
            EngineLoop.Run(() => ChatManagers.Instance.flagManager.ShowFlag(target));
            app.Execute("wait 7");
            Assert.True(flag.activeSelf);
            app.Execute("wait 1");
            Assert.False(flag.activeSelf);
        }

        [Fact]
        public void SimulatedUsersMoveAroundTheDevice()
        {
            // No users are loaded here; any chatUser avatar after 60 s comes from the simulation.
            var app = Steps.OnMap(app: new HostSession(simulation: true));
            app.Execute("wait 60");
            Assert.Matches("chatUser[0-9]+ at", app.Execute("screen"));
        }
    }
}
