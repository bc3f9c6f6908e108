/*
 * Tracks the device user. Each Update polls the GPS manager, and when the fix differs from the
 * last one it places the avatar, writes its location through the geofire manager, starts or moves
 * the geo queries and updates the topic filter. The placed location is the adjusted one unless the
 * adjustment manager says to ignore it for this fix. DragTo lets the user move the avatar around
 * the last fix and records the adjusted location. Every write carries the visibility flag, which
 * stays false until ConsentToShareLocation.
 */
using chat.api;
using chat.entity;
using chat.manager;
using chat.utils;
using com.draconianmarshmallows.geofire;
using Firebase.Database;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// The device user on the map. Each new fix moves the avatar, writes the user's location and
    /// moves the geo queries (the first fix starts them) and the followed topics' push
    /// subscriptions. The user may drag the avatar up to AdjustPositionManager's radius away from
    /// the fix.
    /// </summary>
    public class DeviceAvatarController : MonoBehaviour
    {
        private AvatarController avatarController;
        private ChatUserLocationContent chatUserLocationContent;
        private bool isVisible;
        /// <summary>
        /// Set on the first fix, so InitQueries runs once and later fixes only move the queries.
        /// </summary>
        private bool areQueriesStarted;
        /// <summary>
        /// Null until the first fix; until then DragTo returns at once and ConsentToShareLocation
        /// writes nothing.
        /// </summary>
        private GPSPoint lastFix;

        public void Init(ChatUserLocationContent chatUserLocationContent, ChatUserStatic chatUserStatic)
        {
            this.chatUserLocationContent = chatUserLocationContent;
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            avatarController = AvatarFactory.CreateAvatarController(chatUserLocationContent.skinName, userId,
                ChatManagers.Instance.gpsManager.GetGPS(), TransformManager.deviceAvatarRank);
            avatarController.ShowDisplayName(chatUserStatic.displayName);
        }

        public void ConsentToShareLocation()
        {
            // The flag is set before writing, so the immediate write already carries isVisible
            // true. With no fix yet, the first OnNewFix makes the write.
            isVisible = true;
            if (lastFix != null)
            {
                // Writes the avatar's displayed location, which may be a dragged one rather than
                // the raw fix.
                WriteLocation(avatarController.transformConvertorController.GetLocation());
            }
        }

        private void Update()
        {
            GPSPoint fix = ChatManagers.Instance.gpsManager.GetGPS();
            // A repeated, equal fix does nothing, so the location is written only when it changes.
            if (fix != null && !fix.Equals(lastFix))
            {
                lastFix = fix;
                OnNewFix(fix);
            }
            // This object follows the avatar every frame, including between fixes.
            transform.position = avatarController.transform.position;
        }

        private void OnNewFix(GPSPoint fix)
        {
            AdjustPositionManager adjustPositionManager = ChatManagers.Instance.adjustPositionManager;
            GPSPoint location = fix;
            // When the adjustment should be ignored for this fix, it is dropped and the raw fix is
            // used. Otherwise the earlier dragged location is kept.
            if (adjustPositionManager.ShouldIgnoreAdjustment(fix))
            {
                adjustPositionManager.isAdjusted = false;
            }
            else
            {
                location = adjustPositionManager.adjustedLocation;
            }
            avatarController.UpdatePosition(location);
            WriteLocation(location);

            // The queries centre on the raw fix, not the adjusted location, so dragging does not
            // move them.
            GeoLocation center = new GeoLocation(fix.latitude, fix.longitude);
            if (!areQueriesStarted)
            {
                areQueriesStarted = true;
                ChatManagers.Instance.geofireManager.InitQueries(center);
            }
            else
            {
                ChatManagers.Instance.geofireManager.ChangeQueryLocation(center);
            }
            ChatManagers.Instance.uiManager.GetTopicFilterController().FollowFix();
        }

        /// <summary>
        /// The user dragged the avatar to target; it stays within the adjustment radius of the fix.
        /// </summary>
        public void DragTo(GPSPoint target)
        {
            if (lastFix == null)
            {
                return;
            }
            AdjustPositionManager adjustPositionManager = ChatManagers.Instance.adjustPositionManager;
            // The dragging flag is true only for the duration of this call.
            adjustPositionManager.isUserDraggingAdjustment = true;
            // The clamp is centred on the last fix rather than the previous adjusted point, with
            // the adjustment radius as its limit.
            GPSPoint location = GPSHelpers.ClampGeoPointWithinCircle(target, lastFix, AdjustPositionManager.adjustmentRadiusMeters);
            adjustPositionManager.adjustedLocation = location;
            adjustPositionManager.isAdjusted = true;
            avatarController.UpdatePosition(location);
            WriteLocation(location);
            adjustPositionManager.isUserDraggingAdjustment = false;
        }

        private void WriteLocation(GPSPoint location)
        {
            string userId = ChatManagers.Instance.deviceUserManager.GetDeviceID();
            // Each write builds new content with the server timestamp placeholder, so lastAction
            // becomes the server's time. The skin comes from the content passed to Init.
            var content = new ChatUserLocationContent(chatUserLocationContent.skinName, ServerValue.Timestamp, isVisible);
            ChatManagers.Instance.geofireManager.UpdateUserLocation(userId, new GeoLocation(location.latitude, location.longitude), content);
        }
    }
}
