using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CyreDex.AI.AStar.Interfaces;

namespace CyreDex.AI.AStar
{
    /// <summary>
    /// A navigation graph node at a position, with an id and its neighbours.
    /// </summary>
    public class NavigationNode : INavigationNode
    {
        public NavigationNode(Vector3 position)
        {
            Position = position;
            AdjacentNode = new List<INavigationNode>();
        }

        public int ID { get; set; }

        public Vector3 Position { get; set; }

        public List<INavigationNode> AdjacentNode { get; private set; }
    }
}
