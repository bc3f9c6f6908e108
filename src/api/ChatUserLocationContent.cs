using System.Collections.Generic;

namespace chat.api
{
    /// <summary>
    /// The content of a user's entry in the geo users collection: skin, time of the last action and
    /// whether the user shows on the map (false is ghost mode).
    /// </summary>
    public class ChatUserLocationContent : BaseLocationContent
    {
        public string skinName;
        public long lastAction;
        public bool isVisible;

        private object serverTimestamp;

        public ChatUserLocationContent(string skinName, object serverTimestamp, bool isVisible)
        {
            this.skinName = skinName;
            this.serverTimestamp = serverTimestamp;
            this.isVisible = isVisible;
        }

        public ChatUserLocationContent(string skinName, long lastAction, bool isVisible)
        {
            this.skinName = skinName;
            this.lastAction = lastAction;
            this.isVisible = isVisible;
        }

        public override Dictionary<string, object> toMap()
        {
            var output = base.toMap();
            output.Add("skinName", skinName);
            output.Add("lastAction", serverTimestamp ?? lastAction);
            output.Add("isVisible", isVisible);
            return output;
        }
    }
}
