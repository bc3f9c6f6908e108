/*
 * Places movable actors on a square grid of cellLength-sized cells and records at most one actor
 * per cell, in two maps kept in step: actor ID to cell, and cell to actor. UpdateActorPosition is
 * the entry point. It converts the target location to a cell, then takes that cell, or pushes a
 * lower- or equal-ranked occupant into a free cell on the rings around it, or settles in the first
 * free ring cell around the target. Positions are applied through SetOffset and recorded by Set;
 * ring cells come from GetKthRing.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using Mapbox.Utils;
using chat.controller;
using chat.utils;
using chat.entity;

namespace chat.manager
{
    public class TransformManager
    {
        // queryable data structures
        private Dictionary<MessageNodeIndex, TransformConvertorController> indexToMovable;
        /// <summary>
        /// Reverse of indexToMovable, keyed by actor ID; both must change together, as Set and
        /// Remove do.
        /// </summary>
        private Dictionary<string, MessageNodeIndex> guidToIndex;

        // graph parameters
        public const int cellLength = 7;

        public Dictionary<MessageNodeIndex, GameObject> indexToVisualizer;

        /// <summary>
        /// An actor may push out an occupant of equal or lower rank. A pin (2) can displace a photo
        /// (1) or an avatar (0), and a device avatar (3) can displace any of them.
        /// </summary>
        public const int avatarRank = 0;
        public const int deviceAvatarRank = 3;
        public const int pinRank = 2;
        public const int photoRank = 1;

        // some constants
        private const int searchDepth = 5;

        public const bool enableVisualization = false;

        public static Vector2d refCenterLatLon = new Vector2d(0, 0);

        public TransformManager()
        {
            indexToMovable = new Dictionary<MessageNodeIndex, TransformConvertorController>();
            guidToIndex = new Dictionary<string, MessageNodeIndex>();
            indexToVisualizer = new Dictionary<MessageNodeIndex, GameObject>();
        }

        /// <summary>
        /// Drops the actor from both maps; an actor with no recorded cell is ignored.
        /// </summary>
        public void Remove(TransformConvertorController actor)
        {
            // remove them from their node, if they have a node
            if (guidToIndex.ContainsKey(actor.GetID()))
            {
                MessageNodeIndex oldIndex = guidToIndex[actor.GetID()];
                if (indexToMovable.ContainsKey(oldIndex))
                {
                    indexToMovable.Remove(oldIndex);
                }
                guidToIndex.Remove(actor.GetID());
            }
        }

        /// <summary>
        /// Precondition: targetIndex must be free in indexToMovable, because Add throws
        /// ArgumentException otherwise. Any cell the actor held before is released first.
        /// </summary>
        private void Set(TransformConvertorController actor, MessageNodeIndex targetIndex)
        {
            // remove them from their node, if they have a node
            if (guidToIndex.ContainsKey(actor.GetID()))
            {
                MessageNodeIndex oldIndex = guidToIndex[actor.GetID()];
                indexToMovable.Remove(oldIndex);
                guidToIndex[actor.GetID()] = targetIndex;
            }
            else
            {
                guidToIndex.Add(actor.GetID(), targetIndex);
            }

            indexToMovable.Add(targetIndex, actor);

            // visualize if enabled
            VisualizeSpot(targetIndex);
        }

        private void VisualizeSpot(MessageNodeIndex index) {
            // enableVisualization is const false, so this returns at once; when it is enabled,
            // each cell gets at most one marker object.
            if (!enableVisualization || indexToVisualizer.ContainsKey(index)) {
                return;
            }
            Vector2d center = ChatUtils.IndexToCenteredGPSPoint(index, cellLength);
            GameObject visualizer = new GameObject("Spot " + index);
            TransformConvertorController.AddComponentButIgnoreTransformManager(visualizer, new GPSPoint(center.x, center.y), visualizer.name, 0);
            indexToVisualizer.Add(index, visualizer);
        }

        public void UpdateActorPosition(TransformConvertorController actor, GPSPoint targetLocation) {

            bool newSpot = false;

            int sourceRank = actor.GetRank();

            // calculate the targeted cell
            MessageNodeIndex targetIndex = ChatUtils.UnityToIndex(targetLocation, cellLength);

            // A move that stays inside the same cell returns here without calling SetOffset, so
            // the actor keeps its previous offset. Otherwise its old cell is released before the
            // target is examined, so the actor cannot block itself.
            if (guidToIndex.ContainsKey(actor.GetID())) {
                MessageNodeIndex oldIndex = guidToIndex[actor.GetID()];
                // if the node hasn't moved, do nothing
                if (oldIndex.Equals(targetIndex)) {
                    return;
                }
                else {
                    if (indexToMovable.ContainsKey(oldIndex)) {
                        indexToMovable.Remove(oldIndex);
                        guidToIndex.Remove(actor.GetID());
                    }
                }
            }

            // if my target is occupied...
            if (indexToMovable.ContainsKey(targetIndex)) {
                // my algorithm can either be this
                // 1. We chill that this guy is here
                // or this
                // 2. We kick the occupant out
                if (CanKickOccupantOut(sourceRank, targetIndex)) {
                    // KICK OUT machoooo
                    TransformConvertorController occupant = indexToMovable[targetIndex];
                    // The search is centered on the cell of the occupant's reported location.
                    // Rings never contain their center, so that cell is reached only through the
                    // preference check below, and only after some ring cell is found free.
                    MessageNodeIndex occupantOldIndex = ChatUtils.UnityToIndex(occupant.GetLocation(), cellLength);
                    // Ring k holds 8k cells, so up to 8+16+24+32+40 = 120 cells are checked before
                    // giving up.
                    for (int k = 1; k <= searchDepth; k++) {
                        Ring kthRing = GetKthRing(occupantOldIndex, k);
                        MessageNodeIndex kthEmptyIndex = GetEmptyCell(kthRing);
                        if (kthEmptyIndex != null && !kthEmptyIndex.Equals(targetIndex)) {

                            // if the old spot is open, prefer to go back there
                            if (!indexToMovable.ContainsKey(occupantOldIndex)) {
                                kthEmptyIndex = occupantOldIndex;
                            }

                            // Move the occupant first so offset is shared
                            actor.SetOffset(new Vector2d(targetLocation.latitude, targetLocation.longitude));
                            occupant.SetOffset(ChatUtils.IndexToCenteredGPSPoint(kthEmptyIndex, cellLength));
                            // Set on the occupant must come before Set on the actor. It removes
                            // the occupant's entry at targetIndex, and without that, adding the
                            // actor there would throw.
                            Set(occupant, kthEmptyIndex);
                            Set(actor, targetIndex);
                            return;
                        }
                    }
                    newSpot = true;
                }
                else {
                    // CHILL THAT GUY IS HERE
                    for (int k = 1; k <= searchDepth; k++) {
                        Ring kthRing = GetKthRing(targetIndex, k);
                        MessageNodeIndex kthEmptyIndex = GetEmptyCell(kthRing);
                        if (kthEmptyIndex != null) {
                            // The actor goes to the center of the free cell, not to its requested
                            // location.
                            actor.SetOffset(ChatUtils.IndexToCenteredGPSPoint(kthEmptyIndex, cellLength));
                            Set(actor, kthEmptyIndex);
                            return;
                        }
                    }
                    newSpot = true;
                }

            }
            else {
                // if my target's not occupied, everything's chill and I'll just go there
                actor.SetOffset(new Vector2d(targetLocation.latitude, targetLocation.longitude));
                Set(actor, targetIndex);
                return;
            }



            // if either we couldn't find a free node in the region
            // OR we couldn't kick our occupant out, MOVE TO ACTUAL target
            if (newSpot) {
                // In this fallback the actor moves to its raw target, but Set is not called, so
                // neither map records a cell for it.
                actor.SetOffset(new Vector2d(targetLocation.latitude, targetLocation.longitude));
            }

        }

        /// <summary>
        /// Returns the first free cell in ring order, so the ring's top-left corner is tried first;
        /// returns null when every cell is occupied.
        /// </summary>
        private MessageNodeIndex GetEmptyCell(Ring ring) {
            foreach (MessageNodeIndex index in ring.items) {
                if (!indexToMovable.ContainsKey(index)) {
                    return index;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns rings 1 through n, nearest first; an n below 1 gives an empty list.
        /// </summary>
        public static List<Ring> GetNRings(MessageNodeIndex origin, int n) {
            List<Ring> rings = new List<Ring>();
            for (int k = 1; k <= n; k++) {
                Ring current = GetKthRing(origin, k);
                rings.Add(current);
            }
            return rings;
        }

        /// <summary>
        /// Walks the square border at distance k clockwise from its top-left corner: top row, right
        /// side, bottom row, then left side, for 8k cells. For k = 1 around (0,0) the order is
        /// (-1,1), (0,1), (1,1), (1,0), (1,-1), (0,-1), (-1,-1), (-1,0). k must be at least 1; k =
        /// 0 yields the origin twice.
        /// </summary>
        public static Ring GetKthRing(MessageNodeIndex origin, int k) {

            List<MessageNodeIndex> items = new List<MessageNodeIndex>();

            // first row, step from center to right
            for (int i = origin.x - k; i <= origin.x + k; i++) {
                MessageNodeIndex newIndex = new MessageNodeIndex(i, origin.y + k);
                items.Add(newIndex);
            }
            // then right column, step from top to bottom
            for (int i = origin.y + k - 1; i >= origin.y - k + 1; i--) {
                MessageNodeIndex newIndex = new MessageNodeIndex(origin.x + k, i);
                items.Add(newIndex);
            }
            // then bottom row, step from right to left
            for (int i = origin.x + k; i >= origin.x - k; i--) {
                MessageNodeIndex newIndex = new MessageNodeIndex(i, origin.y - k);
                items.Add(newIndex);
            }
            // then first column, step from bottom to top
            for (int i = origin.y - k + 1; i <= origin.y + k - 1; i++) {
                MessageNodeIndex newIndex = new MessageNodeIndex(origin.x - k, i);
                items.Add(newIndex);
            }

            return new Ring(items);
        }

        /// <summary>
        /// Assumes targetCell is occupied; otherwise the indexer throws KeyNotFoundException.
        /// Because of &gt;=, ties go to the newcomer.
        /// </summary>
        private bool CanKickOccupantOut(int sourceRank, MessageNodeIndex targetCell) {
            TransformConvertorController occupant = indexToMovable[targetCell];
            int targetRank = occupant.GetRank();
            return sourceRank >= targetRank;
        }



    }
}
