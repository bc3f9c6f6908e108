// Stand-in for the GeoFire port for Unity (com.draconianmarshmallows.geofire.GeoQuery): reports
// the keys of a GeoFire whose location lies within a radius (great-circle distance, km) of a
// centre, driven by the database's child events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Database;
using UnityEngine;

namespace com.draconianmarshmallows.geofire
{
    public class GeoQuery
    {
        private const double EarthRadiusKm = 6371.0088;

        public Action<string, GeoLocation> keyEnteredListeners;
        public Action<string, GeoLocation> keyMovedListeners;
        public Action<string> keyExitedListeners;
        public Action geoQueryReadyListeners;
        public Action<DatabaseError> geoQueryErrorListeners;

        private class Entry
        {
            public GeoLocation location;
            public string json;
            public bool inside;
        }

        private readonly GeoFire geoFire;
        private GeoLocation center;
        private readonly double radius;
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private bool listening;

        public GeoQuery(GeoFire geoFire, GeoLocation center, double radius)
        {
            this.geoFire = geoFire;
            this.center = center;
            this.radius = radius;
        }

        /// <summary>
        /// Reads the current entries (entered for each one inside, then ready) and follows later
        /// child events. The initial read's continuation is queued before the events attaching
        /// queues, so they find those entries known and unchanged.
        /// </summary>
        public void initializeListeners()
        {
            if (listening)
            {
                return;
            }
            listening = true;
            DatabaseReference reference = geoFire.getDatabaseReference();
            // GeoFire proper limits its database queries to geohash ranges around the centre; here
            // every child of the reference is read and followed, so the distance test in IsInside
            // alone decides which keys count.
            reference.GetValueAsync().ContinueWith(OnInitialValue, TaskScheduler.Current);
            reference.ChildAdded += OnChildAdded;
            reference.ChildChanged += OnChildChanged;
            reference.ChildRemoved += OnChildRemoved;
        }

        public GeoLocation getCenter()
        {
            return center;
        }

        public void setCenter(GeoLocation center)
        {
            this.center = center;
            QueueReevaluate();
        }

        private void OnInitialValue(Task<DataSnapshot> task)
        {
            if (task.IsFaulted)
            {
                Debug.LogError("GeoQuery: reading " + geoFire.getDatabaseReference().Key + " failed: " + task.Exception.GetBaseException().Message);
                return;
            }
            foreach (DataSnapshot child in task.Result.Children)
            {
                Update(child);
            }
            if (geoQueryReadyListeners != null)
            {
                geoQueryReadyListeners();
            }
        }

        private void OnChildAdded(object sender, ChildChangedEventArgs args)
        {
            if (!HasError(args))
            {
                Update(args.Snapshot);
            }
        }

        private void OnChildChanged(object sender, ChildChangedEventArgs args)
        {
            if (!HasError(args))
            {
                Update(args.Snapshot);
            }
        }

        private void OnChildRemoved(object sender, ChildChangedEventArgs args)
        {
            if (!HasError(args))
            {
                Remove(args.Snapshot.Key);
            }
        }

        private bool HasError(ChildChangedEventArgs args)
        {
            if (args.DatabaseError == null)
            {
                return false;
            }
            if (geoQueryErrorListeners != null)
            {
                geoQueryErrorListeners(args.DatabaseError);
            }
            return true;
        }

        /// <summary>
        /// A new or changed entry: entered when it comes inside, moved when it changes while
        /// inside, exited when it leaves. An entry that no longer parses counts as removed.
        /// </summary>
        private void Update(DataSnapshot snapshot)
        {
            string key = snapshot.Key;
            string json = snapshot.GetRawJsonValue();
            Entry old;
            entries.TryGetValue(key, out old);
            if (old != null && old.json == json)
            {
                return;
            }
            GeoLocation location;
            try
            {
                location = GeoFire.getLocationValue(snapshot, geoFire.parser);
            }
            catch (Exception e)
            {
                Debug.LogError("GeoQuery: could not parse " + key + ": " + e);
                location = null;
            }
            if (location == null)
            {
                Remove(key);
                return;
            }
            var entry = new Entry { location = location, json = json, inside = IsInside(location) };
            entries[key] = entry;
            bool wasInside = old != null && old.inside;
            if (entry.inside && !wasInside)
            {
                if (keyEnteredListeners != null)
                {
                    keyEnteredListeners(key, location);
                }
            }
            else if (entry.inside)
            {
                if (keyMovedListeners != null)
                {
                    keyMovedListeners(key, location);
                }
            }
            else if (wasInside)
            {
                if (keyExitedListeners != null)
                {
                    keyExitedListeners(key);
                }
            }
        }

        private void Remove(string key)
        {
            Entry old;
            if (!entries.TryGetValue(key, out old))
            {
                return;
            }
            entries.Remove(key);
            if (old.inside && keyExitedListeners != null)
            {
                keyExitedListeners(key);
            }
        }

        /// <summary>
        /// The new centre applies at once to later events; the entered / exited calls for the
        /// known entries are queued, like every other GeoFire callback.
        /// </summary>
        private void QueueReevaluate()
        {
            Task.Factory.StartNew(Reevaluate, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
        }

        private void Reevaluate()
        {
            foreach (string key in entries.Keys.ToList())
            {
                Entry entry;
                if (!entries.TryGetValue(key, out entry))
                {
                    continue;
                }
                bool inside = IsInside(entry.location);
                if (inside == entry.inside)
                {
                    continue;
                }
                entry.inside = inside;
                if (inside && keyEnteredListeners != null)
                {
                    keyEnteredListeners(key, entry.location);
                }
                else if (!inside && keyExitedListeners != null)
                {
                    keyExitedListeners(key);
                }
            }
        }

        private bool IsInside(GeoLocation location)
        {
            return Distance(center, location) <= radius;
        }

        /// <summary>
        /// Great-circle distance in kilometres (haversine, mean Earth radius).
        /// </summary>
        private static double Distance(GeoLocation a, GeoLocation b)
        {
            double dLat = (b.latitude - a.latitude) * Math.PI / 180;
            double dLon = (b.longitude - a.longitude) * Math.PI / 180;
            double lat1 = a.latitude * Math.PI / 180;
            double lat2 = b.latitude * Math.PI / 180;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusKm * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }
    }
}
