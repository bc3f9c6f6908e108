/*
 * Loads geo_messages records through "db" commands, then checks the pins, threads, topic filters
 * and push topic subscriptions that the app shows and writes. Positions are compared as geohash
 * cells, so tests place messages a few metres or kilometres apart to land in the same or different
 * cells.
 */
using System;
using System.Globalization;
using System.Linq;
using chat.entity;
using chat.host;
using chat.manager;
using com.draconianmarshmallows.geofire.core;
using Firebase.Messaging;
using UnityEngine;
using Xunit;

namespace chat.tests
{
    public class MessageTests
    {
        /// <summary>
        /// Messages default to this latitude at Steps.Lon.
        /// </summary>
        private const double MessageLat = 42.27405;

        /// <summary>
        /// InvariantCulture keeps a decimal point in the coordinates; doubled braces are literal
        /// JSON braces. The default created is the Firebase server timestamp placeholder.
        /// </summary>
        private static string Message(string id, string body, double lat = MessageLat, string created = "{\".sv\":\"timestamp\"}", int votes = 0, string userId = "bob")
        {
            return string.Format(CultureInfo.InvariantCulture,
                "db geo_messages/{0} {{\"g\":\"x\",\"l\":[{1},{2}],\"content\":{{\"body\":\"{3}\",\"userId\":\"{4}\",\"created\":{5},\"votes\":{6}}}}}",
                id, lat, Steps.Lon, body, userId, created, votes);
        }

        /// <summary>
        /// Precision 8 gives a cell of roughly 38 m by 19 m, 6 roughly 1.2 km by 0.6 km, and 4
        /// roughly 39 km by 20 km.
        /// </summary>
        private static string Cell(int precision, double lat = MessageLat)
        {
            return new GeoHash(lat, Steps.Lon, precision).getGeoHashString();
        }

        private static HostSession OnMapWithMessages(params string[] messages)
        {
            var app = Steps.OnMap();
            Steps.Run(app, string.Join("\n", messages));
            // Zoom 18 shows the precision-8 pin layer that most tests check.
            app.Execute("zoom 18");
            return app;
        }

        [Fact]
        public void NearYoungMessagesArePinnedOncePerCellAndLayersFollowTheZoom()
        {
            // far lies about 2.2 km north; old was created at 1 ms after the epoch.
            var app = OnMapWithMessages(Message("m1", "hi"), Message("far", "far away", MessageLat + 0.02),
                Message("old", "old news", created: "1"));
            // Rewriting m1 must not count it twice: the pin still reads "1 (1 new)", and only one
            // line on the screen shows a new count.
            app.Execute(Message("m1", "hi again", votes: 3));
            string screen = app.Execute("screen");
            Assert.Contains(Cell(8) + " at", screen);
            Assert.Contains("\"1 (1 new)\"", screen);
            Assert.DoesNotContain(Cell(8, MessageLat + 0.02), screen);
            Assert.Single(screen.Split('\n'), line => line.Contains("new)"));

            // At zoom 14 the precision-4 pin replaces the precision-8 one; at zoom 11 no pin shows
            // a new count.
            app.Execute("zoom 14");
            screen = app.Execute("screen");
            Assert.Contains(Cell(4) + " at", screen);
            Assert.DoesNotContain(Cell(8) + " at", screen);
            app.Execute("zoom 11");
            Assert.DoesNotContain(" new)", app.Execute("screen"));
        }

        [Fact]
        public void AShownPinTakesItsMessagesCellBeforeAnAvatarAndCarriesItsCellColour()
        {
            var app = Steps.OnMap();
            app.Execute("zoom 18");
            Steps.Run(app, Steps.User("eli", "Eli", MessageLat, Steps.Lon) + "\n" + Message("m1", "hi"));
            Vector3 point = Vector3.zero;
            Color color = Color.white;
            EngineLoop.Run(() =>
            {
                point = ChatManagers.Instance.GetWorldPositionV3(new GPSPoint(MessageLat, Steps.Lon));
                color = ChatManagers.Instance.pinAndPhotoManager.geohashTree.GetPinColor(Cell(8));
            });
            // The expected text rounds the world x and z to one decimal, as the screen prints
            // them.
            string at = string.Format(CultureInfo.InvariantCulture, " at ({0:F1}, {1:F1}): ", Math.Round(point.x, 1), Math.Round(point.z, 1));
            string screen = app.Execute("screen");
            Assert.Contains(Cell(8) + at + "\"1 (1 new)\" #" + ColorUtility.ToHtmlStringRGB(color).ToLowerInvariant(), screen);
            Assert.Contains("eli at (", screen);
            // eli stands on the message's spot but must be drawn elsewhere, because the pin holds
            // that cell.
            Assert.DoesNotContain("eli" + at, screen);

            // The hidden layers' pins take no cell when the next message joins them.
            app.Execute(Message("m2", "hi again"));
            Assert.Contains(Cell(8) + at + "\"2 (2 new)\"", app.Execute("screen"));
        }

        [Fact]
        public void PushTopicsFollowTheUserIntoAnotherCellAndARecordWithoutTopicsReadsBackAsNone()
        {
            var app = Steps.OnMap();
            // 0.05 degrees is about 5.6 km north, so the fix lands in another precision-6 cell.
            app.Execute("tap TopicFilterController.SubscribeToTopic food");
            Steps.Fix(app, Steps.Lat + 0.05, Steps.Lon);
            // Nine topics remain, one of them built as "test", the new precision-6 cell and the
            // topic name.
            Assert.Equal(9, FirebaseMessaging.SubscribedTopics.Count);
            Assert.Contains("test" + Cell(6, Steps.Lat + 0.05) + "food", FirebaseMessaging.SubscribedTopics);

            // A record with a geohash but no topics key must read back as following nothing.
            app.Execute("db sub_topics/" + Steps.Me() + " {\"geohash\":\"" + Cell(6, Steps.Lat + 0.05) + "\"}");
            app.Execute("tap GeoFireManager.GetSubscriptions");
            Assert.Contains("following: none", app.Execute("screen"));
        }

        [Fact]
        public void TappingAPinOpensItsMessagesAndMarksThemRead()
        {
            long now = chat.utils.TimeUtils.GetTimestampinMS();
            // m2 is about 1.1 m north of m1 and in the same precision-8 cell; it is newer, so it
            // is item0.
            var app = OnMapWithMessages(Message("m1", "first #food", created: (now - 2000).ToString()),
                Message("m2", "second damn one", MessageLat + 0.00001, (now - 1000).ToString()));
            app.Execute("tap PinController.ShowThread " + Cell(8));
            string screen = app.Execute("screen");
            Assert.Contains("[MessageThreadController]", screen);
            // The pattern expects the middle word of m2 replaced by four characters that are not
            // lowercase letters, and accepts either the author's name or "...".
            Assert.Matches("text item0: \"(Bob|...): second [^a-z]{4} one", screen);
            Assert.Contains("first <color=#0000ffff>#food</color>", screen);
            Assert.Contains(Cell(8) + " at", screen);
            Assert.Contains("\"2\"", screen);
        }

        [Fact]
        public void TopicFilterKeepsThePinsAndThreadOfThatTopic()
        {
            // m3, about 0.1 m north, shares m1's cell; m2, about 56 m north, gets a cell of its
            // own. "#Food" matches the filter "food".
            var app = OnMapWithMessages(Message("m1", "pizza #Food"), Message("m2", "no topic", MessageLat + 0.0005),
                Message("m3", "plain", MessageLat + 0.000001));
            app.Execute("tap TopicFilterController.SelectTopic food");
            string screen = app.Execute("screen");
            Assert.Contains("filter: #food", screen);
            Assert.Contains(Cell(8) + " at", screen);
            Assert.DoesNotContain(Cell(8, MessageLat + 0.0005) + " at", screen);
            // Pins created or filled under the filter follow it.
            Steps.Run(app, Message("m4", "latte #coffee", MessageLat + 0.003) + "\n" + Message("m5", "soup #food", MessageLat + 0.0005));
            screen = app.Execute("screen");
            Assert.DoesNotContain(Cell(8, MessageLat + 0.003) + " at", screen);
            Assert.Contains(Cell(8, MessageLat + 0.0005) + " at", screen);
            app.Execute("tap PinController.ShowThread " + Cell(8));
            screen = app.Execute("screen");
            Assert.Contains("pizza", screen);
            Assert.DoesNotContain("plain", screen);
        }

        [Fact]
        public void FollowingATopicSubscribesItsPushTopicsAroundTheUser()
        {
            var app = Steps.OnMap();
            app.Execute("tap TopicFilterController.SubscribeToTopic Food");
            string cell = Cell(6, Steps.Lat);
            // Selecting "Food" subscribes nine topics, all lower-cased to "food", and stores the
            // current precision-6 cell with the topic list.
            Assert.Equal(9, FirebaseMessaging.SubscribedTopics.Count(topic => topic.StartsWith("test") && topic.EndsWith("food")));
            Assert.Contains("test" + cell + "food", FirebaseMessaging.SubscribedTopics);
            Assert.Equal("{\"geohash\":\"" + cell + "\",\"topics\":[\"food\"]}", Steps.Db("sub_topics/" + Steps.Me()));
            Assert.Contains("following: #food", app.Execute("screen"));

            // Dropping the only topic empties the subscriptions and leaves just the geohash in the
            // record.
            app.Execute("tap TopicFilterController.DropTopic food");
            Assert.Empty(FirebaseMessaging.SubscribedTopics);
            Assert.Equal("{\"geohash\":\"" + cell + "\"}", Steps.Db("sub_topics/" + Steps.Me()));
        }

        [Fact]
        public void ThreadWritesAtItsNodeCentrePreviewsTheTopicAndRefusesBlankText()
        {
            var app = OnMapWithMessages(Message("m1", "hi"));
            app.Execute("tap PinController.ShowThread " + Cell(8));
            app.Execute("type MessageThreadController.inputTextField #Food hello");
            // The screen text escapes quotes, so the C# literal \\\" matches a backslash and a
            // quote.
            Assert.Contains("writing to <b><color=\\\"blue\\\">#food</color></b>", app.Execute("screen"));
            app.Execute("submit MessageThreadController.inputTextField");
            string screen = app.Execute("screen");
            Assert.Matches("item0: \"" + Steps.Named("Ada") + ": <color=#0000ffff>#Food</color> hello", screen);
            Assert.DoesNotContain("writing to", screen);
            string messages = Steps.Db("geo_messages");
            Assert.Contains("\"body\":\"#Food hello\"", messages);
            // Searching from "#Food" checks that the new record is stored at 42.27405,-71.808.
            Assert.Contains("\"l\":[42.27405,-71.808]", messages.Substring(messages.IndexOf("#Food")));

            // messages is the snapshot taken after the first submit; submitting whitespace must
            // add no body and leave the stored records unchanged.
            app.Execute("type MessageThreadController.inputTextField    ");
            app.Execute("submit MessageThreadController.inputTextField");
            Assert.Equal(2, messages.Split("\"body\"").Length - 1);
            Assert.Equal(messages, Steps.Db("geo_messages"));
        }

        [Fact]
        public void PopularSortCountsThisDevicesVotes()
        {
            long now = chat.utils.TimeUtils.GetTimestampinMS();
            // In newest order, older one is item 1, so "Upvote 1" votes for it; 60 000 ms shows as
            // "1 m".
            var app = OnMapWithMessages(Message("old", "older one", created: (now - 60000).ToString()), Message("new", "newer one", created: now.ToString()));
            app.Execute("tap PinController.ShowThread " + Cell(8));
            app.Execute("tap MessageOSA.Upvote 1");
            app.Execute("tap MessageThreadController.SortByPopular");
            Assert.Contains("item0: \"...: older one\\n1 m | 1 votes (you +1)", app.Execute("screen"));
            app.Execute("tap MessageThreadController.SortByNewest");
            Assert.Contains("item0: \"...: newer one", app.Execute("screen"));
        }

        [Fact]
        public void NewMessageReachesTheOpenThreadAndItsAuthorsBalloon()
        {
            var app = OnMapWithMessages(Message("m1", "hi"));
            Steps.Run(app, Steps.User("bob", "Bob", Steps.Lat + 0.0001, Steps.Lon));
            app.Execute("tap PinController.ShowThread " + Cell(8));
            // The author defaults to bob, whose avatar is on the map, so the new message also
            // fills bob's balloon.
            app.Execute(Message("m2", "anyone here?", MessageLat + 0.000001));
            string screen = app.Execute("screen");
            Assert.Matches("item0: \"" + Steps.Named("Bob") + ": anyone here\\?", screen);
            Assert.Contains("bob at", screen);
            Assert.Contains("\"Bob\" #ffffff, \"anyone here?\" #ffffff", screen);
        }
    }
}
