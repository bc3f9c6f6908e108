/*
 * Instantiates the pin prefab from Resources, names the instance after its geohash, and adds and
 * initializes a PinController with the first message before returning it.
 */
using chat.entity;
using UnityEngine;

namespace chat.controller
{
    public static class PinControllerFactory
    {
        private const string pinResourcePath = "Prefabs/Pin";

        public static PinController CreatePinController(string tag, GPSPoint location, MessageBundle messageBundle, string geohash, int precisionIndex, Color color)
        {
            // The prefab is loaded from a Resources folder by this path on each call.
            GameObject pin = Object.Instantiate(Resources.Load<GameObject>(pinResourcePath));
            pin.name = geohash;
            PinController pinController = pin.AddComponent<PinController>();
            pinController.Init(tag, location, messageBundle, geohash, precisionIndex, color);
            return pinController;
        }
    }
}
