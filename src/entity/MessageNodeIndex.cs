/*
 * A pair of integer x/y coordinates with value equality and a matching hash, so it can be used as
 * a dictionary key.
 */
namespace chat.entity
{
    public class MessageNodeIndex
    {
        public int x { get; private set; }
        public int y { get; private set; }

        public MessageNodeIndex(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return "x : " + x + ", y : " + y;
        }

        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if ((obj == null) || !this.GetType().Equals(obj.GetType()))
            {
                return false;
            }

            var nodeIndex = (MessageNodeIndex) obj;

            return x == nodeIndex.x && y == nodeIndex.y;
        }

        public override int GetHashCode()
        {
            // For example, x=2 and y=3 give 31*2+3 = 65. Large values wrap around silently in
            // unchecked arithmetic.
            int hash = x;
            hash = 31 * hash + y;
            return hash;
        }
        
    }
}
