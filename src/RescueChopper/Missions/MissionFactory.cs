/*
 * Builds randomised missions over the level's navigation graph and registers them with the
 * MissionManager. CreateRandomMission rotates between checkpoint, race and orb missions using
 * missionNumberBase. That counter advances only when a mission is actually added, so a rejected
 * attempt retries the same kind on the next call. Checkpoint and race missions follow an A* route
 * between two random ground nodes from the bool GeneratePath, while orb missions scatter distinct
 * orb points. Each creator rejects a start near an existing mission's StartPoint, and ground-level
 * points are lifted at least 50 units. ChangePathBranch and AllAheadFull edit an existing point
 * list in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CyreDex.AI.AStar.Interfaces;
using RescueChopper.GameStateAndEvents;
using RescueChopper.LevelData;
using RescueChopper.Physics;
using CyreDex.Helper;
using CyreDex.Events;
using System.Linq;



namespace RescueChopper.Missions
{
    public static class MissionFactory
    {
        #region
        /// <summary>
        /// Tolerance passed to NickMathHelper.AlmostEquals when a new start is compared with
        /// existing missions' start points, and also with end points in the random-walk generator.
        /// </summary>
        private static float missionSpacing = 400;
        /// <summary>
        /// Target length for the list-returning GeneratePath: 8000 plus an offset drawn between
        /// -4000 and 4000.
        /// </summary>
        private static float desiredMissionLength = 8000;
        private static float desiredMissionLengthVariance = 4000;
        #endregion

        /// <summary>
        /// Counts the missions created here and drives the type rotation in CreateRandomMission.
        /// </summary>
        private static int missionNumberBase = 0;

        // Must be junction only.. at least for second pass...
        public static void CreateOrbMission(GameState gameState, LevelData.LevelData levelData, MissionManager missionManager, RescueChopper.Physics.GamePhysicsManager physicsManager, EventManager eventManager)
        {
            // pick random start at junction
            Vector3 start = levelData.GetRandomGroundNode().Position;
            // A start too close to any existing mission start cancels the attempt, with no retry
            // and no increment of the count.
            foreach (Mission m in missionManager.Missions)
                if (NickMathHelper.AlmostEquals (start,m.StartPoint, missionSpacing))
                    return;

            List<Vector3> orbPath = new List<Vector3>();
            // The first orb sits 50 units above the chosen ground node and counts toward numorbs.
            orbPath.Add(start + new Vector3(0, 50, 0));

            int numorbs = RandomHelper.GetRandomInt(40, 100);
            // Only distinct orb points are added, so drawing continues until numorbs different
            // points are gathered.
            while (orbPath.Count < numorbs)
            {
                Vector3 nextorb = levelData.GetRandomOrbPoint();
                if (!orbPath.Contains(nextorb))
                    orbPath.Add(nextorb);
            }

            // Integer division: 57 orbs passes 5 and 40 orbs passes 4.
            OrbMission newmission = new OrbMission( missionManager, eventManager,orbPath, numorbs/10);

            missionManager.AddMission(newmission);
            missionNumberBase++;
        }

        public static void CreateCheckPointMission(GameState gameState, LevelData.LevelData levelData, MissionManager missionManager, RescueChopper.Physics.GamePhysicsManager physicsManager, EventManager eventManager)
        {
            List<Vector3> missionPoints;

            if (!GeneratePath(levelData, missionManager, out missionPoints))
                return;

            CheckpointMission newmission = new CheckpointMission(gameState, missionManager, missionPoints, eventManager);

            missionManager.AddMission(newmission);
            missionNumberBase++;
        }

        public static void CreateRaceMission(LevelData.LevelData levelData, MissionManager missionManager, RescueChopper.Physics.GamePhysicsManager physicsManager, EventManager eventManager)
        {
            List<Vector3> missionPoints;

            if (!GeneratePath(levelData, missionManager, out missionPoints))
                return;

            AccuracyMission newmission = new AccuracyMission(missionManager, missionPoints, eventManager);

            missionManager.AddMission(newmission);
            missionNumberBase++;
        }

        public static void CreateRandomMission(GameState gameState, LevelData.LevelData levelData, MissionManager missionManager, RescueChopper.Physics.GamePhysicsManager physicsManager, EventManager eventManager)
        {
            // missionNumberBase starts at 0 and only grows, so the remainder cycles 0, 1, 2, which
            // selects checkpoint, race and then orb.
            int missionTypeIndex = missionNumberBase % 3;

            switch (missionTypeIndex)
            {
                case 0:
                    CreateCheckPointMission(gameState, levelData, missionManager, physicsManager, eventManager);
                    break;
                case 1:
                    CreateRaceMission(levelData, missionManager, physicsManager, eventManager);
                    break;
                case 2:
                    CreateOrbMission(gameState, levelData, missionManager, physicsManager, eventManager);
                    break;
                default:
                    break;
            }
        }

        #region mission Generation
        /// <summary>
        /// Returns false, with an empty path, in three cases: both random nodes share a position,
        /// the A* route has fewer than 12 nodes, or the start is within missionSpacing of a mission
        /// start. Callers then skip creating a mission.
        /// </summary>
        public static bool GeneratePath(LevelData.LevelData levelData, MissionManager missionManager, out List<Vector3> path)
        {
            path = new List<Vector3>();
            INavigationNode start;
            INavigationNode end;

            start = levelData.GetRandomGroundNode();
            end   = levelData.GetRandomGroundNode();

            if (start.Position == end.Position)
                return false;

            List<INavigationNode> nodepath = levelData.AStarProcessor.FindPath(start,end);

            // try again
            if (nodepath.Count < 12)
                return false;

            foreach (Mission m in missionManager.Missions)
                if (NickMathHelper.AlmostEquals(start.Position, m.StartPoint, missionSpacing))
                    return false;

            foreach (INavigationNode node in nodepath)
            {
                // The assignment writes the raised position back into the node, so the shared
                // navigation graph keeps it. On later paths that node's Y is no longer 0, so it is
                // not raised again.
                if (node.Position.Y == 0)
                    path.Add(node.Position = node.Position + new Vector3(0, RandomHelper.GetRandomFloat(50, 100), 0));
                else
                    path.Add(node.Position);
            }

            return true;
        }

        /// <summary>
        /// Random-walk variant. It starts at a ground node clear of every mission's start and end
        /// and steps to a random neighbour. It then extends the walk with PickNextNode until the
        /// summed segment lengths reach the target or the walk stalls.
        /// </summary>
        public static List<Vector3> GeneratePath(LevelData.LevelData levelData, MissionManager missionManager)
        {
            List<Vector3> path = new List<Vector3>();
            INavigationNode start = levelData.GetRandomGroundNode();

            // look backwards for another mission.
            bool goagain = true;
            // Redraws until the start is clear of both ends of every existing mission. There is no
            // limit on attempts.
            while (goagain)
            {
                goagain = false;
                start = levelData.GetRandomGroundNode();
                foreach (Mission m in missionManager.Missions)
                {
                    if (NickMathHelper.AlmostEquals(start.Position, m.StartPoint, missionSpacing))
                        goagain = true;
                    if (NickMathHelper.AlmostEquals(start.Position, m.EndPoint, missionSpacing))
                        goagain = true;
                }
            }

            path.Add(start.Position);
            float missionLength = 0;

            INavigationNode curNode = start;
            INavigationNode nextNode = PickRandomAdjacentNode(curNode);
            path.Add(nextNode.Position);
            missionLength += (nextNode.Position - start.Position).Length();
            
            // For example, an offset of -2500 gives a target of 5500. The last step can carry the
            // total past the target.
            float desiredLength = desiredMissionLength + RandomHelper.GetRandomFloat(-desiredMissionLengthVariance, desiredMissionLengthVariance);

            INavigationNode nextAlong;
            while (missionLength < desiredLength)
            {
                // Passes the node just reached and the one before it, so the heading runs from
                // curNode to nextNode.
                nextAlong = PickNextNode(nextNode, curNode, path);
                // PickNextNode returning curNode means a dead end with one exit back, and a null
                // return means no unvisited exit: either way the walk stops short.
                if (nextAlong != curNode)
                {
                    if (nextAlong == null)
                        break;
                    path.Add(nextAlong.Position);
                    curNode = nextNode;
                    nextNode = nextAlong;
                    missionLength += (curNode.Position - nextNode.Position).Length();
                }
                else
                    break;
            }

            // Unlike the bool overload, the lift of 50 to 75 units is applied to the stored
            // Vector3 values only, and the nodes keep their positions.
            for(int i = 0; i < path.Count;i++)
                if(path[i].Y == 0)
                    path[i] = path[i] + new Vector3(0, RandomHelper.GetRandomFloat(50, 75), 0); 
            

            return path;
        }

        /// <summary>
        /// Weighted choice among nextNode's neighbours. It excludes the node just left and any
        /// neighbour whose position is already in the path. A lone neighbour is returned without
        /// those checks.
        /// </summary>
        private static INavigationNode PickNextNode(INavigationNode nextNode, INavigationNode currentNode, List<Vector3> positionsInPathAlready)
        {
            // if there is only one way out...
            if (nextNode.AdjacentNode.Count == 1)
                return nextNode.AdjacentNode[0];

            // else we need to weight them up
            Vector3 heading;
            heading =  nextNode.Position - currentNode.Position;

            // probability of each mode, higher number means high chance 
            Dictionary<INavigationNode, float> possibilities = new Dictionary<INavigationNode, float>();

            Vector3 alongheading; 
            foreach (INavigationNode nextAlong in nextNode.AdjacentNode)
            {
                if (nextAlong != currentNode && !positionsInPathAlready.Contains(nextAlong.Position))
                {
                    alongheading  = nextAlong.Position - nextNode.Position;

                    // check how itcompares to direction of travel... larger values are better... (closer to 0 which is straight ahead)
                    possibilities.Add(nextAlong, 1);
                    float dirdiff = NickMathHelper.GetAngleBetweenVectors(Vector3.Normalize(heading), Vector3.Normalize(alongheading));

                    // Weights stack as follows: base 1, plus 5, 2 or 1 depending on how close the
                    // turn is to straight ahead, plus 1 for ending nearer the origin than
                    // currentNode, plus 1 for climbing more than 25 units. A straight, inward,
                    // level step scores 1+5+1 = 7.
                    if (dirdiff < 0.15f && dirdiff > -0.15f)
                        possibilities[nextAlong] += 5; // blur straight ineverything
                    else if (dirdiff < 0.3f && dirdiff > -0.3f)
                        possibilities[nextAlong] += 2; // some blur
                    else if (dirdiff < 0.4f && dirdiff > -0.4f)
                        possibilities[nextAlong] += 1; // a little

                    Vector3 alongPosition = nextAlong.Position;
                    if (alongPosition.Length() < currentNode.Position.Length())
                        possibilities[nextAlong] += 1; // slight preference to pull people in to the center

                    // The height is compared with currentNode, the node before nextNode, not with
                    // nextNode itself.
                    if (nextAlong.Position.Y > currentNode.Position.Y + 25)
                        possibilities[nextAlong] += 1; // preference to move upwards
                }
            }

            float weightTotal = possibilities.Values.Sum();

            // get a random number that we will sum along
            float rand = RandomHelper.GetRandomFloat(0, weightTotal);
            // Flooring to a whole number is consistent with the whole-number weights. With weights
            // 6,1,1 (sum 8), rand 0..6 picks the first. When there are no candidates weightTotal is
            // 0 and the method returns null.
            rand = (float)Math.Floor(rand);
            INavigationNode chosenNode = null;
            float sum = 0;
            // Candidates are taken in dictionary order, accumulating weight, and the first whose
            // running sum reaches rand is chosen.
            foreach (INavigationNode node in possibilities.Keys)
            {
                sum += possibilities[node];
                if (rand <= sum)
                {
                    chosenNode = node;
                    break;
                }
            }

            return chosenNode;
        }

        // just picks a random child of the current node to go a long to
        private static INavigationNode PickRandomAdjacentNode(INavigationNode currentNode)
        {
            // Picks a neighbour index at random. The first step has no heading yet, so it has no
            // weighting.
            int choice = RandomHelper.GetRandomInt(0, currentNode.AdjacentNode.Count);
            return currentNode.AdjacentNode[choice];
        }
        #endregion

        // simple back and forth case. for now. dont hae to think too hard
        internal static System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> ChangePathBranch(LevelData.LevelData levelData, MissionManager missionManager, System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> testMissionPoints)
        {
            // Replaces the final point with the next branch out of the second-last point, wrapping
            // from the last branch back to the first. Needs at least two points, and edits and
            // returns the same list.
            Vector3 lastpos = testMissionPoints.Last();
            Vector3 secondlast = testMissionPoints[testMissionPoints.Count - 2];

            System.Collections.Generic.List<Vector3> branches = levelData.GetBranchingPoints(secondlast);

            // 300 marks "no match". If the last point is not among the branches, the method
            // throws.
            int branchIndex = 300;
            for (int i = 0; i < branches.Count; i++)
            {
                // Matches on X and Z only, because stored points may have been lifted in Y.
                if (branches[i].X == lastpos.X && branches[i].Z == lastpos.Z)
                    branchIndex = i;
            }

            if (branchIndex == 300)
                throw new Exception("bugger");

            if (branchIndex == branches.Count - 1)
                branchIndex = 0;
            else
                branchIndex++;

            testMissionPoints[testMissionPoints.Count - 1] = branches[branchIndex];

            return testMissionPoints;
        }

        internal static System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> AllAheadFull(LevelData.LevelData levelData, MissionManager missionManager, List<Vector3> testMissionPoints)
        {
            List<Vector3> missionPoints = new List<Vector3>();
            // Extends the list with an A* route from the node at its last point to a random node.
            // Ground nodes are lifted as in the bool GeneratePath, with the lift written into the
            // nodes. If both nodes share a position, the list comes back unchanged.
            INavigationNode start = levelData.GetNode(testMissionPoints.Last());
            INavigationNode end = levelData.GetRandomNode();
            
            if (start.Position == end.Position)
                return testMissionPoints;

            List<INavigationNode> nodepath = levelData.AStarProcessor.FindPath(start, end);

            foreach (INavigationNode node in nodepath)
            {
                if (node.Position.Y == 0)
                    missionPoints.Add(node.Position = node.Position + new Vector3(0, RandomHelper.GetRandomFloat(50, 100), 0));
                else
                    missionPoints.Add(node.Position);
            }

            foreach (Vector3 vec in missionPoints)
            {
                testMissionPoints.Add(vec);
            }

            return testMissionPoints;
        }
    }
}
