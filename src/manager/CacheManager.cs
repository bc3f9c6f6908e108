/*
 * Creates one ChatCache at construction and exposes it with a private setter.
 */
using chat.entity;

namespace chat.manager
{
    public class CacheManager
    {
        public ChatCache chatCache { get; private set; }

        public CacheManager()
        {
            this.chatCache = new ChatCache();
        }
    }
}
