using System.Collections.Generic;
using chat.entity;

namespace chat.controller
{
    /// <summary>
    /// The cells of one square ring around a cell of TransformManager's grid, in search order.
    /// </summary>
    public class Ring
    {
        public readonly List<MessageNodeIndex> items;

        public Ring(List<MessageNodeIndex> items)
        {
            this.items = items;
        }
    }
}
