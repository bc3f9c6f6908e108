/*
 * Three IComparer wrappers pass each comparison to the matching MessageBundle method, so List.Sort
 * can order bundles in descending order of recency, votes or unread comments.
 */
using System.Collections.Generic;

namespace chat.entity
{
    public class SortByNewest : IComparer<MessageBundle>
    {
        public int Compare(MessageBundle m1, MessageBundle m2)
        {
            return m1.CompareToByTime(m2);
        }
    }

    public class SortByPopular : IComparer<MessageBundle>
    {
        public int Compare(MessageBundle m1, MessageBundle m2)
        {
            return m1.CompareToByUpvotes(m2);
        }
    }
    public class SortByUnreadCommentCount : IComparer<MessageBundle>
    {
        public int Compare(MessageBundle m1, MessageBundle m2)
        {
            return m1.CompareToByUnreadComments(m2);
        }
    }
}
