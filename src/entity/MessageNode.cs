/*
 * Collects the messages in one map cluster, grouped by tag. For each tag it keeps private copies
 * of the message points, the running latitude and longitude sums, the average center and the
 * bundles in arrival order. Every message is also indexed by id. AddMessagePoint updates all of
 * these together, and an overall center is recomputed across tags after each add. The query
 * methods accept TopicManager.NO_FILTER to mean every tag; any other tag must already be present.
 */
using System.Linq;
using System.Collections.Generic;
using chat.utils;
using chat.manager;

namespace chat.entity
{
	public class MessageNode
	{
	    /// <summary>
	    /// Maps each tag to the points added under it. Each list's length is also the message count
	    /// that the centers divide by.
	    /// </summary>
	    public Dictionary<string, List<GPSPoint>> messagesXYPoints { get; private set; }
	    /// <summary>
	    /// This is the mean of every point across all tags, refreshed in UpdateSumAndCenters.
	    /// </summary>
	    private GPSPoint allCenter;
	    private Dictionary<string, double> tagToLatitudeSum;
	    private Dictionary<string, double> tagToLongitudeSum;
	    /// <summary>
	    /// This is the mean point per tag, replaced by a new GPSPoint on each add.
	    /// </summary>
	    private Dictionary<string, GPSPoint> tagToCenter;
	    public Dictionary<string, MessageBundle> messageBundles { get; private set;}
        /// <summary>
        /// Keeps per-tag bundle lists in arrival order, next to messageBundles, which is keyed by
        /// message id.
        /// </summary>
        public Dictionary<string, List<MessageBundle>> topicToMessageBundles { get; private set;}
	   
	    public MessageNode(string tag, GPSPoint messagePoint, MessageBundle messageBundle)
		{
		    messagesXYPoints = new Dictionary<string, List<GPSPoint>>();
            tagToLatitudeSum = new Dictionary<string, double>();
            tagToLongitudeSum = new Dictionary<string, double>();
            tagToCenter = new Dictionary<string, GPSPoint>();
            messageBundles = new Dictionary<string, MessageBundle>();
            topicToMessageBundles = new Dictionary<string, List<MessageBundle>>();
		    // A node never exists empty, because the constructor adds its first message right
		    // away.
		    AddMessagePoint(tag, messagePoint, messageBundle);
		}

	    public GPSPoint[] GetPoints(string tag)
	    {
	        // For NO_FILTER the lists of every tag are joined into one array, in dictionary order.
	        if (tag.Equals(TopicManager.NO_FILTER))
	        {
	            int totalPoints = 0;
	            foreach (var pointList in messagesXYPoints.Values)
	            {
	                totalPoints += pointList.Count;
	            }

	            // The array is sized first from the summed list lengths, so the copy loop fills it
	            // exactly.
	            GPSPoint[] coordinates = new GPSPoint[totalPoints];
	            int allIndex = 0;
	            foreach (var pointList in messagesXYPoints.Values)
                {
                    for (int j = 0; j < pointList.Count; j++)
                    {
                        // New GPSPoint instances are returned, so callers cannot change the stored
                        // points.
                        coordinates[allIndex] = new GPSPoint(pointList[j].latitude, pointList[j].longitude);
                        allIndex++;
                    }
                }
                
	            return coordinates;
	        }

	        // Indexing the dictionary throws KeyNotFoundException if the tag has no points.
	        GPSPoint[] fArray = new GPSPoint[messagesXYPoints[tag].Count];
	        for (int i = 0; i < messagesXYPoints[tag].Count; i++)
	        {
	            fArray[i] = new GPSPoint(messagesXYPoints[tag][i].latitude, messagesXYPoints[tag][i].longitude);
	        }
	        return fArray;
	    }

	    private void AddToXYPoints(string tag, GPSPoint xy)
	    {
	        if (messagesXYPoints.ContainsKey(tag))
	        {
	            messagesXYPoints[tag].Add(xy);
	        }
	        else
	        {
	            List<GPSPoint> gpsPoints = new List<GPSPoint>();
	            gpsPoints.Add(xy);
	            messagesXYPoints.Add(tag, gpsPoints);
	        }
	    }

	    public bool ContainsMessageBundle(MessageBundle messageBundle)
	    {
	        return messageBundles.ContainsKey(messageBundle.messageId);
	    }

	    /// <summary>
	    /// This must run after AddToXYPoints, because the divisions use the list count that already
	    /// includes the new point.
	    /// </summary>
	    private void UpdateSumAndCenters(string tag, GPSPoint messagePoint)
	    {
	        //Update Sum
            if (tagToLatitudeSum.ContainsKey(tag))
            {
                tagToLatitudeSum[tag] += messagePoint.latitude;
                tagToLongitudeSum[tag] += messagePoint.longitude;
            }
            else
            {
                tagToLatitudeSum.Add(tag, messagePoint.latitude);
                tagToLongitudeSum.Add(tag, messagePoint.longitude);
            }


            //Update Tag Center
            double latitude = tagToLatitudeSum[tag]/ messagesXYPoints[tag].Count;
            // For example, latitudes 10 and 20 under one tag give a sum of 30 over a count of 2,
            // so the center latitude is 15.
            double longitude = tagToLongitudeSum[tag]/ messagesXYPoints[tag].Count;
	        if (tagToCenter.ContainsKey(tag))
	        {
	            tagToCenter[tag] = new GPSPoint(latitude, longitude);
	        }
	        else
	        {
	            tagToCenter.Add(tag, new GPSPoint(latitude, longitude));
	        }


            //Update All Center
            int totalMessageCount = 0;
	        // The overall center is rebuilt from the per-tag sums. For example, tag A with sum 30
	        // over 2 points and tag B with 40 over 1 point give 70/3.
	        double totalLatitude = 0;
	        double totalLongitude = 0;
	        foreach (KeyValuePair<string, double> entry in tagToLatitudeSum)
	        {
	            totalLatitude += entry.Value;
	        }
            foreach (KeyValuePair<string, double> entry in tagToLongitudeSum)
            {
                totalLongitude += entry.Value;
            }
	        foreach (var points in messagesXYPoints)
	        {
	            totalMessageCount += points.Value.Count;
	        }
	        // totalMessageCount is at least 1 here, because the current point was just added.
	        allCenter = new GPSPoint(totalLatitude / totalMessageCount, totalLongitude / totalMessageCount);
        }

	    /// <summary>
	    /// Adds one message to the id index, the point list, the topic list and the centers, in
	    /// that order.
	    /// </summary>
	    public void AddMessagePoint(string tag, GPSPoint messagePoint, MessageBundle messageBundle)
	    {
	        //Points will be shared between nodes, which can cause issues when adjusting position
	        //so we need to create a new instance to break the reference chain
	        messagePoint = new GPSPoint(messagePoint.latitude, messagePoint.longitude);

            //Always add to all tag
            messageBundles.Add(messageBundle.messageId, messageBundle);
            // Adding the same message id twice makes Dictionary.Add throw before any of these
            // lists change.
            AddToXYPoints(tag, messagePoint);

	        // This local list shadows the messageBundles property and only seeds the new tag's
	        // entry.
	        if (topicToMessageBundles.ContainsKey(tag))
	        {
	            topicToMessageBundles[tag].Add(messageBundle);
	        }
	        else
	        {
	            List<MessageBundle> messageBundles = new List<MessageBundle>();
	            messageBundles.Add(messageBundle);
	            topicToMessageBundles.Add(tag, messageBundles);
	        }

	        // Centers are updated last, so every count they use already includes this message.
	        UpdateSumAndCenters(tag, messagePoint);
        }

	    public GPSPoint GetCenter(string topic)
	    {
	        if (topic.Equals(TopicManager.NO_FILTER))
	        {
	            // NO_FILTER returns the cross-tag center. Any other topic must be a tag that was
	            // already added.
	            return allCenter;
	        }
            return tagToCenter[topic];
	    }

	    public bool ContainsMessagesOfTag(string tag)
	    {
	        if (tag.Equals(TopicManager.NO_FILTER))
	        {
	            return true;
	        }
	        // A linear scan over the tag keys, which gives the same result as ContainsKey.
	        foreach (var entry in messagesXYPoints.Keys)
	        {
	            if (entry.Equals(tag))
	            {
	                return true;
	            }
	        }
	        return false;

	    }

	    public int GetCount(string tag)
	    {
	        if (tag.Equals(TopicManager.NO_FILTER))
	        {
	            int totalCount = 0;
	            foreach (var entry in messagesXYPoints.Values)
	            {
	                totalCount += entry.Count;
	            }

	            return totalCount;
	        }

	        // For a tag, the count is the length of that tag's point list.
	        return messagesXYPoints[tag].Count;
	    }

	    public List<MessageBundle> GetMessageIds(string topic)
	    {

            if (topic.Equals(TopicManager.NO_FILTER))
	        {
	            // The bundles are gathered into a fresh list, tag by tag.
	            List<MessageBundle> idOfAllmessageBundles = new List<MessageBundle>();
	            foreach (var messageBundleList in topicToMessageBundles.Values)
	            {
	                foreach (var messageBundle in messageBundleList)
	                {
	                    idOfAllmessageBundles.Add(messageBundle);
	                }
	            }
	            return idOfAllmessageBundles;
	        }
	        // ToList returns a copy, so callers can sort or trim it without changing the node.
	        return topicToMessageBundles[topic].ToList<MessageBundle>();
	    }

	    public double GetNodeDistance(GPSPoint messagePosition)
	    {
	        // Distance is always measured to the overall center, whatever filter is active.
	        return GPSHelpers.FastDistance(messagePosition, allCenter);
	    }
    }
}
