/*
 * Connects the chat client to the Firebase Realtime Database and Firebase Cloud Messaging, placing
 * users, text messages and photos in three GeoFire collections and turning query events into calls
 * on the other chat managers. Startup runs as a chain: the constructor loads config and sets up
 * messaging, the config callback starts the version check and inbox listener,
 * ContinueWithInitAfterVersionCheck builds the collections and loads the device user, and
 * InitQueries then uses those collections. Posts made on the device are fed straight into the
 * local entered-key handlers. Votes, comments, inbox entries and push-topic subscriptions live
 * under paths from ChatConstants, and database callbacks resume on Unity's main thread.
 */
using System.Collections.Generic;
using UnityEngine;
using Firebase.Database;
using Firebase.Extensions;
using System;
using Newtonsoft.Json;
using chat.controller;
using com.draconianmarshmallows.geofire;
using System.Linq;
using chat.controller.uiPanels;
using chat.utils;
using chat.entity;

namespace chat.manager
{
    /// <summary>
    /// Keeps no static state of its own; its callbacks reach every other manager through
    /// ChatManagers.Instance.
    /// </summary>
    public class GeoFireManager
    {
        /// <summary>
        /// One GeoFire collection per kind of geo-indexed entry. They stay null until
        /// ContinueWithInitAfterVersionCheck runs, which must happen before any location write,
        /// message write or query that uses them.
        /// </summary>
        public GeoFire geofireUserCollection;
        public GeoFire geofireMessageCollection;
        public GeoFire geofirePhotoCollection;
        /// <summary>
        /// One live query per collection, created by InitQueries. The handlers attached there are
        /// how remote users, messages and photos reach the avatar and pin managers.
        /// </summary>
        GeoQuery userQuery;
        GeoQuery messageQuery;
        GeoQuery photoQuery;

        /// <summary>
        /// Wrappers around the three queries. ChangeQueryLocation moves the queries through these
        /// rather than directly, so they are null until InitQueries has run.
        /// </summary>
        QueryLimiter messageQueryLimiter;
        QueryLimiter photoQueryLimiter;
        QueryLimiter userQueryLimiter;

        /// <summary>
        /// Root of the default database. Most paths here are built from it with Child; the live
        /// listeners instead use GetReference with a formatted path string.
        /// </summary>
        private DatabaseReference root;

        /// <summary>
        /// Starts two independent asynchronous chains, the config read and the messaging dependency
        /// check. Neither is awaited, so construction returns before either finishes.
        /// </summary>
        public GeoFireManager()
        {
            root = FirebaseDatabase.DefaultInstance.RootReference;
            GetConfig();
            SetupFCM();
        }

        public void GetConfig()
        {
            Debug.Log("GetConfig");
            var configPath = root.Child(ChatConstants.CONFIG);
            // The config node must exist and have children; a missing or empty node only logs, and
            // then the version check and inbox subscription never start.
            configPath.GetValueAsync().ContinueWithOnMainThread(x =>
            {
                if (x.Result == null)
                {
                    Debug.Log("null!");
                }
                else if (!x.Result.HasChildren)
                {
                    Debug.Log("no children!");
                }
                else
                {
                    Debug.LogFormat("got config {0}", x.Result.GetRawJsonValue());
                    // The whole node's raw JSON is deserialized in one go, so the stored field
                    // names must match api.Config for values to be filled.
                    api.Config config = JsonConvert.DeserializeObject<api.Config>(x.Result.GetRawJsonValue());
                    ChatManagers.Instance.SetConfig(config);
                    ChatManagers.Instance.uiManager.GetUIController<VersionCheckerController>().CheckVersion();
                    // The inbox listener is attached only after a config has loaded successfully,
                    // and only after the version check has been started.
                    SubscribeToInbox();
                }
            });
        }

        /// <summary>
        /// Second startup step: creates the three collections and then loads the device user. It
        /// has to run before InitQueries, UpdateUserLocation, SetUserLocation and every message or
        /// photo write, because all of them dereference these fields.
        /// </summary>
        public void ContinueWithInitAfterVersionCheck()
        {
            geofireMessageCollection = new GeoFire(root.Child(ChatConstants.GetGeoMessagesPath()), new MessageLocationParser());
            geofireUserCollection = new GeoFire(root.Child(ChatConstants.GetGeoUsersPath()), new UserLocationParser());
            // Photos use the message parser, so photo entries carry the same
            // ChatMessageLocationContent as text messages; OnPhotoKeyEntered and GetMessageBundle
            // rely on that cast.
            geofirePhotoCollection = new GeoFire(root.Child(ChatConstants.GetGeoPhotosPath()), new MessageLocationParser());

            FetchDeviceUser();
        }

        /// <summary>
        /// Opens one query per collection, all centred on the same point with the same radius, and
        /// wires each to its own ready, error, entered, moved and exited handlers. Later moves of
        /// the centre go through ChangeQueryLocation, which works on the limiters created here.
        /// </summary>
        public void InitQueries(GeoLocation center)
        {
            int count = 3000;
            // The radius is the message view radius divided by 1000, so a setting of 2500 gives
            // 2.5. This one radius is used for users and photos as well, and count caps every
            // limiter at 3000.
            double limit = ChatManagers.Instance.chatSettingsManager.messageViewRadius / 1000d;
            messageQuery = geofireMessageCollection.queryAtLocation(new GeoLocation(center.latitude, center.longitude), limit);
            messageQuery.geoQueryReadyListeners += OnMessageGeoQueryReady;
            messageQuery.geoQueryErrorListeners += onMessageGeoQueryError;

            messageQuery.keyEnteredListeners += OnMessageKeyEntered;
            messageQuery.keyMovedListeners += OnMessageKeyMoved;
            messageQuery.keyExitedListeners += OnMessageKeyExited;
            messageQuery.initializeListeners();
            messageQueryLimiter = new QueryLimiter(messageQuery, count, ChatManagers.Instance.chatSettingsManager.Get_MIN_Message_QUERY_THRESHOLD());

            photoQuery = geofirePhotoCollection.queryAtLocation(new GeoLocation(center.latitude, center.longitude), limit);
            photoQuery.geoQueryReadyListeners += OnPhotoGeoQueryReady;
            photoQuery.geoQueryErrorListeners += onPhotoGeoQueryError;

            photoQuery.keyEnteredListeners += OnPhotoKeyEntered;
            photoQuery.keyMovedListeners += OnPhotoKeyMoved;
            photoQuery.keyExitedListeners += OnPhotoKeyExited;
            photoQuery.initializeListeners();
            // Messages and photos share the message threshold; only the user limiter below uses
            // the user threshold.
            photoQueryLimiter = new QueryLimiter(photoQuery, count, ChatManagers.Instance.chatSettingsManager.Get_MIN_Message_QUERY_THRESHOLD());

            userQuery = geofireUserCollection.queryAtLocation(new GeoLocation(center.latitude, center.longitude), limit);
            userQuery.geoQueryReadyListeners += OnUserGeoQueryReady;
            userQuery.geoQueryErrorListeners += onUserGeoQueryError;

            userQuery.keyEnteredListeners += OnUserKeyEntered;
            userQuery.keyMovedListeners += OnUserKeyMoved;
            userQuery.keyExitedListeners += OnUserKeyExited;
            userQuery.initializeListeners();
            userQueryLimiter = new QueryLimiter(userQuery, count, ChatManagers.Instance.chatSettingsManager.Get_MIN_USER_QUERY_THRESHOLD());
        }

        /// <summary>
        /// Writes the position and content under userId in the user collection, replacing whatever
        /// that key held; SetUserLocation makes the same call.
        /// </summary>
        public void UpdateUserLocation(string userId, GeoLocation location, chat.api.ChatUserLocationContent chatUserLocationContent)
        {
            geofireUserCollection.setLocation(userId, location, chatUserLocationContent);
        }

        /// <summary>
        /// Writes a text message under a fresh GUID with the server timestamp placeholder as its
        /// creation time. Unlike DeviceWriteNewMessage it shows nothing locally and subscribes to
        /// nothing, so the message appears only when the message query reports it.
        /// </summary>
        public void WriteNewMessage(string body, string userId, GPSPoint location)
        {
            string messageId = Guid.NewGuid().ToString();
            api.ChatMessageLocationContent chatMessageContent = new api.ChatMessageLocationContent(body, userId, ServerValue.Timestamp);
            geofireMessageCollection.setLocation(messageId, new GeoLocation(location.latitude, location.longitude), chatMessageContent);
        }

        /// <summary>
        /// Writes the message to the server and, without waiting, shows it locally and subscribes
        /// the device to its notifications. Two content objects are built because the server copy
        /// carries ServerValue.Timestamp for the server to resolve, while OnMessageKeyEntered
        /// subtracts content.created from the current time and needs a number; the local copy uses
        /// the device clock in milliseconds.
        /// </summary>
        public void DeviceWriteNewMessage(string body, string userId, GPSPoint location)
        {
            string messageId = Guid.NewGuid().ToString();

            api.ChatMessageLocationContent chatMessageContent = new api.ChatMessageLocationContent(body, userId, ServerValue.Timestamp);
            GeoLocation geoLocation = new GeoLocation(location.latitude, location.longitude, chatMessageContent);
            geofireMessageCollection.setLocation(messageId, geoLocation, chatMessageContent);

            // The same timestamp goes into the local content and into the inbox entry made by
            // SubscribeToMessageForPN, so both agree on the creation time the device saw.
            long timestamp = TimeUtils.GetTimestampinMS();
            api.ChatMessageLocationContent chatMessageContentLocal = new api.ChatMessageLocationContent(body, userId, timestamp);
            GeoLocation geoLocationLocal = new GeoLocation(location.latitude, location.longitude, chatMessageContentLocal);
            // Calling the entered handler directly gives the message an age near zero, so it
            // passes the lifespan check and reaches the pin manager at once.
            OnMessageKeyEntered(messageId, geoLocationLocal);
            SubscribeToMessageForPN(messageId, timestamp);
        }

        /// <summary>
        /// Starts the image upload with the location and content, and records the quota entry
        /// immediately. PhotoUploadedSoWriteToGeofire takes the same id, location and content and
        /// writes them to the photo collection.
        /// </summary>
        public void WriteNewPhoto(string body, string userId, GPSPoint location, byte[] photo)
        {
            string messageId = Guid.NewGuid().ToString();
            api.ChatMessageLocationContent chatMessageContent = new api.ChatMessageLocationContent(body, userId, ServerValue.Timestamp);

            //start upload of image
            ChatManagers.Instance.cloudStorageManager.UploadImage(photo, messageId, new GeoLocation(location.latitude, location.longitude), chatMessageContent);
            // The quota is counted when the upload starts, not when it completes.
            IncrementPhotoQuota(userId, messageId);
        }

        /// <summary>
        /// Device-side photo post: saves the bytes to disk under the message id, starts the upload,
        /// counts the quota on the server and in the local progress, then shows the photo pin and
        /// subscribes to notifications just as DeviceWriteNewMessage does.
        /// </summary>
        public void DeviceWriteNewPhoto(string body, string userId, GPSPoint location, byte[] photo)
        {
            string messageId = Guid.NewGuid().ToString();

            //bypass the need to wait for Firebase cloud stoarge to save photo so we save locally
            chat.utils.PhotoUtils.SavePhotoToDisk(messageId, photo);

            api.ChatMessageLocationContent chatMessageContent = new api.ChatMessageLocationContent(body, userId, ServerValue.Timestamp);
            // The location sent to the upload carries no content; the content travels beside it,
            // while the local copy below embeds content with a numeric timestamp for the age
            // check.
            GeoLocation geoLocation = new GeoLocation(location.latitude, location.longitude);

            //start upload of image
            ChatManagers.Instance.cloudStorageManager.UploadImage(photo, messageId, geoLocation, chatMessageContent);
            IncrementPhotoQuota(userId, messageId);

            // this is only temporary data for local PN
            ChatManagers.Instance.deviceUserManager.IncrementQuotaProgress();

            long timestamp = TimeUtils.GetTimestampinMS();
            api.ChatMessageLocationContent chatMessageContentLocal = new api.ChatMessageLocationContent(body, userId, timestamp);
            GeoLocation geoLocationLocal = new GeoLocation(location.latitude, location.longitude, chatMessageContentLocal);
            OnPhotoKeyEntered(messageId, geoLocationLocal);
            SubscribeToMessageForPN(messageId, timestamp);
        }

        /// <summary>
        /// Final step of a photo post: only after this write does the photo exist in the collection
        /// that other clients' photo queries read.
        /// </summary>
        public void PhotoUploadedSoWriteToGeofire(string messageId, GeoLocation geoLocation, api.ChatMessageLocationContent chatMessageContent)
        {
            geofirePhotoCollection.setLocation(messageId, geoLocation, chatMessageContent);
        }

        /// <summary>
        /// Reads today's quota node for the user and reports how many entries it holds. Each photo
        /// adds one child keyed by its message id, so three photos today give ChildrenCount 3; a
        /// missing or empty node reports 0. The day key comes from TimeUtils.GetDayTimestamp, so
        /// the count starts over whenever that value changes.
        /// </summary>
        public void GetPhotoQuotaCount(string userId)
        {
            Debug.Log("GetPhotoQuotaCount");
            int day = TimeUtils.GetDayTimestamp();
            var photoQuotaPath = root.Child(ChatConstants.GetPhotoQuotaPath());
            var todaysQuota = photoQuotaPath.Child(userId).Child(day.ToString());
            todaysQuota.GetValueAsync().ContinueWithOnMainThread(x =>
            {
                if (x.Result == null)
                {
                    Debug.Log("null!");
                    ChatManagers.Instance.deviceUserManager.SetQuotaProgress(0);
                }
                else if (!x.Result.HasChildren)
                {
                    Debug.Log("no children!");
                    ChatManagers.Instance.deviceUserManager.SetQuotaProgress(0);
                }
                else
                {
                    ChatManagers.Instance.deviceUserManager.SetQuotaProgress((int)x.Result.ChildrenCount);
                }
            });
        }

        /// <summary>
        /// No counter is read or added to: a child keyed by the message id is set to 1. Writing the
        /// same message id twice leaves a single child, so each message counts once in
        /// GetPhotoQuotaCount.
        /// </summary>
        public void IncrementPhotoQuota(string userId, string messageId)
        {
            int day = TimeUtils.GetDayTimestamp();
            root.Child(ChatConstants.GetPhotoQuotaPath()).Child(userId).Child(day.ToString()).Child(messageId).SetValueAsync(1);
        }

        /// <summary>
        /// Writes the comment under the message with the server timestamp, then returns a bundle
        /// built from a second copy stamped with the device clock so the caller can show it at
        /// once. The returned id is the stored key, so a later ChildAdded event for this comment in
        /// HandleCommentAdded carries the same id.
        /// </summary>
        public chat.entity.CommentBundle WriteNewComment(string messageId, string body, string userId, GPSPoint location)
        {
            string commentId = Guid.NewGuid().ToString();
            var comment = new chat.api.ChatComment(body, userId, ServerValue.Timestamp, location);
            var newEntry = comment.ToMap();

            root.Child(ChatConstants.GetCommentsPath()).Child(messageId).Child(commentId).SetValueAsync(newEntry);

            // do not wait for firebase to call us back, just create the data local right here!
            var localComment = new chat.api.ChatComment(body, userId, TimeUtils.GetTimestampinMS(), location);

            return new entity.CommentBundle(commentId, localComment);
        }

        public void WriteNewUser(string userId, chat.api.ChatUserStatic chatUserStatic)
        {
            // Serialized with Unity's JsonUtility, while reads of this node use Newtonsoft, so
            // ChatUserStatic's fields must be named and shaped to work with both.
            string jsonEntry = JsonUtility.ToJson(chatUserStatic);
            root.Child(ChatConstants.GetStaticUsersPath()).Child(userId).SetRawJsonValueAsync(jsonEntry);
        }

        public void SetUserLocation(string userId, GeoLocation location, api.ChatUserLocationContent chatUserLocationContent)
        {
            geofireUserCollection.setLocation(userId, location, chatUserLocationContent);
        }

        /// <summary>
        /// Moves all three queries to a new centre through their limiters; InitQueries must have
        /// run first, since the limiters are created there.
        /// </summary>
        public void ChangeQueryLocation(GeoLocation center)
        {
            userQueryLimiter.ChangeQueryLocation(center);
            messageQueryLimiter.ChangeQueryLocation(center);
            photoQueryLimiter.ChangeQueryLocation(center);
        }

        private void OnUserGeoQueryReady()
        {
            Debug.Log("Geo-userQuery ready.");
        }

        private void onUserGeoQueryError(DatabaseError error)
        {
            Debug.LogError("Geo userQuery error: " + error);
        }

        /// <summary>
        /// Skips the device's own entry, since the device user is built separately through
        /// FetchDeviceUser. Other users get an avatar only if their lastAction passes
        /// AvatarManager.IsRecentEnough; the display name comes from the cache when present,
        /// otherwise from GetUserStaticDataQuery, which fills the cache and refreshes the name when
        /// it returns.
        /// </summary>
        private void OnUserKeyEntered(string key, GeoLocation location)
        {
            Debug.Log("onUserKeyEntered");
            // ignore the current user
            if (key.Equals(ChatManagers.Instance.deviceUserManager.GetDeviceID()))
            {
                return;
            }

            // The cast matches the parser the user collection was built with; FetchDeviceUser
            // makes the same cast on that parser's output.
            api.ChatUserLocationContent content = (api.ChatUserLocationContent)location.content;

            if (AvatarManager.IsRecentEnough(content.lastAction))
            {
                ChatManagers.Instance.avatarManager.RefreshUserController(key, location);
                if (ChatManagers.Instance.cacheManager.chatCache.ContainsDisplayName(key))
                {
                    string displayName = ChatManagers.Instance.cacheManager.chatCache.GetDisplayName(key);
                    ChatManagers.Instance.avatarManager.RefreshDisplayName(key, displayName);
                }
                else
                {
                    GetUserStaticDataQuery(key);
                }
            }
        }

        /// <summary>
        /// Moves only refresh the avatar: there is no recency check and no name lookup, unlike on
        /// entry.
        /// </summary>
        private void OnUserKeyMoved(string key, GeoLocation location)
        {
            Debug.Log("onUserKeyMoved");

            // ignore the current user
            if (key.Equals(ChatManagers.Instance.deviceUserManager.GetDeviceID()))
            {
                return;
            }

            ChatManagers.Instance.avatarManager.RefreshUserController(key, location);
        }

        /// <summary>
        /// Removes the avatar for any key that leaves the query radius.
        /// </summary>
        private void OnUserKeyExited(string key)
        {
            Debug.Log("onUserKeyExited");

            ChatManagers.Instance.avatarManager.DestroyUser(key);
        }

        private void OnMessageGeoQueryReady()
        {
            Debug.Log("Geo-messageQuery ready.");
        }

        private void onMessageGeoQueryError(DatabaseError error)
        {
            Debug.LogError("Geo messageQuery error: " + error);
        }

        /// <summary>
        /// Drops messages older than the lifespan. Age is now minus content.created in
        /// milliseconds, so with a lifespan of 86400000 a message created 3600000 ms ago is kept
        /// and handed on with age 3600000. The topic is taken from the body and travels in the
        /// bundle as well as being passed separately.
        /// </summary>
        private void OnMessageKeyEntered(string messageId, GeoLocation location)
        {
            Debug.Log("onMessageKeyEntered");

            api.ChatMessageLocationContent content = (api.ChatMessageLocationContent)location.content;
            long age = TimeUtils.GetTimestampinMS() - content.created;
            if (age < ChatManagers.Instance.chatSettingsManager.GetMessageLifespan())
            {
                string topic = ChatUtils.ExtractTopic(content.body);
                entity.MessageBundle bundle = new entity.MessageBundle(content, messageId, location, topic);
                ChatManagers.Instance.pinAndPhotoManager.RefreshMessages(topic, bundle, age);
            }
            else
            {
                Debug.Log("Skipping because message is too old");
            }


        }
        /// <summary>
        /// Same age filter as messages, but the id is first marked as a photo in the chat cache.
        /// CastApproxVote reads that mark to choose the photo collection, so a photo's votes reach
        /// the right path only after it has passed through here.
        /// </summary>
        private void OnPhotoKeyEntered(string messageId, GeoLocation location)
        {
            Debug.Log("onPhotoKeyEntered");

            api.ChatMessageLocationContent content = (api.ChatMessageLocationContent)location.content;
            long age = TimeUtils.GetTimestampinMS() - content.created;
            if (age < ChatManagers.Instance.chatSettingsManager.GetMessageLifespan())
            {
                string topic = ChatUtils.ExtractTopic(content.body);
                entity.MessageBundle bundle = new entity.MessageBundle(content, messageId, location, topic);
                ChatManagers.Instance.cacheManager.chatCache.MarkMessageAsPhoto(bundle.messageId);
                ChatManagers.Instance.pinAndPhotoManager.RefreshPhotos(topic, bundle, age);
            }
            else
            {
                Debug.Log("Skipping because message is too old");
            }
        }

        private void OnMessageKeyExited(string key)
        {
        }

        private void OnMessageKeyMoved(string key, GeoLocation location)
        {
        }

        private void OnPhotoGeoQueryReady()
        {
            Debug.Log("Geo-photoQuery ready.");
        }

        private void onPhotoGeoQueryError(DatabaseError error)
        {
            Debug.LogError("Geo PhotoQuery error: " + error);
        }

        private void OnPhotoKeyExited(string key)
        {
        }

        private void OnPhotoKeyMoved(string key, GeoLocation location)
        {
        }

        /// <summary>
        /// Fetches another user's static profile, caches it, and pushes the display name to both
        /// the avatar and pin managers. A missing or empty node only logs; the cache then still
        /// lacks the name, so a later entry of that user triggers another fetch.
        /// </summary>
        public void GetUserStaticDataQuery(string userId)
        {
            var staticUsersPath = root.Child(ChatConstants.GetStaticUsersPath());
            staticUsersPath.Child(userId).GetValueAsync().ContinueWithOnMainThread(x =>
            {
                if (x.Result == null)
                {
                    Debug.Log("null!");
                }
                else if (!x.Result.HasChildren)
                {
                    Debug.Log("no children!");
                }
                else
                {
                    chat.api.ChatUserStatic chatUserStatic = JsonConvert.DeserializeObject<chat.api.ChatUserStatic>(x.Result.GetRawJsonValue());
                    ChatManagers.Instance.cacheManager.chatCache.AddChatUserStatic(userId, chatUserStatic);
                    ChatManagers.Instance.avatarManager.RefreshDisplayName(userId, chatUserStatic.displayName);
                    ChatManagers.Instance.pinAndPhotoManager.RefreshDisplayName(userId, chatUserStatic.displayName);
                }
            });
        }

        /// <summary>
        /// Shared fallback of both device-user lookups: either node being missing or empty opens
        /// the profile creation panel.
        /// </summary>
        private void UserProfileDoesNotExist()
        {
            Debug.Log("UserProfileDoesNotExist: Prompting use to create a new User Profile.");
            ChatManagers.Instance.uiManager.ShowPanel<CreateUserProfileController>();
        }



        /// <summary>
        /// First of two chained reads for the device user. Its GeoFire entry must exist and have
        /// children before the static profile is read, and both are needed to build the device user
        /// controller.
        /// </summary>
        private void FetchDeviceUser()
        {
            Debug.Log("FetchDeviceUser");
            var geofireUsersPath = root.Child(ChatConstants.GetGeoUsersPath());
            geofireUsersPath.Child(ChatManagers.Instance.deviceUserManager.GetDeviceID()).GetValueAsync().ContinueWithOnMainThread(x =>
           {
               if (x.Result == null)
               {
                   Debug.Log("null!");
                   UserProfileDoesNotExist();
               }
               else if (!x.Result.HasChildren)
               {
                   Debug.Log("no children!");
                   UserProfileDoesNotExist();
               }
               else
               {
                   Debug.Log("FetchDeviceUser Got some data" );
                   UserLocationParser parser = new UserLocationParser();
                   // Parses the raw node with the same parser the user collection uses and keeps
                   // only the content; the position itself is not passed on.
                   api.ChatUserLocationContent chatUserLocationContent = (api.ChatUserLocationContent)parser.parse(x.Result).content;
                   Debug.LogFormat("ChatUserLocationContent skin name {0}", chatUserLocationContent.skinName);
                   GetDeviceUserStaticDataQuery(chatUserLocationContent);
               }
           });
        }

        /// <summary>
        /// Second read of the chain, called only with content from a successful FetchDeviceUser. On
        /// success both records go to CreateDeviceUserController; otherwise the profile creation
        /// panel opens.
        /// </summary>
        private void GetDeviceUserStaticDataQuery(api.ChatUserLocationContent chatUserLocationContent)
        {
            Debug.Log("GetDeviceUserStaticDataQuery");
            var staticUsersPath = root.Child(ChatConstants.GetStaticUsersPath());
            staticUsersPath.Child(ChatManagers.Instance.deviceUserManager.GetDeviceID()).GetValueAsync().ContinueWithOnMainThread(x =>
             {
                 if (x.Result == null)
                 {
                     Debug.Log("null!");
                     UserProfileDoesNotExist();
                 }
                 else if (!x.Result.HasChildren)
                 {
                     Debug.Log("no children!");
                     UserProfileDoesNotExist();
                 }
                 else
                 {
                     Debug.Log("GetDeviceUserStaticDataQuery : Got some data" );
                     api.ChatUserStatic chatUserStatic = JsonConvert.DeserializeObject<api.ChatUserStatic>(x.Result.GetRawJsonValue());
                     Debug.LogFormat("ChatUserStatic display name {0}", chatUserStatic.displayName);
                     ChatManagers.Instance.deviceUserManager.CreateDeviceUserController(chatUserLocationContent, chatUserStatic);
                 }
             });
        }

        /// <summary>
        /// Reads every vote on a message, one child per user id holding an integer, into a
        /// user-to-vote map and picks out the device's own vote. With children {a: 1, device: 1}
        /// the map holds both and myVote is 1; with no node, an empty map and NOVOTE are sent, so
        /// the pin manager is called back in the empty case too.
        /// </summary>
        public void GetVoteCount(string messageId)
        {
            Debug.Log("GetVoteCount");
            var votesPath = root.Child(ChatConstants.GetVotesPath());
            votesPath.Child(messageId).GetValueAsync().ContinueWithOnMainThread(x =>
            {
                if (x.Result == null)
                {
                    Debug.Log("null!");
                    ChatManagers.Instance.pinAndPhotoManager.OnVotesDownloaded(messageId, new Dictionary<string, int>(), ChatConstants.NOVOTE);
                }
                else if (!x.Result.HasChildren)
                {
                    Debug.Log("no children!");
                    ChatManagers.Instance.pinAndPhotoManager.OnVotesDownloaded(messageId, new Dictionary<string, int>(), ChatConstants.NOVOTE);
                }
                else
                {

                    Dictionary<string, int> voteCounts = new Dictionary<string, int>();
                    int myVote = ChatConstants.NOVOTE;
                    foreach (DataSnapshot childSnapshot in x.Result.Children)
                    {
                        int vote = Int32.Parse(childSnapshot.GetRawJsonValue());
                        voteCounts.Add(childSnapshot.Key, vote);
                        if (childSnapshot.Key.Equals(ChatManagers.Instance.deviceUserManager.GetDeviceID()))
                        {
                            myVote = vote;
                        }

                    }
                    ChatManagers.Instance.pinAndPhotoManager.OnVotesDownloaded(messageId, voteCounts, myVote);

                }
            });
        }

        /// <summary>
        /// Collects every comment under the message in snapshot order, pairing each with its key as
        /// the comment id. A missing or empty node yields an empty list so the callback still
        /// fires.
        /// </summary>
        public void GetComments(string messageId)
        {
            Debug.Log("GetComments");
            var commentsPath = root.Child(ChatConstants.GetCommentsPath());
            commentsPath.Child(messageId).GetValueAsync().ContinueWithOnMainThread(x =>
            {
                if (x.Result == null)
                {
                    Debug.Log("null!");
                    ChatManagers.Instance.pinAndPhotoManager.OnCommentsDownloaded(messageId, new List<entity.CommentBundle>());

                }
                else if (!x.Result.HasChildren)
                {
                    Debug.Log("no children!");
                    ChatManagers.Instance.pinAndPhotoManager.OnCommentsDownloaded(messageId, new List<entity.CommentBundle>());
                }
                else
                {
                    Debug.Log("Got some messsages");
                    List<entity.CommentBundle> commentBundles = new List<entity.CommentBundle>();
                    foreach (DataSnapshot childSnapshot in x.Result.Children)
                    {

                        api.ChatComment chatComment = JsonConvert.DeserializeObject<api.ChatComment>(childSnapshot.GetRawJsonValue());
                        commentBundles.Add(new entity.CommentBundle(childSnapshot.Key, chatComment));
                    }
                    ChatManagers.Instance.pinAndPhotoManager.OnCommentsDownloaded(messageId, commentBundles);
                }
            });
        }

        /// <summary>
        /// Updates three places: the local cache with the delta, the per-user vote node with the
        /// absolute vote, and the running total on the geo entry with the delta. Storing the
        /// absolute vote under the user id means a repeat vote replaces the earlier one in that
        /// node rather than adding to it.
        /// </summary>
        public void CastVote(string messageId, string userId, int vote, int voteDelta)
        {
            Debug.LogFormat("CastVote {0}", vote);
            ChatManagers.Instance.cacheManager.chatCache.SetVote(messageId, voteDelta);
            var votesPath = root.Child(ChatConstants.GetVotesPath());
            votesPath.Child(messageId).Child(userId).SetValueAsync(vote);
            CastApproxVote(messageId, voteDelta);
        }
        /// <summary>
        /// Adjusts the votes total kept inside the geo entry's content with a transaction, so
        /// concurrent voters do not overwrite each other: an empty value becomes the delta, and 5
        /// with a delta of -1 becomes 4. The photo collection is chosen only if the cache has
        /// marked the id as a photo.
        /// </summary>
        public void CastApproxVote(string messageId, long voteDelta)
        {
            var geofireCollectionPath = root.Child(ChatConstants.GetGeoMessagesPath());
            if (ChatManagers.Instance.cacheManager.chatCache.IsPhoto(messageId))
            {
                geofireCollectionPath = root.Child(ChatConstants.GetGeoPhotosPath());
            }
            geofireCollectionPath.Child(messageId).Child("content").Child("votes").RunTransaction(mutableData =>
          {
              long votes = voteDelta;
              if (mutableData.Value != null)
              {
                  // Whole numbers come back from the database as long, which this cast relies on.
                  votes = (long)mutableData.Value + voteDelta;
              }
              mutableData.Value = votes;
              return TransactionResult.Success(mutableData);
          });
        }

        /// <summary>
        /// Messaging handlers are registered only once the Firebase dependencies are available,
        /// either at once or after FixDependenciesAsync. If they stay unavailable the error is
        /// logged and the handlers are never attached, which also leaves fcmToken null.
        /// </summary>
        private void SetupFCM()
        {
            dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
            if (dependencyStatus != Firebase.DependencyStatus.Available)
            {
                Firebase.FirebaseApp.FixDependenciesAsync().ContinueWithOnMainThread(task =>
               {
                   dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                   if (dependencyStatus == Firebase.DependencyStatus.Available)
                   {
                       InitializeFirebase();
                   }
                   else
                   {
                       Debug.LogError(
                           "Could not resolve all Firebase dependencies: " + dependencyStatus);
                      
                   }
               });
            }
            else
            {
                InitializeFirebase();
            }
        }
        /// <summary>
        /// Starts as UnavailableOther and is overwritten by each dependency check.
        /// </summary>
        private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
        private readonly string testDeviceFCMToken = "YOUR_TEST_DEVICE_FCM_TOKEN";

        private void InitializeFirebase()
        {
            // we were using Notification topics but since the device is the only place where we can find the devices geohashes, we use device topics
            Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
            // Subscribing to TokenReceived is what gives SubscribeToMessageForPN a token to store.
            Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
        }

        private void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
        {

            Debug.Log("OnMessageReceived: receieved a message " + e.Message.RawData);
            
            // Only the notification title and body are shown, through the UI manager.
            string title = e.Message.Notification.Title;
            string body = e.Message.Notification.Body;
            ChatManagers.Instance.uiManager.ShowNotification(title, body);
        }


        /// <summary>
        /// Latest registration token; null until TokenReceived fires, and stored as the value of
        /// each message subscription.
        /// </summary>
        string fcmToken;
        private void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
        {
            UnityEngine.Debug.Log("Received Registration Token");
            fcmToken = token.Token;
        }


        /// <summary>
        /// Attaches live listeners for one message's comments and votes. Only one message id is
        /// kept, and UnsubscribeFromTopicMessage detaches from that id alone, so it must be called
        /// before subscribing to a different message.
        /// </summary>
        public void SubscribeToTopicMessage(string messageId)
        {
            messageIdToListenTo = messageId;
            FirebaseDatabase.DefaultInstance
                .GetReference(string.Format("{0}/{1}", ChatConstants.GetCommentsPath(), messageIdToListenTo))
                .ChildAdded += HandleCommentAdded;

            FirebaseDatabase.DefaultInstance
                .GetReference(string.Format("{0}/{1}", ChatConstants.GetVotesPath(), messageIdToListenTo))
                .ValueChanged += HandleVoteChanged;
        }

        public void UnsubscribeFromTopicMessage()
        {
            FirebaseDatabase.DefaultInstance
                .GetReference(string.Format("{0}/{1}", ChatConstants.GetCommentsPath(), messageIdToListenTo))
                .ChildAdded -= HandleCommentAdded;

            FirebaseDatabase.DefaultInstance
                .GetReference(string.Format("{0}/{1}", ChatConstants.GetVotesPath(), messageIdToListenTo))
                .ValueChanged -= HandleVoteChanged;
        }

        /// <summary>
        /// Message whose listeners are attached; both handlers label their updates with it.
        /// </summary>
        String messageIdToListenTo;

        /// <summary>
        /// ChildAdded fires once for each comment already present when the listener is attached and
        /// then for each new one, so AddComment also receives the existing comments.
        /// </summary>
        private void HandleCommentAdded(object sender, ChildChangedEventArgs args)
        {
            if (args.DatabaseError != null)
            {
                Debug.LogError(args.DatabaseError.Message);
                return;
            }
            api.ChatComment chatComment = JsonConvert.DeserializeObject<api.ChatComment>(args.Snapshot.GetRawJsonValue());

            entity.CommentBundle newComment = new entity.CommentBundle(args.Snapshot.Key, chatComment);
            ChatManagers.Instance.pinAndPhotoManager.AddComment(messageIdToListenTo, newComment);
        }

        /// <summary>
        /// Rebuilds the whole vote map from the snapshot on every change, with the same shape and
        /// NOVOTE default as GetVoteCount; an empty snapshot yields an empty map.
        /// </summary>
        private void HandleVoteChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.DatabaseError != null)
            {
                Debug.LogError(args.DatabaseError.Message);
                return;
            }
            Dictionary<string, int> voteCounts = new Dictionary<string, int>();
            int myVote = ChatConstants.NOVOTE;

            foreach (DataSnapshot childSnapshot in args.Snapshot.Children)
            {
                int vote = Int32.Parse(childSnapshot.GetRawJsonValue());
                voteCounts.Add(childSnapshot.Key, vote);
                if (childSnapshot.Key.Equals(ChatManagers.Instance.deviceUserManager.GetDeviceID()))
                {
                    myVote = vote;
                }

            }
            ChatManagers.Instance.pinAndPhotoManager.OnVotesDownloaded(messageIdToListenTo, voteCounts, myVote);

        }
        /// <summary>
        /// Each change delivers the whole inbox node, so the dictionary is rebuilt from scratch and
        /// replaces the inbox; a null or childless snapshot sends an empty dictionary. Entries are
        /// read into InboxEntry with JsonUtility.
        /// </summary>
        private void HandleInboxChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.DatabaseError != null)
            {
                Debug.LogError(args.DatabaseError.Message);
                return;
            }
            Dictionary<string, entity.InboxEntry> subscribedMessages = new Dictionary<string, entity.InboxEntry>();

            if (args.Snapshot != null && args.Snapshot.HasChildren)
            {
                foreach (DataSnapshot childSnapshot in args.Snapshot.Children)
                {
                    string messageId = childSnapshot.Key;
                    entity.InboxEntry inboxEntry = JsonUtility.FromJson<entity.InboxEntry>(childSnapshot.GetRawJsonValue());
                    subscribedMessages.Add(messageId, inboxEntry);
                }
            }
            ChatManagers.Instance.InboxManager.UpdateInbox(subscribedMessages);
        }

        /// <summary>
        /// Looks the id up in the message and photo collections in parallel. Each collection that
        /// holds the id triggers its own callback, to OnGotMessageBundle or
        /// OnGotMessageBundleForPhoto; a missing id in either only logs.
        /// </summary>
        public void GetMessageBundle(string messageId)
        {
            var geofireMessagesPath = root.Child(ChatConstants.GetGeoMessagesPath());
            geofireMessagesPath.Child(messageId).GetValueAsync().ContinueWithOnMainThread(x =>
           {
               if (x.Result == null)
               {
                   Debug.Log("null!");
               }
               else if (!x.Result.HasChildren)
               {
                   Debug.Log("no children!");
               }
               else
               {
                   MessageLocationParser parser = new MessageLocationParser();
                   // Decodes the node with the message parser, giving a GeoLocation whose content
                   // is ChatMessageLocationContent, as ConstructMessageBundle expects.
                   GeoLocation geoLocation = GeoFire.getLocationValue(x.Result, parser);
                   entity.MessageBundle messageBundle = ConstructMessageBundle(messageId, geoLocation);

                   ChatManagers.Instance.InboxManager.OnGotMessageBundle(messageId, messageBundle);
               }
           });


            var geofirePhotosPath = root.Child(ChatConstants.GetGeoPhotosPath());
            geofirePhotosPath.Child(messageId).GetValueAsync().ContinueWithOnMainThread(x =>
            {
                if (x.Result == null)
                {
                    Debug.Log("null!");
                }
                else if (!x.Result.HasChildren)
                {
                    Debug.Log("no children!");
                }
                else
                {
                    MessageLocationParser parser = new MessageLocationParser();
                    GeoLocation geoLocation = GeoFire.getLocationValue(x.Result, parser);
                    entity.MessageBundle messageBundle = ConstructMessageBundle(messageId, geoLocation);

                    ChatManagers.Instance.InboxManager.OnGotMessageBundleForPhoto(messageId, messageBundle);
                }
            });
        }

        /// <summary>
        /// Builds the same bundle as the entered handlers but applies no age filter, so messages
        /// older than the lifespan can still be opened here.
        /// </summary>
        private entity.MessageBundle ConstructMessageBundle(string messageId, GeoLocation location)
        {
            api.ChatMessageLocationContent content = (api.ChatMessageLocationContent)location.content;
            string topic = ChatUtils.ExtractTopic(content.body);
            entity.MessageBundle bundle = new entity.MessageBundle(content, messageId, location, topic);
            return bundle;
        }

        /// <summary>
        /// Overwrites the user's whole topic record, geohash and topic list together.
        /// </summary>
        public void WriteUserTopics(string userId, api.UserTopics userTopics)
        {
            string jsonEntry = JsonUtility.ToJson(userTopics);
            root.Child(ChatConstants.GetSubTopicsPath()).Child(userId).SetRawJsonValueAsync(jsonEntry);
        }

        /// <summary>
        /// Hands the stored geohash and topic list to the topic filter; a missing or empty record
        /// sends a null geohash and an empty list.
        /// </summary>
        public void GetSubscriptions()
        {
            Debug.Log("GetSubscriptions");
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            var subTopicsPath = root.Child(ChatConstants.GetSubTopicsPath());
            subTopicsPath.Child(userId).GetValueAsync().ContinueWithOnMainThread(x =>
            {
                chat.controller.TopicFilterController topicFilterController = ChatManagers.Instance.uiManager.GetTopicFilterController();
                if (x.Result == null)
                {
                    Debug.Log("null!");
                    topicFilterController.InitTopics(null, new List<string>());
                }
                else if (!x.Result.HasChildren)
                {
                    Debug.Log("no children!");
                    topicFilterController.InitTopics(null, new List<string>());
                }
                else
                {

                    api.UserTopics userTopics = JsonConvert.DeserializeObject<api.UserTopics>(x.Result.GetRawJsonValue());
                    Debug.LogFormat("User is subscribed to some {0} topics",userTopics.topics.Count);
                    topicFilterController.InitTopics(userTopics.geohash, userTopics.topics);
                }
            });
        }


        /// <summary>
        /// Writes the filter controller's current subscriptions and resubscribes all of them, so
        /// the new topic takes effect only if the controller already lists it.
        /// </summary>
        public void SubscribeToTopic(string newTopic, string newGeohash)
        {
            chat.controller.TopicFilterController topicFilterController = ChatManagers.Instance.uiManager.GetTopicFilterController();
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            WriteUserTopics(userId, new api.UserTopics(newGeohash, topicFilterController.GetSubscriptions()));
            ResubscribeAll(newGeohash);
        }

        /// <summary>
        /// Push topics are tied to geohash cells: for each subscribed topic the device joins one
        /// FCM topic per entry from GeohashNeighbors.GetNeighbours, named prefix plus neighbour
        /// plus cleaned topic, so two topics and n neighbours give 2n subscriptions. The current
        /// list is first left in the old cell's neighbours, then joined in the new ones, and
        /// oldGeohash is advanced so the next call leaves this set.
        /// </summary>
        public void ResubscribeAll(string newGeohash)
        {
            // we have forked into dev versus prod...
            chat.controller.TopicFilterController topicFilterController = ChatManagers.Instance.uiManager.GetTopicFilterController();

            string testPrefix = GetTestPrefix();


            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            WriteUserTopics(userId, new api.UserTopics(newGeohash, topicFilterController.GetSubscriptions()));

            //remove old topic if any
            if (topicFilterController.oldGeohash != null)
            {
                Dictionary<string, string> neighbors = GeohashNeighbors.GetNeighbours(topicFilterController.oldGeohash);

                foreach (string topicToRemove in topicFilterController.GetSubscriptions())
                {
                    foreach (string neighbor in neighbors.Values)
                    {
                        // For example, in a non-production build neighbour abc and cleaned topic
                        // food give the topic testabcfood.
                        Firebase.Messaging.FirebaseMessaging.Unsubscribe(testPrefix + neighbor + chat.utils.ChatUtils.CleanTopic(topicToRemove));
                    }
                }
            }

            Dictionary<string, string> newNeighbors = GeohashNeighbors.GetNeighbours(newGeohash);
            foreach (string topic in topicFilterController.GetSubscriptions())
            {
                foreach (string neighbor in newNeighbors.Values)
                {
                    Firebase.Messaging.FirebaseMessaging.Subscribe(testPrefix + neighbor + chat.utils.ChatUtils.CleanTopic(topic));
                }
            }
            topicFilterController.oldGeohash = newGeohash;
        }

        /***
         * non-production builds use a separate "test" topic prefix
         * 
         */
        private string GetTestPrefix()
        {
            return ChatBuild.isProduction ? string.Empty : "test";
        }

        /// <summary>
        /// Only topicToRemove is left in the old cell's neighbours; the remaining topics are then
        /// joined in the new cell's neighbours. The record is written from the controller's list,
        /// so the removed topic must already be gone from it.
        /// </summary>
        public void UnsusbscribeFromTopic(string topicToRemove, string newGeohash)
        {
            chat.controller.TopicFilterController topicFilterController = ChatManagers.Instance.uiManager.GetTopicFilterController();

            string testPrefix = GetTestPrefix();

            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            WriteUserTopics(userId, new api.UserTopics(newGeohash, topicFilterController.GetSubscriptions()));

            //remove old topic if any
            if (topicFilterController.oldGeohash != null)
            {
                Dictionary<string, string> neighbors = GeohashNeighbors.GetNeighbours(topicFilterController.oldGeohash);

                foreach (string neighbor in neighbors.Values)
                {
                    Firebase.Messaging.FirebaseMessaging.Unsubscribe(testPrefix + neighbor + chat.utils.ChatUtils.CleanTopic(topicToRemove));
                }
            }

            Dictionary<string, string> newNeighbors = GeohashNeighbors.GetNeighbours(newGeohash);
            foreach (string topic in topicFilterController.GetSubscriptions())
            {
                foreach (string neighbor in newNeighbors.Values)
                {
                    Firebase.Messaging.FirebaseMessaging.Subscribe(testPrefix + neighbor + chat.utils.ChatUtils.CleanTopic(topic));
                }
            }
            topicFilterController.oldGeohash = newGeohash;
        }

        /// <summary>
        /// Subscription is shown by the mere existence of the device's child under the message,
        /// whatever its value; a missing child reports false.
        /// </summary>
        public void GetMessageSubscriptionStatus(string messageId)
        {
            Debug.Log("GetMessageSubscriptionStatus");
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();

            var userSubscriptionReference = root.Child(ChatConstants.GetMessageSubscriptionsPath()).Child(messageId).Child(userId);
            userSubscriptionReference.GetValueAsync().ContinueWithOnMainThread(x =>
            {
                if (x.Result != null && x.Result.Exists)
                {
                    Debug.Log("GetMessageSubscriptionStatus : user is subscribed");
                    ChatManagers.Instance.pinAndPhotoManager.OnGotMessageSubscriptionStatus(messageId, true);
                }
                else
                {
                    Debug.Log("GetMessageSubscriptionStatus: user is not subscribed!");
                    ChatManagers.Instance.pinAndPhotoManager.OnGotMessageSubscriptionStatus(messageId, false);
                }
            });

        }
        /// <summary>
        /// Stores the FCM token under the message and device id, marks the message subscribed in
        /// the UI, and adds an inbox entry with the creation time. Without a token nothing is
        /// written and the UI is not updated, so posts made before TokenReceived fires get no
        /// subscription.
        /// </summary>
        public void SubscribeToMessageForPN(string messageId, long messageCreated)
        {
            Debug.Log("SubscribeToMessageForPN");
            if (fcmToken != null)
            {
                Debug.Log("SubscribeToMessageForPN");
                string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();

                var userSubscriptionReference = root.Child(ChatConstants.GetMessageSubscriptionsPath());
                userSubscriptionReference.Child(messageId).Child(userId).SetValueAsync(fcmToken);
                ChatManagers.Instance.pinAndPhotoManager.OnGotMessageSubscriptionStatus(messageId, true);

                InboxSubscribe(messageId, messageCreated);
            }
            else
            {
                Debug.LogError("fcm token was null");
            }
        }

        /// <summary>
        /// Reverses SubscribeToMessageForPN: removes the token node and the inbox entry and updates
        /// both managers. Unlike subscribing, it does not need a token.
        /// </summary>
        public void UnSubscribeFromMessageForPN(string messageId)
        {
            Debug.Log("UnSubscribeToMessageForPN");
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();

            var userSubscriptionReference = root.Child(ChatConstants.GetMessageSubscriptionsPath());
            userSubscriptionReference.Child(messageId).Child(userId).RemoveValueAsync();
            ChatManagers.Instance.pinAndPhotoManager.OnGotMessageSubscriptionStatus(messageId, false);
            InboxUnsubscribe(messageId);
        }

        /// <summary>
        /// Replaces any existing inbox entry for the message with a fresh one built from
        /// messageCreated, written as the dictionary from InboxEntry.ToDictionary.
        /// </summary>
        private void InboxSubscribe(string messageId, long messageCreated)
        {

            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();

            entity.InboxEntry inboxEntry = new entity.InboxEntry(messageCreated);

            Dictionary<string, object> newEntry = inboxEntry.ToDictionary();
            var inboxReference = root.Child(ChatConstants.GetInboxPath()).Child(userId).Child(messageId);
            inboxReference.SetValueAsync(newEntry);
        }

        /// <summary>
        /// The local inbox is updated without waiting for the removal; the inbox listener also
        /// delivers the smaller inbox once the change is applied.
        /// </summary>
        private void InboxUnsubscribe(string messageId)
        {
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();

            var inboxReference = root.Child(ChatConstants.GetInboxPath()).Child(userId).Child(messageId);
            inboxReference.RemoveValueAsync();
            ChatManagers.Instance.InboxManager.Unsubuscribe(messageId);
        }

        /// <summary>
        /// Attached once, after the config loads; nothing in this class detaches it.
        /// </summary>
        private void SubscribeToInbox()
        {
            Debug.Log("SubscribeToInbox");
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();

            FirebaseDatabase.DefaultInstance
                .GetReference(string.Format("{0}/{1}", ChatConstants.GetInboxPath(), userId))
                .ValueChanged += HandleInboxChanged;
        }

        /// <summary>
        /// Clears only the unreadCommentCount field of the device's inbox entry; the change comes
        /// back through HandleInboxChanged.
        /// </summary>
        public void UserViewedUnreadComments(string messageId)
        {
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            var inboxReference = root.Child(ChatConstants.GetInboxPath()).Child(userId).Child(messageId).Child("unreadCommentCount");
            inboxReference.SetValueAsync(0);
        }
    }
}
