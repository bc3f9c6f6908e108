/*
 * Checks the typed display name, then writes a new user record and the user's location with a
 * random skin to the database, and creates the local device user with the same name and skin.
 * Without a fix, a fixed offline start point is used as the location. The panel refuses going
 * back, so it can't be left without a profile.
 */
using chat.api;
using chat.entity;
using chat.manager;
using chat.utils;
using com.draconianmarshmallows.geofire;
using Firebase.Database;
using TMPro;
using UnityEngine;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// Shown to a signed-in user with no profile: the display name typed here and the user's
    /// location are written, then the device user is created.
    /// </summary>
    public class CreateUserProfileController : Panel
    {
        [SerializeField] private TMP_InputField displayNameField;
        [SerializeField] private TextMeshProUGUI errorText;

        public void CreateProfile()
        {
            string displayName = displayNameField.text.Trim();
            // The text is trimmed first, so a name of only spaces is rejected as well.
            if (displayName.Length == 0)
            {
                errorText.text = "Please choose a display name.";
                return;
            }
            ChatManagers chatManagers = ChatManagers.Instance;
            string userId = chatManagers.deviceUserManager.GetDeviceID();
            string skinName = SkinConstants.GetRandomSkin();
            ChatUserStatic chatUserStatic = new ChatUserStatic(displayName);
            GPSPoint location = chatManagers.gpsManager.GetGPS() ?? GPSHelpers.offlineStartGPSPoint;

            chatManagers.geofireManager.WriteNewUser(userId, chatUserStatic);
            // The database copy takes a server-side timestamp, while the local device user below
            // gets the device clock in milliseconds.
            chatManagers.geofireManager.SetUserLocation(userId, new GeoLocation(location.latitude, location.longitude),
                new ChatUserLocationContent(skinName, ServerValue.Timestamp, false));
            chatManagers.deviceUserManager.CreateDeviceUserController(
                new ChatUserLocationContent(skinName, TimeUtils.GetTimestampinMS(), false), chatUserStatic);
        }

        public override bool CanGoBack()
        {
            return false;
        }
    }
}
