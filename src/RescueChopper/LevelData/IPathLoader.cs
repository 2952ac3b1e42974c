/*
 * Contract for loading path data, exposed as point, polygon-index and edge lists.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RescueChopper.Editor;

namespace RescueChopper.LevelData
{
    interface IPathLoader
    {
        void LoadPathData();

        List<Vector3> PathPoints { get; set; }
        List<int[]> PolyList { get; set; }
        List<Edge> EdgeList { get; set; }

    }
}
