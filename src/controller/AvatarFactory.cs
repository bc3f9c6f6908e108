/*
 * Builds a user's avatar. It loads the prefab for the skin name from the skins folder in Resources
 * and names the instance after the user id. It then adds a shadow child carrying ShadowFaceCamera,
 * and an AvatarController set up with the location and rank.
 */
using System.IO;
using chat.entity;
using UnityEngine;

namespace chat.controller
{
    public static class AvatarFactory
    {
        /// <summary>
        /// Builds the avatar from its skin's prefab, with the shadow prefab under it.
        /// </summary>
        public static AvatarController CreateAvatarController(string skinName, string userId, GPSPoint location, int rank)
        {
            string skinPath = Path.Combine(SkinConstants.SKINSDIR, SkinConstants.GetPlayerSkin(skinName));
            GameObject avatar = Object.Instantiate(Resources.Load<GameObject>(skinPath));
            // The GameObject takes the user id as its name, so name lookups such as HostSession's
            // Tap target selection can pick this avatar.
            avatar.name = userId;

            GameObject shadow = Object.Instantiate(Resources.Load<GameObject>(SkinConstants.PLAYERSHADOW));
            shadow.AddComponent<ShadowFaceCamera>();
            // Passing false keeps the shadow prefab's local offset under the avatar.
            shadow.transform.SetParent(avatar.transform, false);

            AvatarController avatarController = avatar.AddComponent<AvatarController>();
            avatarController.Init(userId, location, rank);
            return avatarController;
        }
    }
}
