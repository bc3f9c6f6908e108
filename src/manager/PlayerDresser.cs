/*
 * An empty class: its constructor has no body and it holds no state.
 */
namespace chat.manager
{
    public class PlayerDresser
    {
        public PlayerDresser()
        {
        }
    }
}
