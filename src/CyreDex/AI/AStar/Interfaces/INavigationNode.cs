using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CyreDex.AI.AStar.Interfaces
{
    /// <summary>
    /// A point of a navigation graph and the nodes it links to.
    /// </summary>
    public interface INavigationNode
    {
        Vector3 Position { get; set; }

        List<INavigationNode> AdjacentNode { get; }
    }
}
