/*
 * Drives a HostSession through text commands (tap, type, submit, db, screen, back, wait). It
 * checks posting and downloading photos, comments, votes, following and the inbox, asserting
 * against the rendered screen text and against database contents read through Steps.Db. Entry
 * formats a db command that writes one located message or photo record. ThreadWith signs in on the
 * map, seeds a user and those records, zooms in and opens the thread of the pin at Pin. Most tests
 * then act on list item 0 or 1 of that thread, and Day gives the key of today's photo-quota
 * bucket.
 */
using System.IO;
using chat.host;
using chat.manager;
using chat.utils;
using com.draconianmarshmallows.geofire.core;
using Firebase.Storage;
using UnityEngine;
using Xunit;

namespace chat.tests
{
    public class PhotoCommentVoteInboxTests
    {
        /// <summary>
        /// Precision-8 geohash of the seeded latitude and Steps.Lon; ThreadWith taps the pin of
        /// this cell to open the thread.
        /// </summary>
        private static readonly string Pin = new GeoHash(42.27405, Steps.Lon, 8).getGeoHashString();

        /// <summary>
        /// Builds a db command that writes collection/id with a geohash field, a fixed location and
        /// a content object holding body, author, created and zero votes. When created is left at
        /// 0, the created field becomes the Firebase server-timestamp placeholder object instead of
        /// a number. Doubled braces in the format string are literal braces.
        /// </summary>
        private static string Entry(string collection, string id, string body, long created = 0)
        {
            return string.Format("db {0}/{1} {{\"g\":\"x\",\"l\":[42.27405,-71.808],\"content\":{{\"body\":\"{2}\",\"userId\":\"bob\",\"created\":{3},\"votes\":0}}}}",
                collection, id, body, created == 0 ? "{\".sv\":\"timestamp\"}" : created.ToString());
        }

        private static HostSession ThreadWith(params string[] entries)
        {
            // The user and all entries are written first, then the map is zoomed to 18 and the pin
            // is tapped, so the opened thread lists the seeded records.
            var app = Steps.OnMap();
            Steps.Run(app, Steps.User("bob", "Bob", 42.2741, Steps.Lon) + "\n" + string.Join("\n", entries));
            app.Execute("zoom 18");
            app.Execute("tap PinController.ShowThread " + Pin);
            return app;
        }

        private static string Day()
        {
            // Key of today's bucket under photo_quota/<user>/, so a test can read the ids counted
            // against today's limit.
            return TimeUtils.GetDayTimestamp().ToString();
        }

        [Fact]
        public void PostedPhotoIsUploadedCountedAndShownUntilTheDailyQuotaIsUsed()
        {
            // The session is built by hand so that the quota limit of 1 is in config before
            // signing in on the map.
            var app = new HostSession();
            app.Execute("db config/photoQuotaLimit 1");
            Steps.OnMap(app: app);
            app.Execute("tap UIManager.ShowPostPhotoPanel Photos/Pizza_Photo_1");
            // Before any post the quota line reads 0 of the configured 1.
            Assert.Contains("quotaText: \"0 of 1 photos posted today\"", app.Execute("screen"));
            app.Execute("type PostPhotoController.captionField #food pizza");
            app.Execute("tap PostPhotoController.PostPhoto");
            string photos = Steps.Db("geo_photos");
            // geo_photos comes back as JSON text; skipping the opening brace and quote, the next
            // 36 characters are the first key, which is the new photo's id.
            string id = photos.Substring(2, 36);
            Assert.Contains("\"body\":\"#food pizza\"", photos);
            Assert.Contains(id, Steps.Db("photo_quota/" + Steps.Me() + "/" + Day()));
            byte[] stored = null;
            // The upload is read back from Firebase Storage at photos/<id>, capped at 256 KiB,
            // inside the engine loop so the async result can complete.
            EngineLoop.Run(() => stored = FirebaseStorage.DefaultInstance.RootReference.Child("photos/" + id).GetBytesAsync(256 * 1024).Result);
            Assert.NotEmpty(stored);

            // Opens the thread of the user's own cell, where the photo was posted, rather than the
            // cell at Pin.
            app.Execute("tap PinController.ShowThread " + new GeoHash(Steps.Lat, Steps.Lon, 8).getGeoHashString());
            app.Execute("tap MessageThreadController.ShowPhotoMessagesPanel");
            Assert.Contains("[PhotoThreadController]", app.Execute("screen"));
            Assert.Contains("image photo 64x48", app.Execute("screen"));
            app.Execute("tap MessageOSA.Upvote 0");
            // Upvoting item 0 in the photo panel writes a total of 1 into the photo record itself.
            Assert.Contains("\"votes\":1", Steps.Db("geo_photos/" + id));
            app.Execute("tap MessageOSA.ZoomPhoto 0");
            Assert.Contains("[ZoomPanelController]\n  image photoImage 64x48", app.Execute("screen"));

            // A second post on the same day goes past the limit of 1, so it is refused with the
            // quota message.
            app.Execute("tap UIManager.ShowPostPhotoPanel Photos/Test_Picture_1");
            app.Execute("tap PostPhotoController.PostPhoto");
            Assert.Contains("You have posted all of today's photos.", app.Execute("screen"));
        }

        [Fact]
        public void ACameraSizedPhotoIsPostedSmallEnoughToBeDownloadedAgain()
        {
            // A fixed seed gives repeatable noise; a 1200x900 noisy JPEG at quality 100 is
            // camera-sized and compresses poorly.
            var random = new System.Random(1);
            var noise = new Color32[1200 * 900];
            for (int i = 0; i < noise.Length; i++)
            {
                noise[i] = new Color32((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256), 255);
            }
            var camera = new Texture2D(1200, 900);
            camera.SetPixels32(noise);
            string file = Path.Combine(Path.GetTempPath(), "camera-" + System.Guid.NewGuid() + ".jpg");
            File.WriteAllBytes(file, camera.EncodeToJPG(100));

            var app = Steps.OnMap();
            app.Execute("tap UIManager.ShowPostPhotoPanel " + file);
            app.Execute("tap PostPhotoController.PostPhoto");
            string id = Steps.Db("geo_photos").Substring(2, 36);
            // Deleting the local copy means DownloadImageFile must fetch the image from storage
            // again; the wait gives the download time to finish.
            File.Delete(Path.Combine(Application.persistentDataPath, ChatConstants.GetPhotoStorageDir(), id));
            EngineLoop.Run(() => ChatManagers.Instance.cloudStorageManager.DownloadImageFile(id));
            app.Execute("wait 1");
            Assert.True(PhotoUtils.DoesPhotoExistLocally(id));
        }

        [Fact]
        public void AnotherDevicesPhotoIsDownloadedIntoTheOpenThread()
        {
            var app = ThreadWith(Entry("geo_messages", "m1", "hi"));
            // The bytes are put into storage before the record is written, as if by another
            // device, so the thread finds a photo to download when the record arrives.
            EngineLoop.Run(() => FirebaseStorage.DefaultInstance.RootReference.Child("photos/p1")
                .PutBytesAsync(File.ReadAllBytes(Path.Combine(EngineLoop.ResourcesRoot, "Photos/Test_Picture_2.png"))));
            app.Execute(Entry("geo_photos", "p1", "look"));
            Assert.True(PhotoUtils.DoesPhotoExistLocally("p1"));
            string screen = app.Execute("screen");
            // Matches treats the text as a regex, and Steps.Named supplies the author's
            // display-name pattern.
            Assert.Matches("item0: \"" + Steps.Named("Bob") + ": look", screen);
            Assert.Contains("image photo 64x48", screen);
        }

        [Fact]
        public void CommentsAreListedFollowedLiveAndWritten()
        {
            // One seeded comment makes the thread item read 1 comments before the panel is opened.
            var app = ThreadWith(Entry("geo_messages", "m1", "hi"),
                "db comments/m1/c1 {\"body\":\"first reply\",\"userId\":\"bob\",\"created\":5,\"location\":{\"latitude\":42.27,\"longitude\":-71.8}}");
            Assert.Contains("1 comments", app.Execute("screen"));
            app.Execute("tap MessageOSA.OpenComments 0");
            // A comment arriving while the panel is open must appear live; the screen shows its
            // first word masked by four non-letter characters.
            app.Execute("db comments/m1/c2 {\"body\":\"shit happens\",\"userId\":\"bob\",\"created\":6,\"location\":{\"latitude\":42.27,\"longitude\":-71.8}}");
            app.Execute("type MessageOSA.commentInputField count me in");
            app.Execute("submit MessageOSA.commentInputField");
            string screen = app.Execute("screen");
            // The pattern doubles backslashes twice: the C# string gives \\n to the regex, which
            // matches a literal backslash followed by n in the screen dump.
            Assert.Matches(string.Format("3 comments\\\\n  {0}: first reply\\\\n  {0}: [^a-z]{{4}} happens\\\\n  {1}: count me in", Steps.Named("Bob"), Steps.Named("Ada")), screen);
            Assert.Contains("\"body\":\"count me in\"", Steps.Db("comments/m1"));
            Assert.Contains("\"userId\":\"" + Steps.Me() + "\"", Steps.Db("comments/m1"));
        }

        [Fact]
        public void PhotoThreadFollowsVotesAndLiveCommentsListedOldestFirstWithColouredNames()
        {
            // Suffix that closes each comment with a location object and the record's final brace.
            const string place = ",\"location\":{\"latitude\":42.27,\"longitude\":-71.8}}";
            // Two stored votes plus the user's upvote make 3. The comments are keyed zz then aa
            // but must be listed by created (5, 6, then the live 7), oldest first, not by key.
            var app = ThreadWith(Entry("geo_photos", "p1", "look"), "db votes/p1 {\"bob\":1,\"carl\":1}", "db users/carl {\"displayName\":\"Carl\"}",
                "db comments/p1/zz {\"body\":\"nice\",\"userId\":\"bob\",\"created\":5" + place,
                "db comments/p1/aa {\"body\":\"later\",\"userId\":\"carl\",\"created\":6" + place);
            app.Execute("tap MessageThreadController.ShowPhotoMessagesPanel");
            app.Execute("tap MessageOSA.Upvote 0");
            app.Execute("tap MessageOSA.OpenComments 0");
            app.Execute("db comments/p1/mm {\"body\":\"live\",\"userId\":\"bob\",\"created\":7" + place);
            Assert.Matches(string.Format("3 votes \\(you \\+1\\) \\| 3 comments\\\\n  {0}: nice\\\\n  {1}: later\\\\n  {0}: live", Steps.Named("Bob"), Steps.Named("Carl")),
                app.Execute("screen"));

            // Followed here, it is followed in the thread list behind.
            app.Execute("tap MessageOSA.ToggleSubscription 0");
            app.Execute("back");
            Assert.Contains("| following", app.Execute("screen"));
        }

        [Fact]
        public void VotesAreStoredTotalledTakenBackAndFollowedLive()
        {
            var app = ThreadWith(Entry("geo_messages", "m1", "hi"));
            // The first upvote writes 1 under votes/m1/<me> and into the message total; the second
            // tap takes it back to 0 rather than deleting the entry.
            app.Execute("tap MessageOSA.Upvote 0");
            Assert.Equal("1", Steps.Db("votes/m1/" + Steps.Me()));
            Assert.Equal("1", Steps.Db("geo_messages/m1/content/votes"));
            app.Execute("tap MessageOSA.Upvote 0");
            Assert.Equal("0", Steps.Db("votes/m1/" + Steps.Me()));
            Assert.Equal("0", Steps.Db("geo_messages/m1/content/votes"));

            app.Execute("tap MessageOSA.OpenComments 0");
            // A downvote written directly by another user must reach the open panel live, making
            // the total -1.
            app.Execute("db votes/m1/bob -1");
            Assert.Contains("-1 votes", app.Execute("screen"));
        }

        [Fact]
        public void FollowingAMessageWritesItsSubscriptionAndInboxEntry()
        {
            var app = ThreadWith(Entry("geo_messages", "m1", "hi"));
            // Following stores the device token under message_subscriptions/m1 and creates an
            // inbox entry with zero unread.
            app.Execute("tap MessageOSA.ToggleSubscription 0");
            Assert.Equal("\"standin-fcm-token-1\"", Steps.Db("message_subscriptions/m1/" + Steps.Me()));
            Assert.Contains("\"unreadCommentCount\":0", Steps.Db("inbox/" + Steps.Me() + "/m1"));
            app.Execute("back");
            app.Execute("tap InboxButtonController.OpenInbox");
            Assert.Contains("| following", app.Execute("screen"));
            // Unfollowing from the inbox removes both nodes, so the subscription and the whole
            // inbox are gone.
            app.Execute("tap MessageOSA.ToggleSubscription 0");
            Assert.Null(Steps.Db("message_subscriptions/m1"));
            Assert.Null(Steps.Db("inbox/" + Steps.Me()));
            app.Execute("back");
            app.Execute("tap InboxButtonController.OpenInbox");
            Assert.DoesNotContain("item0", app.Execute("screen"));
        }

        [Fact]
        public void InboxCountsUnreadCommentsOfActiveMessagesAndListsTheMostUnreadFirst()
        {
            var app = ThreadWith(Entry("geo_messages", "m1", "one"), Entry("geo_messages", "m2", "two"));
            app.Execute("tap MessageOSA.ToggleSubscription 0");
            app.Execute("tap MessageOSA.ToggleSubscription 1");
            string inbox = "inbox/" + Steps.Me();
            // m1 gets 3 unread. The stale entry was created at time 1, far outside the lifespan,
            // so its 5 unread must not reach the badge or the list.
            app.Execute("db " + inbox + "/m1/unreadCommentCount 3");
            app.Execute("db " + inbox + "/stale {\"created\":1,\"timestampOfLastCommentWrite\":1,\"unreadCommentCount\":5}");
            app.Execute("back");
            Assert.Contains("unreadCountText: \"3\"", app.Execute("screen"));

            app.Execute("tap InboxButtonController.OpenInbox");
            string screen = app.Execute("screen");
            Assert.Contains("[InboxController]", screen);
            // m1 is listed first because it holds the most unread comments.
            Assert.Matches("item0: \"" + Steps.Named("Bob") + ": one\\\\n0 s \\| 0 votes \\| 0 comments \\(3 unread\\) \\| following", screen);
            Assert.Matches("item1: \"" + Steps.Named("Bob") + ": two", screen);
            // Opening comments from the inbox resets m1's unread count to 0, and the badge text
            // becomes empty.
            app.Execute("tap MessageOSA.OpenComments 0");
            Assert.Equal("0", Steps.Db(inbox + "/m1/unreadCommentCount"));
            app.Execute("back");
            Assert.Contains("unreadCountText: \"\"", app.Execute("screen"));
        }
    }
}
