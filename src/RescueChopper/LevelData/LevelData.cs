/*
 * Builds a navigation graph from a list of node positions and a list of edges, keeps a subset of
 * nodes as ground nodes, and answers position lookups and random picks against that graph. The
 * constructor needs its two loops in this order, because edges are resolved to nodes by exact
 * position through FindNode, so every node must already be added. Each position lookup scans the
 * whole node list. An AStar processor is created over the same graph for callers to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using CyreDex.AI.Pathfinding;
using CyreDex.AI.AStar;
using RescueChopper.Editor;
using CyreDex.AI.AStar.Interfaces;
using System.Xml.Serialization;
using CyreDex.Helper;
namespace RescueChopper.LevelData
{
    public class LevelData
    {
        public NavigationGraph RoadGraph { get; set; } 
        public AStar AStarProcessor { get; set; }

        List<NavigationNode> GroundNodes { get; set; }

        public List<Vector3> OrbPoints { get; set; }

        /// <summary>
        /// Running ID counter: nodes get 1, 2, 3… in input order, and the counter goes back to 1
        /// when the constructor finishes.
        /// </summary>
        int id = 1;

        public LevelData(List<Vector3> nodes, List<Edge> edges,List<Vector3> orbPoints)
        {
            RoadGraph = new NavigationGraph();
            GroundNodes = new List<NavigationNode>();

            AStarProcessor = new AStar(RoadGraph);

            OrbPoints = orbPoints;

            foreach (Vector3 point in nodes)
            {
                NavigationNode node = new NavigationNode(point);
                RoadGraph.AddNode(node);
                node.ID = id;

                id++;

                // Ground nodes sit at exactly Y = 0 and lie more than 1500 units from the origin.
                // For example, (1200, 0, 1000) has length about 1562 and qualifies, while (1000,
                // 0, 1000), at about 1414, does not.
                if (node.Position.Y == 0)
                {
                    if (node.Position.Length() > 1500)
                    {
                        GroundNodes.Add(node);
                    }
                }
            }

            foreach (Edge edge in edges)
            {
                // Endpoints are matched by exact Vector3 equality, so an edge position that
                // differs even slightly from every node gives null here.
                NavigationNode startNode = FindNode(edge.Start);
                NavigationNode endNode = FindNode(edge.End);

                RoadGraph.ConnectNodes(startNode, endNode);
            }

            id = 1;
        }

        /// <summary>
        /// Returns true when the node lies outside a box that spans -2500 to 2500 in X and Z and
        /// -10 to 10 in Y. For example, (3000, 0, 0) is outside and returns true.
        /// </summary>
        private bool IsNearPeriphery(NavigationNode node)
        {
            BoundingBox bbox = new BoundingBox(new Vector3(-2500, -10, -2500), new Vector3(2500, 10, 2500));

            if (bbox.Contains(node.Position) == ContainmentType.Disjoint)
                return true;

            return false;
        }

        private NavigationNode FindNode(Vector3 position)
        {
            foreach (NavigationNode node in RoadGraph.NodeList)
            {
                if (node.Position == position)
                    return node;
            }

            return null;
        }

        public NavigationNode FindNearestNodeToPoint(Vector3 position)
        {
            // The search starts from element 0, so the graph needs at least one node. Only a
            // strictly shorter distance replaces the current best, so a tie goes to the earlier
            // node.
            NavigationNode nearestNode = RoadGraph.NodeList[0] as NavigationNode;

            float distanceToBeat = Single.MaxValue;

            foreach (NavigationNode node in RoadGraph.NodeList)
            {
                Vector3 offset = position - node.Position;
                if (offset.Length() < distanceToBeat)
                {
                    nearestNode = node;

                    distanceToBeat = offset.Length();
                }
            }

            return nearestNode;
        }

        //Will act as a requestor of information, to save on the road asset count.
        public List<Vector3> GetBranchingPoints(Vector3 branchPoint)
        {
            // The point is first flattened to Y = 0 and then tried as given, so a ground node at
            // the same X and Z wins over a raised one; one of the two must exist.
            NavigationNode node = FindNode(new Vector3(branchPoint.X, 0, branchPoint.Z));

            if (node == null)
                node = FindNode(branchPoint);

            List<Vector3> branchPoints = new List<Vector3>();

            foreach (NavigationNode adjacent in node.AdjacentNode)
            {
                branchPoints.Add(adjacent.Position);
            }

            return branchPoints;
        }

        public INavigationNode GetRandomNode()
        {
            return RoadGraph.NodeList[RandomHelper.GetRandomInt(0,RoadGraph.NodeList.Count - 1)];
        }
        //Get Random Node (for police cars)
        public INavigationNode GetRandomGroundNode()
        {
            return GroundNodes[RandomHelper.GetRandomInt(0, GroundNodes.Count - 1)];
        }

        internal INavigationNode GetNode(Vector3 branchPoint)
        {
            // Uses the same flattened-then-exact lookup as GetBranchingPoints, and returns null
            // when neither position matches a node.
            NavigationNode node = FindNode(new Vector3(branchPoint.X,0,branchPoint.Z));

            if (node == null)
                node = FindNode(branchPoint);

            return node;
        }

        public Vector3 GetRandomOrbPoint()
        {
            return OrbPoints[RandomHelper.GetRandomInt(0, OrbPoints.Count - 1)];
        }
    }
}
