using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using com.draconianmarshmallows.geofire;
using chat.controller;
using chat.api;
using chat.manager;
using chat.utils;
using Mapbox.Utils;

namespace chat.entity
{
    /// <summary>
    /// Keeps one pin per geohash prefix at each precision, so every message counts toward its
    /// longest prefix and every shorter ancestor prefix.
    /// </summary>
    public class GeohashTree
    {
        public Dictionary<int, HashSet<string>> geoHashLayeredTree;
        public Dictionary<string, PinController> geoHashToPin;
        public Dictionary<string, ColorSum> geoHashToColor;
        public List<int> precisions;
        private HashSet<string> messages;
        private bool hideAllPins = false;


        //Zoom level to begin rendering without any clutters
        private const int maxZoom = 18;

        // Zoom level to begin rendering certain precision pins
        private const float startZoom = 14f;
        private const int pinVisibilityRequirement = 12;

        //Index of the precision that should be last rendered. 
        //(Eg if is 2 then layers with indexes less than 2 if their pins should be hidden because they are covered by greater precisions
        // layers with indexes 0 and 2 would have their pins visible))
        private int lastPrecisionLevelIndex = -1;

        public GeohashTree(List<int> precisions)
        {
            // Sorted descending, so precisions[0] is the longest prefix and higher indexes are
            // ancestors; the caller's list is reordered in place.
            precisions.Sort();
            precisions.Reverse();
            this.precisions = precisions;
            geoHashToPin = new Dictionary<string, PinController>();
            geoHashToColor = new Dictionary<string, ColorSum>();
            geoHashLayeredTree = new Dictionary<int, HashSet<string>>();
            messages = new HashSet<string>();
            foreach (var precision in precisions)
            {
                geoHashLayeredTree.Add(precision, new HashSet<string>());
            }
        }

        public bool ContainsMessage(string messageId)
        {
            return messages.Contains(messageId);
        }

        public static GeohashTree BuildDefaultGeoHashLayeredTree()
        {
            List<int> precisions = new List<int>();
            precisions.Add(8);
            precisions.Add(7);
            precisions.Add(6);
            precisions.Add(5);
            precisions.Add(4);
            return new GeohashTree(precisions);
        }

        /// <summary>
        /// The first call for a key stores a random color; later calls for that key, and
        /// GetPinColorHSV, return the stored one.
        /// </summary>
        public Color GetPinColor(string messageNodeIndex)
        {
            if (geoHashToColor.ContainsKey(messageNodeIndex))
            {
                return geoHashToColor[messageNodeIndex].color;
            }

            var random = ChatUtils.RandomColorHSV();
            geoHashToColor.Add(messageNodeIndex, new ColorSum(random));
            return Color.HSVToRGB(random.x, random.y, random.z);
        }

        public Vector3 GetPinColorHSV(string messageNodeIndex)
        {
            if (geoHashToColor.ContainsKey(messageNodeIndex))
            {
                return geoHashToColor[messageNodeIndex].colorHSV;
            }

            var random = ChatUtils.RandomColorHSV();
            geoHashToColor.Add(messageNodeIndex, new ColorSum(random));
            return random;
        }

        public void AddMessage(string messageHighestGeohash, GPSPoint actualMessageLocation, string tag, MessageBundle messageBundle)
        {
            //Skip if there is a message with same message Id already in coordinate frame
            if (messages.Contains(messageBundle.messageId))
            {
                return;
            }
            // Message ids are recorded before any pin work, so a repeated id never reaches a pin
            // twice.
            messages.Add(messageBundle.messageId);

            // GetPinColor stores the color first, so the HSV read next describes that same color.
            Color pinColor = GetPinColor(messageHighestGeohash);
            Vector3 pinColorHSV = GetPinColorHSV(messageHighestGeohash);

            //Add to max precision Hash. If the hash containing the max precision now has more messages, it doesn't matter
            if (geoHashToPin.ContainsKey(messageHighestGeohash))
            {
                //Add message and calculate the average color of the nodes
                geoHashToPin[messageHighestGeohash].AddMessage(tag, actualMessageLocation, messageBundle);

                //Create/Update Ancestor Hashes
                for (int i = 1; i < precisions.Count; i++)
                {
                    // messageHighestGeohash must have at least precisions[0] characters or
                    // Substring throws; "abcdefgh" at precision 5 gives "abcde".
                    string ancestorNodeIndex = messageHighestGeohash.Substring(0, precisions[i]);
                    // Ancestors were created together with the max-precision pin, so the indexer
                    // expects them present and throws if they are missing.
                    geoHashToPin[ancestorNodeIndex].AddMessage(tag, actualMessageLocation, messageBundle);

                    //Update Color
                    var colorSum = geoHashToColor[ancestorNodeIndex].AddColor(pinColorHSV);
                    // Only ancestors are recolored; the max-precision pin keeps the color it was
                    // created with.
                    geoHashToPin[ancestorNodeIndex].UpdateColor(colorSum);
                }
            }
            else //Create New Hashes
            {
                //Create and Add Parent to geoHashLayeredTree if it doesn't contain the max precision yet
                int maxPrecision = precisions[0];

                // The last argument is the precision index, so 0 marks the longest prefix and
                // ancestors get their own index i.
                var messageNodePrecision0 = PinControllerFactory.CreatePinController(tag, actualMessageLocation, messageBundle, messageHighestGeohash, 0, pinColor);
                geoHashToPin.Add(messageHighestGeohash, messageNodePrecision0);
                
                if (!geoHashToColor.ContainsKey(messageHighestGeohash))
                {
                    geoHashToColor.Add(messageHighestGeohash, new ColorSum(pinColorHSV));
                }

                // IsStillInitializing is checked first because IsPinViewable indexes precisions
                // with lastPrecisionLevelIndex, which is -1 at that point.
                if (IsStillInitializing() || !IsPinViewable(maxPrecision))
                {
                    messageNodePrecision0.SetInvisibileAndNotInteractable();
                }
                

                if (geoHashLayeredTree.ContainsKey(maxPrecision))
                {
                    geoHashLayeredTree[maxPrecision].Add(messageHighestGeohash);
                }
                else
                {
                    HashSet<string> geoHashLayer = new HashSet<string>();
                    geoHashLayer.Add(messageHighestGeohash);
                    geoHashLayeredTree.Add(maxPrecision, geoHashLayer);
                }

                //Create/Update Ancestor Hashes
                for (int i = 1; i < precisions.Count; i++)
                {
                    //Create Parent Bundle
                    string ancestorNodeIndex = messageHighestGeohash.Substring(0, precisions[i]);
                    // An existing ancestor only gains the message and a blended color; its
                    // visibility stays as it was.
                    if (geoHashToPin.ContainsKey(ancestorNodeIndex))
                    {
                        var ancestorNode = geoHashToPin[ancestorNodeIndex];
                        ancestorNode.AddMessage(tag, actualMessageLocation, messageBundle);

                        //Update color
                        var colorSum = geoHashToColor[ancestorNodeIndex].AddColor(pinColorHSV);
                        ancestorNode.UpdateColor(colorSum);
                    }
                    else
                    {
                        //Create and Add Parent Ancestor to geoHashLayeredTree
                        int precision = precisions[i];
                        var messageNode = PinControllerFactory.CreatePinController(tag, actualMessageLocation, messageBundle, ancestorNodeIndex, i, pinColor);
                        geoHashToPin.Add(ancestorNodeIndex, messageNode);
                        geoHashToColor.Add(ancestorNodeIndex, new ColorSum(pinColorHSV));
                        // Same order as above: the -1 check must short-circuit before the
                        // precisions lookup.
                        if (IsStillInitializing() || !IsPinViewable(precision))
                        {
                            messageNode.SetInvisibileAndNotInteractable();
                        }

                        //Add it to layer of the geoHashLayeredTree
                        if (geoHashLayeredTree.ContainsKey(precision))
                        {
                            geoHashLayeredTree[precision].Add(ancestorNodeIndex);
                        }
                        else
                        {
                            HashSet<string> ancestorGeoHashLayer = new HashSet<string>();
                            ancestorGeoHashLayer.Add(ancestorNodeIndex);
                            geoHashLayeredTree.Add(precision, ancestorGeoHashLayer);
                        }
                    }
                }
            }
        }

        //If the visibility manager has not updated after new messages were added. Its a sign that the map is still loading.
        //In which case one should not set visiblility and interactables status of new pins for they will be overriden later
        //before any visiblility management takes place.
        private bool IsStillInitializing()
        {
            // -1 is also set when zooming below pinVisibilityRequirement, so this is true while
            // all pins are hidden too.
            return lastPrecisionLevelIndex == -1;
        }

        //Checks if pin is supposed to be viewable when zoom is greater than requirement
        private bool IsPinViewable(int pinBelongsToPrecision)
        {
            // Valid only when lastPrecisionLevelIndex is at least 0.
            return pinBelongsToPrecision == precisions[lastPrecisionLevelIndex];
        }

        /// <summary>
        /// Every pin moves for the tag, but only the current layer toggles display, and no layer
        /// toggles while pins are hidden or before the first visibility update.
        /// </summary>
        public void ApplyFilter(string tag)
        {
            foreach (var message in geoHashToPin.Values)
            {
                message.UpdateNodePosition(tag);
            }

            if (!hideAllPins && !IsStillInitializing())
            {
                foreach (var layer in geoHashLayeredTree)
                {
                    if (layer.Key == precisions[lastPrecisionLevelIndex])
                    {
                        foreach (var geoHash in layer.Value)
                        {
                            geoHashToPin[geoHash].ToggleDisplayAndInteraction(tag);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// precisionLevelIndex indexes precisions, with 0 the longest; higher indexes are ancestors
        /// and lower ones are descendants.
        /// </summary>
        public void ReduceNotificationCount(string geohash, int precisionLevelIndex, int notificationReadCount)
        {
            geoHashToPin[geohash].ReduceNotificationCount(notificationReadCount);

            //If accessed from non-max precision, loop from current to max precision
            for (int i = precisionLevelIndex + 1; i < precisions.Count; i++)
            {
                // Ancestors are shorter than geohash, so the prefix is always available; a missing
                // ancestor pin is skipped.
                string ancestorNodeIndex = geohash.Substring(0, precisions[i]);
                if (geoHashToPin.ContainsKey(ancestorNodeIndex))
                {
                    geoHashToPin[ancestorNodeIndex].ReduceNotificationCount(notificationReadCount);
                }
            }

            //If accessed from non-min precision, loop from current-1 to min precision
            for (int i = precisionLevelIndex - 1; i >= 0; i--)
            {
                // Every pin in each finer layer is scanned, so the cost grows with the layer size.
                foreach (var descendantGeohashKey in geoHashLayeredTree[precisions[i]])
                {
                    // Descendant keys are longer than geohash, so this Substring stays in range.
                    string prefix = descendantGeohashKey.Substring(0, geohash.Length);
                    if (prefix.Equals(geohash))
                    {
                        geoHashToPin[descendantGeohashKey].ReduceNotificationCount(notificationReadCount);
                    }
                }
            }
        }

        //Given a zoom, figure out which precision should be rendered and adjust visibilty levels accordingly
        public void UpdatePrecisionLayerVisibility(float zoom)
        {
            // Below zoom 12 every pin is hidden once, and the index is reset to -1 so the next
            // zoom at 12 or above always re-applies a layer.
            if (zoom < pinVisibilityRequirement)
            {
                //No need to waste computation if pins are already hidden
                if (!hideAllPins)
                {
                    foreach (var layer in geoHashLayeredTree)
                    {
                        foreach (var geoHash in layer.Value)
                        {
                            geoHashToPin[geoHash].SetInvisibileAndNotInteractable();
                        }
                    }
                    hideAllPins = true;
                    lastPrecisionLevelIndex = -1;
                }
            }
            else
            {
                //Distribute pins by in groups of 4 zoom levels and calculate which precision should be showed for the current zoom.
                float delta = Mathf.Max(0, zoom - startZoom) / 4f;

                // Mathf.Lerp clamps to [0,1]; with five precisions, zoom 12 to 14 gives index 4 (4
                // chars), zoom 16 gives 2 (6 chars), and zoom 18 or more gives 0 (8 chars).
                int precisionLevelIndex = Mathf.RoundToInt(Mathf.Lerp(precisions.Count - 1, 0, delta));
                // An unchanged index means the layers already show the right state.
                if (precisionLevelIndex == lastPrecisionLevelIndex)
                {
                    return;
                }

                lastPrecisionLevelIndex = precisionLevelIndex;
                foreach (var layer in geoHashLayeredTree)
                {
                    if (layer.Key == precisions[precisionLevelIndex])
                    {
                        foreach (var geoHash in layer.Value)
                        {
                            geoHashToPin[geoHash].ToggleDisplayAndInteraction(ChatManagers.Instance.topicManager.GetCurrentTopicFilter());
                            // hideAllPins clears only when the chosen layer has at least one pin.
                            hideAllPins = false;
                        }
                    }
                    else
                    {
                        foreach (var geoHash in layer.Value)
                        {
                            geoHashToPin[geoHash].SetInvisibileAndNotInteractable();
                        }
                    }
                }
            }

        }
    }
}
