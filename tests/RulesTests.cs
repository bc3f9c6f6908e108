/*
 * Unit-level checks of the map and utility rules. They cover the layered geohash pin tree
 * (per-layer pins, counts, colours, zoom visibility, topic filter and read counts), grid placement
 * of ranked actors, message nodes, GPS smoothing, sorters, inbox lifespan, text helpers, geohash
 * neighbours, distance helpers, texture resampling and two small components. Work that touches the
 * engine runs inside EngineLoop.Run, and a new HostSession is created where the managers must
 * exist. TreeWith builds a default tree and feeds it messages, and Label and Shown read a pin's
 * count text and active flag. Actor, DrawnCell and Home set up and measure placement in the
 * TransformManager grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using chat.api;
using chat.controller;
using chat.entity;
using chat.host;
using chat.manager;
using chat.utils;
using com.draconianmarshmallows.geofire;
using Mapbox.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace chat.tests
{
    public class RulesTests
    {
        // Two cells of precision 8 under one cell of precision 7, near 42.2738, -71.8098.
        private const string NoFilter = TopicManager.NO_FILTER;
        private const string cellA = "drsbmztw";
        private const string cellB = "drsbmztx";
        private static readonly GPSPoint pointA = new GPSPoint(42.27383, -71.809798);
        private static readonly GPSPoint pointB = new GPSPoint(42.27385, -71.80960);

        /// <summary>
        /// Minimal bundle with a fixed location. created and votes feed the sorter tests, and topic
        /// feeds the filter tests.
        /// </summary>
        private static MessageBundle Bundle(string id, long created = 0, long votes = 0, string topic = NoFilter)
        {
            return new MessageBundle(new ChatMessageLocationContent("body", "user", created, votes), id, new GeoLocation(42.27, -71.81), topic);
        }

        private static GeohashTree TreeWith(params (string cell, GPSPoint point, string topic, string id)[] messages)
        {
            // The HostSession is created before the tree is built. Building and adding run on the
            // engine loop because they create game objects.
            new HostSession();
            GeohashTree tree = null;
            EngineLoop.Run(() =>
            {
                tree = GeohashTree.BuildDefaultGeoHashLayeredTree();
                foreach (var m in messages)
                {
                    // Each tuple gives cell, point, topic and id, and the bundle carries the same
                    // topic as the add call.
                    tree.AddMessage(m.cell, m.point, m.topic, Bundle(m.id, topic: m.topic));
                }
            });
            return tree;
        }

        private static string Label(GeohashTree tree, string geohash)
        {
            // Reads the child TextMeshPro named count, inactive children included; Single fails
            // unless exactly one such child exists.
            return tree.geoHashToPin[geohash].GetComponentsInChildren<TextMeshPro>(true).Single(t => t.gameObject.name == "count").text;
        }

        private static bool Shown(GeohashTree tree, string geohash)
        {
            // activeSelf checks only the pin's own flag, not whether its parents are active.
            return tree.geoHashToPin[geohash].gameObject.activeSelf;
        }

        [Fact]
        public void AddMessageUnderANewCellMakesOnePinOnEachOfTheFiveLayers()
        {
            GeohashTree tree = TreeWith((cellA, pointA, NoFilter, "m1"));

            // Layers run from finest to coarsest, precision 8 down to 4, so one new cell makes
            // five pins.
            Assert.Equal(new List<int> { 8, 7, 6, 5, 4 }, tree.precisions);
            Assert.Equal(5, tree.geoHashToPin.Count);
            foreach (int precision in tree.precisions)
            {
                // Each layer holds only cellA's prefix at that precision, labelled with one
                // message, all new.
                string cell = cellA.Substring(0, precision);
                Assert.Equal(new[] { cell }, tree.geoHashLayeredTree[precision]);
                Assert.Equal("1 (1 new)", Label(tree, cell));
            }
        }

        [Fact]
        public void AddMessageUnderAnExistingCellCountsOnItsPinsAndSkipsADuplicateId()
        {
            // m1 and m2 share cellA at different points, and m3 is added to cellB twice. The
            // second m3 is skipped, so cellA counts 2, cellB counts 1 and the shared ancestors
            // count 3 rather than 4.
            GeohashTree tree = TreeWith(
                (cellA, pointA, NoFilter, "m1"),
                (cellA, pointB, NoFilter, "m2"),
                (cellB, pointB, NoFilter, "m3"),
                (cellB, pointB, NoFilter, "m3"));

            // Six pins in total: two at precision 8 and one shared pin on each of the four coarser
            // layers.
            Assert.Equal(6, tree.geoHashToPin.Count);
            Assert.Equal(new[] { cellA, cellB }, tree.geoHashLayeredTree[8].OrderBy(s => s));
            Assert.Equal("2 (2 new)", Label(tree, cellA));
            Assert.Equal("1 (1 new)", Label(tree, cellB));
            for (int precision = 7; precision >= 4; precision--)
            {
                Assert.Single(tree.geoHashLayeredTree[precision]);
                Assert.Equal("3 (3 new)", Label(tree, cellA.Substring(0, precision)));
            }
        }

        [Fact]
        public void AncestorColoursAreTheAverageOfTheirMessagesCellColours()
        {
            GeohashTree tree = TreeWith(
                (cellA, pointA, NoFilter, "m1"),
                (cellB, pointB, NoFilter, "m2"),
                (cellA, pointA, NoFilter, "m3"));

            // With two messages in cellA and one in cellB, each ancestor's HSV must be the
            // message-weighted mean (2a + b) / 3, and its pin colour must be that HSV converted to
            // RGB. The hue check makes sure the two cells differ, so the average is a real test.
            Vector3 a = tree.GetPinColorHSV(cellA), b = tree.GetPinColorHSV(cellB), expected = (a * 2 + b) / 3;
            Assert.NotEqual(a.x, b.x);
            for (int precision = 7; precision >= 4; precision--)
            {
                string cell = cellA.Substring(0, precision);
                Vector3 hsv = tree.GetPinColorHSV(cell);
                Assert.True((expected - hsv).magnitude < 1e-4, "HSV at precision " + precision);
                Color rgb = Color.HSVToRGB(expected.x, expected.y, expected.z), pin = tree.geoHashToPin[cell].color;
                Assert.True(Mathf.Abs(rgb.r - pin.r) + Mathf.Abs(rgb.g - pin.g) + Mathf.Abs(rgb.b - pin.b) < 1e-4, "RGB at precision " + precision);
            }
        }

        [Fact]
        public void EachZoomBandShowsOnlyItsLayerAndAllPinsHideBelowZoom12()
        {
            GeohashTree tree = TreeWith((cellA, pointA, NoFilter, "m1"));
            // Straight after building, no layer is visible at any precision.
            Assert.All(tree.precisions, p => Assert.False(Shown(tree, cellA.Substring(0, p))));

            // Each zoom is paired with the only precision expected to be shown. Zooms 12 and 14
            // show 4, zooms 15 to 18 show 5 to 8, zoom 21 stays at 8, and zoom 11 shows none,
            // since precision 0 matches no layer. Zoom 13 comes last so the pins must reappear
            // after being hidden.
            var bands = new (float zoom, int precision)[] { (12, 4), (14, 4), (15, 5), (16, 6), (17, 7), (18, 8), (21, 8), (11, 0), (13, 4) };
            foreach (var band in bands)
            {
                EngineLoop.Run(() => tree.UpdatePrecisionLayerVisibility(band.zoom));
                foreach (int p in tree.precisions)
                {
                    Assert.True(Shown(tree, cellA.Substring(0, p)) == (p == band.precision), "zoom " + band.zoom + ", precision " + p);
                }
            }
        }

        [Fact]
        public void APinAddedAfterZoomingIsShownOnlyOnTheShownLayer()
        {
            GeohashTree tree = TreeWith((cellA, pointA, NoFilter, "m1"));
            EngineLoop.Run(() => tree.UpdatePrecisionLayerVisibility(17));

            // newCell differs from cellA from the seventh character on, so its precision-8 and
            // precision-7 pins are new while drsbmz already exists. At zoom 17 only the new
            // precision-7 pin may show.
            const string newCell = "drsbmzz0";
            EngineLoop.Run(() => tree.AddMessage(newCell, pointB, NoFilter, Bundle("m2")));
            Assert.True(Shown(tree, "drsbmzz"));
            Assert.False(Shown(tree, newCell));
            Assert.False(Shown(tree, "drsbmz"));
        }

        [Fact]
        public void ApplyFilterHidesThePinsOfTheShownLayerThatHoldNoMessageOfTheTopic()
        {
            GeohashTree tree = TreeWith((cellA, pointA, "pizza", "m1"), (cellB, pointB, "tacos", "m2"));
            // Before any zoom update no layer is shown, so the filter shows nothing.
            tree.ApplyFilter("pizza");
            Assert.False(Shown(tree, cellA));
            // At zoom 18 the precision-8 layer is shown. The pizza filter then keeps cellA, hides
            // cellB and leaves the coarser layers hidden.
            EngineLoop.Run(() => tree.UpdatePrecisionLayerVisibility(18));

            EngineLoop.Run(() => tree.ApplyFilter("pizza"));
            Assert.True(Shown(tree, cellA));
            Assert.False(Shown(tree, cellB));
            Assert.False(Shown(tree, cellA.Substring(0, 7)));

            // NO_FILTER brings back every pin of the shown layer.
            EngineLoop.Run(() => tree.ApplyFilter(NoFilter));
            Assert.True(Shown(tree, cellA));
            Assert.True(Shown(tree, cellB));
        }

        [Fact]
        public void ReadingACellReducesTheNewCountOfItsAncestorsAndDescendants()
        {
            GeohashTree tree = TreeWith((cellA, pointA, NoFilter, "m1"), (cellB, pointB, NoFilter, "m2"));

            // Reducing cellA drops its new count to zero, so the label loses its "(n new)" part.
            // cellB is untouched, and each ancestor loses one new message while keeping its total
            // of 2.
            EngineLoop.Run(() => tree.ReduceNotificationCount(cellA, 0, 1));
            Assert.Equal("1", Label(tree, cellA));
            Assert.Equal("1 (1 new)", Label(tree, cellB));
            for (int precision = 7; precision >= 4; precision--)
            {
                Assert.Equal("2 (1 new)", Label(tree, cellA.Substring(0, precision)));
            }

            // Called on the precision-6 ancestor, the reduction also reaches cellB below it, so no
            // pin keeps new messages while all totals stay the same.
            EngineLoop.Run(() => tree.ReduceNotificationCount(cellA.Substring(0, 6), 2, 1));
            Assert.Equal("1", Label(tree, cellA));
            Assert.Equal("1", Label(tree, cellB));
            for (int precision = 7; precision >= 4; precision--)
            {
                Assert.Equal("2", Label(tree, cellA.Substring(0, precision)));
            }
        }

        private static TransformConvertorController Actor(string id, GPSPoint location, int rank)
        {
            TransformConvertorController actor = null;
            // Adds the controller to a fresh game object with the given location, id and rank, on
            // the engine loop.
            EngineLoop.Run(() => actor = TransformConvertorController.AddComponent(new GameObject(id), location, id, rank));
            return actor;
        }

        private static MessageNodeIndex DrawnCell(TransformConvertorController actor)
        {
            // One engine step lets placement run. The object's world position is then mapped back
            // to GPS and to its grid cell of TransformManager.cellLength.
            EngineLoop.Step();
            return ChatUtils.UnityToIndex(ChatManagers.Instance.WorldToGpsPoint(actor.transform.position), TransformManager.cellLength);
        }

        private static int Chebyshev(MessageNodeIndex a, MessageNodeIndex b)
        {
            // Grid ring distance is the larger of the x and y offsets, so all eight neighbours of
            // a cell are at distance 1.
            return Math.Max(Math.Abs(a.x - b.x), Math.Abs(a.y - b.y));
        }

        // A fresh app, and the grid cell at pointA with its centre.
        private static (MessageNodeIndex, GPSPoint) Home()
        {
            new HostSession();
            // Actors are placed at the centre of pointA's cell, which lies inside home.
            MessageNodeIndex home = ChatUtils.UnityToIndex(pointA, TransformManager.cellLength);
            Vector2d centre = ChatUtils.IndexToCenteredGPSPoint(home, TransformManager.cellLength);
            return (home, new GPSPoint(centre.x, centre.y));
        }

        [Fact]
        public void TheKthRingHas8kDistinctCellsAtChebyshevDistanceK()
        {
            // Ring k is the border of a (2k+1)-wide square: (2k+1)^2 - (2k-1)^2 = 8k, giving 8, 16
            // and 24 cells for k = 1 to 3. Each cell must be distinct and exactly k away.
            var origin = new MessageNodeIndex(3, -2);
            for (int k = 1; k <= 3; k++)
            {
                List<MessageNodeIndex> cells = TransformManager.GetKthRing(origin, k).items;
                Assert.Equal(8 * k, cells.Count);
                Assert.Equal(8 * k, cells.Distinct().Count());
                Assert.All(cells, cell => Assert.Equal(k, Chebyshev(origin, cell)));
            }
        }

        [Fact]
        public void AFreeCellIsTakenAndALowerRankIsMovedToTheNearestRing()
        {
            var (home, centre) = Home();
            // The pin outranks the photo for the centre cell, so the photo is pushed one ring out.
            var pin = Actor("pin", centre, TransformManager.pinRank);
            var photo = Actor("photo", centre, TransformManager.photoRank);

            Assert.Equal(home, DrawnCell(pin));
            Assert.Equal(1, Chebyshev(home, DrawnCell(photo)));
        }

        [Fact]
        public void AnEqualRankKicksTheOccupantOutToARingCell()
        {
            var (home, centre) = Home();
            var first = Actor("first", centre, TransformManager.pinRank);
            // With equal ranks the newcomer takes the cell, and the earlier occupant is pushed to
            // ring 1.
            var second = Actor("second", centre, TransformManager.pinRank);

            Assert.Equal(home, DrawnCell(second));
            Assert.Equal(1, Chebyshev(home, DrawnCell(first)));
        }

        [Fact]
        public void RemoveFreesTheCell()
        {
            var (home, centre) = Home();
            var pin = Actor("pin", centre, TransformManager.pinRank);
            // Removing the pin frees home, so even the lower-ranked photo gets it.
            EngineLoop.Run(() => ChatManagers.Instance.transformManager.Remove(pin));
            var photo = Actor("photo", centre, TransformManager.photoRank);

            Assert.Equal(home, DrawnCell(photo));
        }

        [Fact]
        public void MessageNodeKeepsCentresAndCountsPerTopicAndForAll()
        {
            // Points (10,20) and (12,22) fall under topic a and (17,27) under topic b. a's centre
            // is their mean (11,21), the all-topics centre is the mean of all three (13,23), and
            // b's centre is its single point.
            var node = new MessageNode("a", new GPSPoint(10, 20), Bundle("m1"));
            node.AddMessagePoint("a", new GPSPoint(12, 22), Bundle("m2"));
            node.AddMessagePoint("b", new GPSPoint(17, 27), Bundle("m3"));

            Assert.Equal(11, node.GetCenter("a").latitude, 9);
            Assert.Equal(21, node.GetCenter("a").longitude, 9);
            Assert.Equal(13, node.GetCenter(NoFilter).latitude, 9);
            Assert.Equal(23, node.GetCenter(NoFilter).longitude, 9);
            Assert.Equal(17, node.GetCenter("b").latitude, 9);
            Assert.Equal(2, node.GetCount("a"));
            Assert.Equal(3, node.GetCount(NoFilter));
            Assert.Equal(new[] { "m3" }, node.GetMessageIds("b").Select(m => m.messageId));
            Assert.Equal(3, node.GetMessageIds(NoFilter).Count);
            Assert.True(node.ContainsMessagesOfTag(NoFilter));
            Assert.False(node.ContainsMessagesOfTag("c"));
        }

        [Fact]
        public void GPSSmootherGivesTheMedianOfTheLastFiveAndResetsAfterA120SecondGap()
        {
            var smoother = new GPSSmoother();
            long t = 1_600_000_000_000;
            // Five readings one second apart: the median of 10, 50, 20, 40 and 30 is 30, and -30
            // for longitude.
            foreach (double v in new double[] { 10, 50, 20, 40, 30 })
            {
                smoother.AddGPSPoint(new GPSPoint(v, -v), t += 1000);
            }
            Assert.Equal(30, smoother.GetMedianGPS().latitude);
            Assert.Equal(-30, smoother.GetMedianGPS().longitude);

            // Just under 120 s later the window holds 50, 20, 40, 30 and 45, whose median is 40.
            smoother.AddGPSPoint(new GPSPoint(45, -45), t += 119_999); // replaces the oldest, 10
            Assert.Equal(40, smoother.GetMedianGPS().latitude);

            // A gap of exactly 120 s resets the window, so the single new reading is the median.
            smoother.AddGPSPoint(new GPSPoint(70, -70), t += 120_000);
            Assert.Equal(70, smoother.GetMedianGPS().latitude);
            Assert.Equal(-70, smoother.GetMedianGPS().longitude);
        }

        [Fact]
        public void SortersPutNewestMostVotedAndMostUnreadFirst()
        {
            // Created 100/200/300, votes 9/1/5 and unread 2/7/0 give three different orders, so
            // each sorter is checked on its own key, largest first.
            var old = Bundle("old", created: 100, votes: 9);
            var mid = Bundle("mid", created: 200, votes: 1);
            var recent = Bundle("recent", created: 300, votes: 5);
            old.unreadCommentCount = 2;
            mid.unreadCommentCount = 7;
            recent.unreadCommentCount = 0;
            var list = new List<MessageBundle> { mid, old, recent };

            list.Sort(new SortByNewest());
            Assert.Equal(new[] { "recent", "mid", "old" }, list.Select(m => m.messageId));
            list.Sort(new SortByPopular());
            Assert.Equal(new[] { "old", "recent", "mid" }, list.Select(m => m.messageId));
            list.Sort(new SortByUnreadCommentCount());
            Assert.Equal(new[] { "mid", "old", "recent" }, list.Select(m => m.messageId));
        }

        [Fact]
        public void AnInboxEntryIsActiveWithinTheConfiguredLifespan()
        {
            var app = new HostSession();
            // The lifespan is read only after a complete email sign-up, verification and login.
            foreach (string command in new[] { "tap TutorialController.Next", "tap WelcomeSignUpController.SignUpWithEmail",
                "type EmailSignUpController.inputEmailField rules@example.com", "type EmailSignUpController.inputPasswordField secret123",
                "tap EmailSignUpController.SignUp", "verify rules@example.com", "tap EmailSignUpController.Login" })
            {
                app.Execute(command);
            }
            // 24 hours in milliseconds: 24 * 3600 * 1000 = 86,400,000.
            Assert.Equal(24L * 3600 * 1000, ChatManagers.Instance.chatSettingsManager.GetMessageLifespan());

            long now = TimeUtils.GetTimestampinMS();
            // An entry 23 h old is active and one 25 h old is not, on either side of the 24 h
            // lifespan.
            Assert.True(new InboxEntry(now - 23 * 3600 * 1000L).IsMessageActive());
            Assert.False(new InboxEntry(now - 25 * 3600 * 1000L).IsMessageActive());
        }

        [Fact]
        public void ExtractTopicTakesTheFirstHashtagWordLowerCased()
        {
            // The topic is the first hashtag's word, lowercased. A bare # or no hashtag at all
            // gives an empty string.
            Assert.Equal("wpi", ChatUtils.ExtractTopic("go #WPI rocks"));
            Assert.Equal("pizza", ChatUtils.ExtractTopic("lunch #Pizza"));
            Assert.Equal("x", ChatUtils.ExtractTopic("a #x #y"));
            Assert.Equal("", ChatUtils.ExtractTopic("# alone"));
            Assert.Equal("", ChatUtils.ExtractTopic("no topic"));
        }

        [Fact]
        public void AddTopicHighlightColoursOnlyTheFirstTopic()
        {
            // Only the first hashtag is wrapped in a blue colour tag; later tags, plain text and
            // the empty string are returned unchanged.
            Assert.Equal("go <color=#0000ffff>#wpi</color> now #x", ChatUtils.AddTopicHighlightToMessage("go #wpi now #x"));
            Assert.Equal("go <color=#0000ffff>#wpi</color>", ChatUtils.AddTopicHighlightToMessage("go #wpi"));
            Assert.Equal("plain text", ChatUtils.AddTopicHighlightToMessage("plain text"));
            Assert.Equal("", ChatUtils.AddTopicHighlightToMessage(""));
        }

        [Fact]
        public void SmallTextHelpersFollowTheirRules()
        {
            // GetInitials takes the first letters of at most two words, keeping their case. A
            // whitespace-only body is invalid. CountVotes sums the values, 1 + 1 - 1 = 1, and
            // gives 0 for an empty map.
            Assert.Equal("hello world-100", ChatUtils.CleanTopic("Hello World-1.$"));
            Assert.Equal("AB", ChatUtils.GetInitials("Ada Byron King"));
            Assert.Equal("a", ChatUtils.GetInitials("ada"));
            Assert.Equal("", ChatUtils.GetInitials(""));
            Assert.True(ChatUtils.IsMessageBodyValid(" hi "));
            Assert.False(ChatUtils.IsMessageBodyValid("   "));
            Assert.False(ChatUtils.IsMessageBodyValid(""));
            Assert.Equal(1, ChatUtils.CountVotes(new Dictionary<string, int> { { "a", 1 }, { "b", 1 }, { "c", -1 } }));
            Assert.Equal(0, ChatUtils.CountVotes(new Dictionary<string, int>()));
        }

        [Fact]
        public void CensorMasksListedWordsWholeAndKeepsTheRest()
        {
            // Listed words are replaced whole by symbols of the same length, four and six
            // characters here, and unlisted text is kept. Null input throws.
            Assert.Matches(@"^[@!#$%^&*]{4}, the [@!#$%^&*]{6} shell$", Censor.CensorText("Damn, the shitty shell"));
            Assert.Equal("hello there", Censor.CensorText("hello there"));
            Assert.Throws<ArgumentNullException>(() => Censor.CensorText(null));
        }

        [Fact]
        public void GetTopKWordsCountsAndKeepsTheKMostFrequent()
        {
            // Counts are a 3, b 2 and c 1, so the top two are a and b. numUniqueUsers counts the
            // distinct entries, 3. With k above the number of distinct words, all of them are
            // returned.
            var result = Counter.GetTopKWords(new List<string> { "a", "b", "a", "c", "a", "b" }, 2);
            Assert.Equal(new Dictionary<string, int> { { "a", 3 }, { "b", 2 } }, result.topKDict);
            Assert.Equal(3, result.numUniqueUsers);
            Assert.Equal(3, Counter.GetTopKWords(new List<string> { "a", "b", "c" }, 10).topKDict.Count);
        }

        [Fact]
        public void GetAdjacentStepsOneCellAndStepsTheParentAtItsBorder()
        {
            // The hash and the direction are matched case-insensitively. Crossing the edge of a
            // cell's parent also steps the parent, as the dr5r and drt2z cases show. An unknown
            // direction throws.
            Assert.Equal("drt3p0", GeohashNeighbors.GetAdjacent("drt2zp", "n"));
            Assert.Equal("drt2zn", GeohashNeighbors.GetAdjacent("drt2zp", "s"));
            Assert.Equal("drt2zr", GeohashNeighbors.GetAdjacent("drt2zp", "e"));
            Assert.Equal("drt2yz", GeohashNeighbors.GetAdjacent("DRT2ZP", "W"));
            Assert.Equal("dr72", GeohashNeighbors.GetAdjacent("dr5r", "n"));
            Assert.Equal("drt8b", GeohashNeighbors.GetAdjacent("drt2z", "e"));
            Assert.Throws<ArgumentException>(() => GeohashNeighbors.GetAdjacent("drt2", "x"));
        }

        [Fact]
        public void NeighbourBlocksHave9And25DistinctCells()
        {
            // The 3x3 block has 9 distinct cells and the 5x5 block has 25, and the 5x5 result
            // holds every 3x3 entry under the same key.
            Dictionary<string, string> small = GeohashNeighbors.GetNeighbours("dr5ru");
            Assert.Equal(9, small.Values.Distinct().Count());
            Assert.Equal("dr72h", small["n"]);
            Assert.Equal("dr72j", small["ne"]);
            Dictionary<string, string> big = GeohashNeighbors.GetNeighboursBigger("dr5ru");
            Assert.Equal(25, big.Values.Distinct().Count());
            Assert.All(small, entry => Assert.Equal(entry.Value, big[entry.Key]));
        }

        [Fact]
        public void TheTopicPrefixIsTheSixCharacterGeohash()
        {
            // The topic prefix equals cellA's first six characters, since the location is pointA.
            Assert.Equal("drsbmz", GeohashNeighbors.GetGeoHashTopicPrefix(new GeoLocation(42.27383, -71.809798)));
        }

        [Fact]
        public void FastDistanceMeasuresMetresAndBothFormsAgree()
        {
            // One degree of latitude at the equator is about 111,319 m, and one degree of
            // longitude at 60° is half that because cos 60° = 0.5. The GPSPoint and Vector2d
            // overloads must give exactly the same value.
            Assert.InRange(GPSHelpers.FastDistance(new GPSPoint(0, 10), new GPSPoint(1, 10)), 111319, 111320);
            Assert.InRange(GPSHelpers.FastDistance(new GPSPoint(60, 10), new GPSPoint(60, 11)), 55659, 55660);
            Assert.Equal(GPSHelpers.FastDistance(pointA, pointB), GPSHelpers.FastDistance(new Vector2d(pointA.latitude, pointA.longitude), new Vector2d(pointB.latitude, pointB.longitude)));
        }

        [Fact]
        public void RandomGeoPointsStayWithinTheirRadius()
        {
            EngineLoop.Reset();
            double farthest = 0, farthestEastOrWest = 0;
            for (int i = 0; i < 300; i++)
            {
                // 300 random points within 100 m of pointA must all stay within 101.5 m, while the
                // farthest reaches at least 90 m, both overall and east-west alone.
                GPSPoint point = GPSHelpers.GenerateRandomGeoPoint(pointA, 100);
                farthest = Math.Max(farthest, GPSHelpers.FastDistance(pointA, point));
                farthestEastOrWest = Math.Max(farthestEastOrWest, GPSHelpers.FastDistance(pointA, new GPSPoint(pointA.latitude, point.longitude)));
            }
            Assert.InRange(farthest, 90, 101.5);
            Assert.InRange(farthestEastOrWest, 90, 101.5);
        }

        [Fact]
        public void CalculateDestinationMovesTheDistanceOnTheBearing()
        {
            // 1000 m at bearing 0 moves latitude by 1000 / 111319.49 degrees and leaves longitude
            // unchanged. Bearing π/2 heads east about 1000 m, and zero distance stays in place.
            GPSPoint north = GPSHelpers.CalculateDestination(pointA, new GPSHelpers.DisplacementVector(1000, 0));
            Assert.InRange(north.latitude - pointA.latitude, 1000 / 111319.49 - 1e-5, 1000 / 111319.49 + 1e-5);
            Assert.InRange(north.longitude - pointA.longitude, -1e-5, 1e-5);
            GPSPoint east = GPSHelpers.CalculateDestination(pointA, new GPSHelpers.DisplacementVector(1000, Math.PI / 2));
            Assert.True(east.longitude > pointA.longitude);
            Assert.InRange(GPSHelpers.FastDistance(pointA, east), 998, 1002);
            Assert.InRange(GPSHelpers.FastDistance(pointA, GPSHelpers.CalculateDestination(pointA, new GPSHelpers.DisplacementVector(0, 0))), 0, 0.05);
        }

        [Fact]
        public void ClampPullsAnOutsidePointBackToTheCircleAndKeepsAnInsideOne()
        {
            // A point 200 m north, clamped to a 50 m circle, lands about 50 m out on the same
            // meridian. A point 40 m out is returned as the very same object.
            var outside = new GPSPoint(pointA.latitude + 200 / 111319.49, pointA.longitude);
            GPSPoint clamped = GPSHelpers.ClampGeoPointWithinCircle(outside, pointA, 50);
            Assert.InRange(GPSHelpers.FastDistance(pointA, clamped), 49.9, 50.1);
            Assert.Equal(pointA.longitude, clamped.longitude, 9);
            var inside = new GPSPoint(pointA.latitude + 40 / 111319.49, pointA.longitude);
            Assert.Same(inside, GPSHelpers.ClampGeoPointWithinCircle(inside, pointA, 50));
        }

        [Theory]
        [InlineData(3725, "1 h")]
        [InlineData(125, "2 m")]
        [InlineData(5, "5 s")]
        public void TimestampsShowTheLargestWholeUnitPassed(int secondsAgo, string expected)
        {
            // 3725 s is 1 h 2 m 5 s and shows as 1 h; 125 s shows as 2 m; anything under a minute
            // shows in seconds.
            Assert.Equal(expected, TimeUtils.TimestampToFormattedString(TimeUtils.GetTimestampinMS() - secondsAgo * 1000L));
        }

        [Fact]
        public void SkinsFallBackToBasicMaleAndDescribeKnownSkins()
        {
            // An unknown name falls back to BASICMALE for the skin, but asking for its description
            // throws KeyNotFoundException.
            Assert.Equal(SkinConstants.BEAR, SkinConstants.GetPlayerSkin("Bear"));
            Assert.Equal(SkinConstants.BASICMALE, SkinConstants.GetPlayerSkin("RemovedSkin"));
            Assert.Equal("Peanut Butter Jelly Time", SkinConstants.GetSkinDescription(SkinConstants.BANANA));
            Assert.Equal("Elf Princess", SkinConstants.GetSkinDescription("ElfPrincess"));
            Assert.Throws<KeyNotFoundException>(() => SkinConstants.GetSkinDescription("RemovedSkin"));
        }

        private static readonly Color32 red = new Color32(255, 0, 0, 255);
        private static readonly Color32 green = new Color32(0, 255, 0, 255);

        private static Texture2D Texture(int width, int height, Func<int, int, Color32> pixel)
        {
            // Pixels are indexed x + y * width, with row 0 at the bottom as Unity stores them.
            var pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    pixels[x + y * width] = pixel(x, y);
            var texture = new Texture2D(width, height);
            texture.SetPixels32(pixels);
            return texture;
        }

        // The texture's rows from the bottom, one letter a pixel: R red, G green, B blue.
        private static string Rows(Texture2D texture)
        {
            Color32[] c = texture.GetPixels32();
            // A pixel that is not full red, green or blue shows as ?, so an unexpected colour
            // fails the comparison.
            return string.Join("/", Enumerable.Range(0, texture.height).Select(y => new string(Enumerable.Range(0, texture.width)
                .Select(x => c[x + y * texture.width]).Select(p => p.r == 255 ? 'R' : p.g == 255 ? 'G' : p.b == 255 ? 'B' : '?').ToArray())));
        }

        [Fact]
        public void ResampleAndCropFillsTheTargetWithTheSourceCentre()
        {
            // An 8x4 source with green columns 2 to 5, cropped to 2x2, keeps only the central 4x4,
            // which is all green. The 4x8 source with green middle rows works the same way
            // vertically.
            Assert.Equal("GG/GG", Rows(Texture(8, 4, (x, y) => x >= 2 && x < 6 ? green : red).ResampleAndCrop(2, 2)));
            Assert.Equal("GG/GG", Rows(Texture(4, 8, (x, y) => y >= 2 && y < 6 ? green : red).ResampleAndCrop(2, 2)));

            // Upscaled 2x, a pixel halfway between a black and a red column is half red.
            Texture2D stripes = Texture(2, 2, (x, y) => x == 0 ? new Color32(0, 0, 0, 255) : new Color32(200, 0, 0, 255));
            // Index 1 is x = 1 on the bottom row of the 4x4 result, halfway between the black (0)
            // and red (200) columns, so its red is 100.
            Assert.Equal(100, stripes.ResampleAndCrop(4, 4).GetPixels32()[1].r);
        }

        [Fact]
        public void ResampleAndLetterboxFitsTheSourceAndFillsTheBandsWithTheBackground()
        {
            // A 4x2 source fits 4 wide and 2 tall, leaving a blue row above and below. A 2x4
            // source leaves blue columns on the left and right.
            Assert.Equal("BBBB/GGGG/GGGG/BBBB", Rows(Texture(4, 2, (x, y) => green).ResampleAndLetterbox(4, 4, Color.blue)));
            Assert.Equal("BGGB/BGGB/BGGB/BGGB", Rows(Texture(2, 4, (x, y) => green).ResampleAndLetterbox(4, 4, Color.blue)));
            // A sample position between -1 and 0 lies in the band, not on the first row or column.
            Assert.StartsWith("BBBB/", Rows(Texture(3, 2, (x, y) => green).ResampleAndLetterbox(4, 4, Color.blue)));
            // A 2x3 source fitted into 4x4 must leave the first column blue in every row.
            Assert.All(Rows(Texture(2, 3, (x, y) => green).ResampleAndLetterbox(4, 4, Color.blue)).Split('/'), row => Assert.Equal('B', row[0]));
        }

        [Fact]
        public void UIBuilderMakesAScaledCanvasWithAPanelOfTwoImages()
        {
            EngineLoop.Reset();
            EngineLoop.Run(() => new GameObject("ui").AddComponent<UIBuilder>());

            // UIBuilder must make a Canvas scaled with screen size against 1440x2560 and matching
            // height. It holds one vertical-layout panel with two images, the first 250 high.
            Canvas canvas = UnityEngine.Object.FindObjectOfType<Canvas>();
            CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
            Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, scaler.uiScaleMode);
            Assert.Equal(1f, scaler.matchWidthOrHeight);
            Assert.Equal(new Vector2(1440, 2560), scaler.referenceResolution);
            Assert.Equal(1, canvas.transform.childCount);
            Transform panel = canvas.transform.GetChild(0);
            Assert.NotNull(panel.GetComponent<VerticalLayoutGroup>());
            Assert.Equal(2, panel.childCount);
            Assert.NotNull(panel.GetChild(0).GetComponent<Image>());
            Assert.NotNull(panel.GetChild(1).GetComponent<Image>());
            Assert.Equal(250f, panel.GetChild(0).GetComponent<LayoutElement>().preferredHeight);
        }

        [Fact]
        public void ShadowFaceCameraTakesTheLightsYaw()
        {
            EngineLoop.Reset();
            GameObject shadow = null;
            EngineLoop.Run(() =>
            {
                // The light's yaw is 40. After one step the shadow must keep only that yaw, with
                // its own pitch of 10 and roll of 20 set to 0.
                new GameObject("light").AddComponent<Light>().transform.eulerAngles = new Vector3(50, 40, 0);
                shadow = new GameObject("shadow");
                shadow.transform.eulerAngles = new Vector3(10, 0, 20);
                shadow.AddComponent<ShadowFaceCamera>();
            });
            EngineLoop.Step();

            Assert.Equal(40f, shadow.transform.eulerAngles.y, 3);
            Assert.Equal(0f, shadow.transform.eulerAngles.x, 3);
            Assert.Equal(0f, shadow.transform.eulerAngles.z, 3);
        }
    }
}
