using System.Collections.Generic;
using CyreDex.AI.AStar.Interfaces;

namespace CyreDex.AI.AStar
{
    /// <summary>
    /// The nodes of a navigation graph; connections run both ways.
    /// </summary>
    public class NavigationGraph
    {
        public NavigationGraph()
        {
            NodeList = new List<INavigationNode>();
        }

        public List<INavigationNode> NodeList { get; private set; }

        public void AddNode(INavigationNode node)
        {
            NodeList.Add(node);
        }

        /// <summary>
        /// Links the two nodes both ways; an existing link is not added twice.
        /// </summary>
        public void ConnectNodes(INavigationNode a, INavigationNode b)
        {
            if (!a.AdjacentNode.Contains(b))
                a.AdjacentNode.Add(b);
            if (!b.AdjacentNode.Contains(a))
                b.AdjacentNode.Add(a);
        }
    }
}
