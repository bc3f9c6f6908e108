/*
 * Smooths noisy GPS fixes by keeping the last five latitudes and longitudes in two parallel ring
 * buffers. AddGPSPoint writes each fix into the next slot. If the gap since the previous fix
 * reaches the limit, it overwrites every slot with the new fix. GetMedianGPS returns the median of
 * each axis on its own.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace chat.entity
{
    public class GPSSmoother
    {
        /// <summary>
        /// This is the gap, in the same units as the timestamps passed to AddGPSPoint, at which old
        /// samples are dropped. Because prevTimestamp starts at 0, a large first timestamp fills
        /// the whole buffer with the first fix.
        /// </summary>
        private const long maxTimeBetweenGPSPoints = 120000;

        private int bufferSize = 5;
        private double[] latitudes;
        private double[] longitudes;
        private long prevTimestamp;
        private int index;
        
        public GPSSmoother()
        {
            latitudes = new double[bufferSize];
            longitudes = new double[bufferSize];
            prevTimestamp = 0;
            index = 0;
        }

        public void AddGPSPoint(GPSPoint gpsPoint, long timestamp)
        {
            if (gpsPoint == null)
            {
                Debug.LogError("Provided GPSPoint was null!");
                return;
            }
            
            // The slot cycles 0,1,2,3,4,0,..., so each new fix overwrites the oldest of the five.
            int currentIndex = GetIndex();
            latitudes[currentIndex] = gpsPoint.latitude;
            longitudes[currentIndex] = gpsPoint.longitude;

            // Wipe history if there is a large gap between this and the last GPSPoint
            if (timestamp - prevTimestamp >= maxTimeBetweenGPSPoints)
            {
                for (int i = 0; i < bufferSize; i++)
                {
                    latitudes[i] = gpsPoint.latitude;
                    longitudes[i] = gpsPoint.longitude;
                }
            }
            prevTimestamp = timestamp;
            index++;
        }
        
        public GPSPoint GetMedianGPS()
        {
            // Latitude and longitude medians are taken separately, so the result can pair
            // coordinates from different fixes.
            double medianLat = GetMedian(latitudes);
            double medianLon = GetMedian(longitudes);
            return new GPSPoint(medianLat, medianLon);
        }

        private int GetIndex()
        {
            return index%bufferSize;
        }

        private double GetMedian(double[] sourceNumbers)
        {
            if (sourceNumbers == null || sourceNumbers.Length == 0)
                throw new System.Exception("Median of empty array not defined.");

            //make sure the list is sorted, but use a new array
            double[] sortedArray = (double[])sourceNumbers.Clone();
            // Sorting a clone leaves the ring buffer in insertion order, so later writes still
            // replace the oldest slot.
            Array.Sort(sortedArray);

            //get the median
            int size = sortedArray.Length;
            int mid = size / 2;
            // The buffer always holds 5 values, so mid is 2 and the odd branch is taken. For
            // example, {3,1,9,2,4} sorts to {1,2,3,4,9} and gives 3.
            double median = (size % 2 != 0) ? sortedArray[mid] : (sortedArray[mid] + sortedArray[mid - 1]) / 2.0d;
            return median;
        }
    }
}
