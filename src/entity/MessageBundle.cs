/*
 * Bundles one message's content, id, topic and geo location with a mutable unread-comment count.
 * Its three comparison methods return -1 when this bundle should come first. The sorters use them
 * to order bundles as newest, most-voted or most-unread first.
 */
using chat.api;
using com.draconianmarshmallows.geofire;

namespace chat.entity
{
    public class MessageBundle
    {
        public readonly ChatMessageLocationContent chatMessageLocationContent;
        public readonly string messageId;
        public readonly string topic;
        public readonly GeoLocation location;
        /// <summary>
        /// This count is not set by the constructor, so it starts at 0 until a caller assigns it.
        /// </summary>
        public int unreadCommentCount;

        public MessageBundle(ChatMessageLocationContent chatMessageLocationContent, 
            string messageId, GeoLocation location, string topic)
        {
            this.chatMessageLocationContent = chatMessageLocationContent;
            this.messageId = messageId;
            this.location = location;
            this.topic = topic;
        }

        //Latest first
        public int CompareToByTime(MessageBundle that)
        {
            // For example, created 200 against 100 returns -1, so the bundle created at 200 sorts
            // ahead. Equal values return 0, and their relative order after sorting is then not
            // fixed.
            if (chatMessageLocationContent.created > that.chatMessageLocationContent.created)
            {
                return -1;
            }

            if (chatMessageLocationContent.created == that.chatMessageLocationContent.created)
            {
                return 0;
            }

            return 1;
        }

        //Most votes first
        public int CompareToByUpvotes(MessageBundle that)
        {
            // A higher vote count gives -1, which puts the most-voted bundle first in ascending
            // sorts.
            if (chatMessageLocationContent.votes > that.chatMessageLocationContent.votes)
            {
                return -1;
            }

            if (chatMessageLocationContent.votes == that.chatMessageLocationContent.votes)
            {
                return 0;
            }

            return 1;
        }

        //Most unread comments first
        public int CompareToByUnreadComments(MessageBundle that)
        {
            // A higher unread count gives -1, so bundles with more unread comments come first.
            if (unreadCommentCount > that.unreadCommentCount)
            {
                return -1;
            }

            if (unreadCommentCount == that.unreadCommentCount)
            {
                return 0;
            }

            return 1;
        }
    }
}
