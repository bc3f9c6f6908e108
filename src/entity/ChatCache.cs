using System.Collections.Generic;
using chat.api;

namespace chat.entity
{
    /// <summary>
    /// What this device already knows: which messages are photos, its own votes that the copies of
    /// the messages it holds do not count yet, and the profiles it has read.
    /// </summary>
    public class ChatCache
    {
        private HashSet<string> photoMessageIds = new HashSet<string>();
        public Dictionary<string, int> messageToUserVoteMap { get; private set; } = new Dictionary<string, int>();
        private Dictionary<string, ChatUserStatic> userIdToChatUserStatic = new Dictionary<string, ChatUserStatic>();

        public bool IsPhoto(string messageId)
        {
            return photoMessageIds.Contains(messageId);
        }

        public void MarkMessageAsPhoto(string messageId)
        {
            photoMessageIds.Add(messageId);
        }

        public void SetVote(string messageId, int voteDelta)
        {
            int vote;
            messageToUserVoteMap.TryGetValue(messageId, out vote);
            messageToUserVoteMap[messageId] = vote + voteDelta;
        }

        public bool ContainsDisplayName(string userId)
        {
            return userIdToChatUserStatic.ContainsKey(userId);
        }

        public string GetDisplayName(string userId)
        {
            return userIdToChatUserStatic[userId].displayName;
        }

        public void AddChatUserStatic(string userId, ChatUserStatic chatUserStatic)
        {
            userIdToChatUserStatic[userId] = chatUserStatic;
        }
    }
}
