using System.Collections.Generic;
using CyreDex.AI.AStar;
using CyreDex.AI.AStar.Interfaces;

namespace CyreDex.AI.Pathfinding
{
    /// <summary>
    /// Shortest paths over a navigation graph by A*, with straight-line distance as both the
    /// step cost and the estimate.
    /// </summary>
    public class AStar
    {
        private readonly NavigationGraph m_graph;

        public AStar(NavigationGraph graph)
        {
            m_graph = graph;
        }

        /// <summary>
        /// The nodes from start to end inclusive, or an empty list when end cannot be reached.
        /// </summary>
        public List<INavigationNode> FindPath(INavigationNode start, INavigationNode end)
        {
            var cameFrom = new Dictionary<INavigationNode, INavigationNode>();
            var costSoFar = new Dictionary<INavigationNode, float>();
            var open = new List<INavigationNode>();
            var closed = new HashSet<INavigationNode>();
            costSoFar[start] = 0;
            open.Add(start);

            while (open.Count > 0)
            {
                // The open node with the lowest cost plus estimate; a linear scan is enough for
                // road graphs of a few hundred nodes.
                int best = 0;
                for (int i = 1; i < open.Count; i++)
                {
                    if (Score(open[i], end, costSoFar) < Score(open[best], end, costSoFar))
                        best = i;
                }

                INavigationNode current = open[best];
                if (current == end)
                    return BuildPath(cameFrom, end);

                open.RemoveAt(best);
                closed.Add(current);

                foreach (INavigationNode next in current.AdjacentNode)
                {
                    if (closed.Contains(next))
                        continue;

                    float cost = costSoFar[current] + (next.Position - current.Position).Length();
                    float known;
                    if (costSoFar.TryGetValue(next, out known))
                    {
                        if (cost >= known)
                            continue;
                    }
                    else
                    {
                        open.Add(next);
                    }

                    costSoFar[next] = cost;
                    cameFrom[next] = current;
                }
            }

            return new List<INavigationNode>();
        }

        private static float Score(INavigationNode node, INavigationNode end, Dictionary<INavigationNode, float> costSoFar)
        {
            return costSoFar[node] + (end.Position - node.Position).Length();
        }

        private static List<INavigationNode> BuildPath(Dictionary<INavigationNode, INavigationNode> cameFrom, INavigationNode end)
        {
            var path = new List<INavigationNode> { end };
            INavigationNode node;
            while (cameFrom.TryGetValue(path[path.Count - 1], out node))
            {
                path.Add(node);
            }
            path.Reverse();
            return path;
        }
    }
}
