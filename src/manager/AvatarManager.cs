/*
 * Tracks online users and the avatar controllers drawn for them. RefreshUserController is the
 * entry point for each location update: it moves or removes an existing avatar, or registers a new
 * user and creates an avatar while the render cap allows. DestroyUser undoes both the online
 * record and the avatar. The online count shown in the UI changes whenever onlineUsers changes.
 * Separate methods show or hide speech balloons and avatars by zoom level.
 */
using System.Collections.Generic;
using UnityEngine;
using com.draconianmarshmallows.geofire;
using chat.api;
using chat.controller;
using chat.entity;
using chat.utils;

namespace chat.manager
{
    public class AvatarManager
    {
        private const long TEN_MINUTES_MS = 10 * 60 * 1000;
        /// <summary>
        /// This caps how many avatar controllers exist at once. Users beyond the cap count as
        /// online but are not drawn.
        /// </summary>
        private const int MAX_ACTIVE_COUNT = 50;
        /// <summary>
        /// The count goes up in CreateAvatarController and down only in DestroyUser, so it stays in
        /// step with avatarControllers.
        /// </summary>
        private int activeRenderCount;

        public Dictionary<string, AvatarController> avatarControllers { get; private set; }
        /// <summary>
        /// This can include users with no controller, such as hidden users or users over the cap.
        /// </summary>
        public HashSet<string> onlineUsers;
        public bool displayMessages { get; private set; }

        public const int avatarZoomRequirement = 17;
        /// <summary>
        /// Set while the zoom is below avatarZoomRequirement, so avatars created during that time
        /// start hidden.
        /// </summary>
        private bool hideAllAvatars = false;

        public AvatarManager()
        {
            avatarControllers = new Dictionary<string, AvatarController>();
            onlineUsers = new HashSet<string>();
            activeRenderCount = 0;
            displayMessages = true;
        }

        public static bool IsRecentEnough(long when)
        {
            return TimeUtils.GetTimestampinMS() - when < TEN_MINUTES_MS;
        }
        
        public void RefreshUserController(string userId, GeoLocation location)
        {
            // The content must be a ChatUserLocationContent, or the cast throws.
            var userLocationContent = (ChatUserLocationContent) location.content;

            // For a known avatar, a visible user is moved. A user who turned invisible is removed
            // from transformManager and then destroyed, which also takes them off the online list.
            if (avatarControllers.ContainsKey(userId))
            {
                if (userLocationContent.isVisible)
                {
                    avatarControllers[userId].UpdatePosition(new GPSPoint(location.latitude, location.longitude));
                }
                else
                {
                    Debug.Log("Avatar went into ghost mode");
                    ChatManagers.Instance.transformManager.Remove(avatarControllers[userId].transformConvertorController);
                    DestroyUser(userId);
                }
            }
            else
            {
                // An unknown user is counted online even if no avatar will be created for them.
                if (!onlineUsers.Contains(userId))
                {
                    onlineUsers.Add(userId);
                    RefreshOnlineCount();
                }

                // Only visible users are drawn, and only while fewer than MAX_ACTIVE_COUNT avatars
                // exist.
                if (userLocationContent.isVisible && activeRenderCount < MAX_ACTIVE_COUNT)
                {
                    if (avatarControllers.ContainsKey(userId))
                    {
                        var point = new GPSPoint(location.latitude, location.longitude);
                        avatarControllers[userId].UpdatePosition(point);
                    }
                    else
                    {
                        //Only add if visible (no ghost mode), only show X number of avatars at a time on the map to limit lag
                        CreateAvatarController(userId, location);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the avatar from the user's skin name and position at the avatar rank, then
        /// registers it and counts it toward the cap.
        /// </summary>
        private void CreateAvatarController(string userId, GeoLocation location)
        {
            var userLocationContent = (ChatUserLocationContent) location.content;

            var avatarController = AvatarFactory.CreateAvatarController(userLocationContent.skinName,
                userId, 
                new GPSPoint(location.latitude, location.longitude),
                TransformManager.avatarRank);
            avatarControllers.Add(userId, avatarController);
            activeRenderCount++;
            // Hiding at once keeps a new avatar consistent with the current zoom state.
            if (hideAllAvatars)
            {
                avatarController.Hide();
            }
        }

        public void RefreshDisplayName(string userId, string displayName)
        {
            Debug.Log("RefreshDisplayName");
            if (avatarControllers.ContainsKey(userId))
            {
                avatarControllers[userId].ShowDisplayName(displayName);
            }
        }

        public void RefreshSpeechBalloon(MessageBundle messageBundle)
        {
            string userId = messageBundle.chatMessageLocationContent.userId;
            if (avatarControllers.ContainsKey(userId))
            {
                avatarControllers[userId].ShowSpeechBalloon(messageBundle);
            }
        }

        /// <summary>
        /// Works on each collection separately and does nothing for an id in neither.
        /// </summary>
        public void DestroyUser(string userId)
        {
            if (onlineUsers.Contains(userId))
            {
                onlineUsers.Remove(userId);
                RefreshOnlineCount();
            }
            
            if (avatarControllers.ContainsKey(userId))
            {
                var avatarController = avatarControllers[userId];
                // The entry is removed before DestroyRightNow runs, so the dictionary never points
                // to a destroyed controller.
                avatarControllers.Remove(userId);
                avatarController.DestroyRightNow();
                activeRenderCount--;
            }
        }

        public void ShowMessages()
        {
            // The flag is stored so callers can check the current balloon setting.
            displayMessages = true;
            foreach (var avatarController in avatarControllers)
            {
                avatarController.Value.ResumeSpeechBalloon();
            }
        }

        public void HideMessages()
        {
            displayMessages = false;
            foreach (var avatarController in avatarControllers)
            {
                avatarController.Value.HideSpeechBalloon();
            }
        }

        private void RefreshOnlineCount()
        {
            // The UI count always reflects the size of onlineUsers.
            ChatManagers.Instance.uiManager.SetOnlineUserCount(onlineUsers.Count);
        }
        
        /// <summary>
        /// Below zoom 17, avatars are hidden once, and the flag skips repeat work. At 17 or above,
        /// every call shows all avatars; for example, 16.5 hides them and 17 shows them.
        /// </summary>
        public void UpdateAvatarVisibility(float zoom)
        {
            if (zoom < avatarZoomRequirement)
            {
                if (!hideAllAvatars)
                {
                    foreach (var avatar in avatarControllers.Values)
                    {
                        avatar.Hide();
                    }
                    hideAllAvatars = true;
                }
            }
            else
            {
                foreach (var avatar in avatarControllers.Values)
                {
                    avatar.Show();
                }
                hideAllAvatars = false;
            }
        }
    }
}
