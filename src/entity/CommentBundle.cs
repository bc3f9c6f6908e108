/*
 * Pairs a comment with its id; both are read-only and fixed at construction.
 */
using chat.api;

namespace chat.entity
{
    public class CommentBundle
    {
        public readonly string commentId;
        public readonly ChatComment chatComment;

        public CommentBundle(string commentId, ChatComment chatComment)
        {
            this.commentId = commentId;
            this.chatComment = chatComment;
        }
    }
}
