/*
 * Reads path geometry from text-format .x files in the title folder and turns it into lists of
 * points, faces and edges. LoadPathData scans for one named mesh. ExtractPoints reads that mesh's
 * vertex block into PathPoints, scaling each coordinate by 100, and then passes the same reader to
 * ExtractPolygons, which reads the face index lists into PolyList. LoadPathData then turns each
 * face into its boundary edges and drops vertical edges and edges with an endpoint at Y of -1 or
 * lower. It removes duplicates with EdgeEqualityComparer, which treats an edge and its reverse as
 * equal. LoadOrbData reads a second mesh's vertices into OrbPoints the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RescueChopper.LevelData;

namespace RescueChopper.Editor
{
    /// <summary>
    /// An undirected segment between two points; the equality members treat (A,B) and (B,A) as the
    /// same edge.
    /// </summary>
    public class Edge
    {
        public Vector3 Start { get; set; }
        public Vector3 End { get; set; }


        public static bool operator ==(Edge a, Edge b)
        {
            if(a.Start == b.Start && a.End == b.End)
            {
                return true;
            }

            if (a.Start == b.End && a.End == b.Start)
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(Edge a, Edge b)
        {
            if (a.Start == b.Start && a.End == b.End)
            {
                return false;
            }

            if (a.Start == b.End && a.End == b.Start)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sums the two endpoint hashes; addition does not depend on order, so an edge and its
        /// reverse hash alike, which matches the equality above.
        /// </summary>
        public int GetHashCode(Edge obj)
        {
            return obj.Start.GetHashCode() + obj.End.GetHashCode();
        }

        public bool Equals(Edge x, Edge y)
        {
            if (x.Start == y.Start && x.End == y.End)
            {
                return true;
            }

            if (x.Start == y.End && x.End == y.Start)
            {
                return true;
            }

            return false;
        }

        public float Length()
        {
            return (End - Start).Length();
        }
    }

    /// <summary>
    /// Distinct in LoadPathData uses this, so an edge listed by two faces, in either direction, is
    /// kept once.
    /// </summary>
    public class EdgeEqualityComparer : IEqualityComparer<Edge>
    {
        public bool Equals(Edge x, Edge y)
        {
            if (x.Start == y.Start && x.End == y.End)
            {
                return true;
            }

            if (x.Start == y.End && x.End == y.Start)
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(Edge obj)
        {
            return obj.Start.GetHashCode() + obj.End.GetHashCode();
        }
    }

    public class PathLoader : IPathLoader
    {

      

        public List<Vector3> PathPoints { get; set; }

        public List<int[]> PolyList { get; set; }
        public List<Edge> EdgeList { get; set; }

        public List<Vector3> OrbPoints { get;set;}

        /// <summary>
        /// Both paths are relative and are joined to StorageContainer.TitleLocation when the file
        /// is opened.
        /// </summary>
        string filePathOrb = @"Content\Paths\orbPoints.x";
        string filePath = @"Content\Paths\3dpaths alpha.x";

        public PathLoader()
        {
            PathPoints = new List<Vector3>();
            PolyList = new List<int[]>();
            EdgeList = new List<Edge>();
            OrbPoints = new List<Vector3>();
        }

        public void LoadPathData()
        {
            //open a stream to the file and read from it
            FileStream fileStream = new FileStream(StorageContainer.TitleLocation + "\\" + filePath, FileMode.Open, FileAccess.Read);
            StreamReader reader = new StreamReader(fileStream);


            while (!reader.EndOfStream)
            {
                string currentLine = reader.ReadLine();

                // Only this mesh's data is read and all other lines are skipped. ExtractPoints
                // consumes the vertex and face blocks that follow the header, so the loop resumes
                // after them.
                if (currentLine.Contains("Mesh lots3d_paths_cylinder_web_bu1_obj"))
                {
                    ExtractPoints(reader);
                }

            }

            fileStream.Dispose();
            reader.Dispose();

            // extract the edges of the polygons
            foreach (int[] poly in PolyList)
            {
                // Consecutive index pairs give the open edges, and the edge from the last index
                // back to the first is handled after this loop. Example: face 0,1,2 gives 0-1 and
                // 1-2 here and 2-0 below.
                for (int i = 0; i < poly.Length - 1; i++)
                {
                    Edge edge = new Edge() { Start = PathPoints[poly[i]], End = PathPoints[poly[i + 1]] };

                    // An edge whose ends share both X and Z is vertical or has zero length, so it
                    // is dropped.
                    if (edge.Start.X != edge.End.X || edge.Start.Z != edge.End.Z)
                    {
                        // Y is already scaled by 100, so -1 here is -0.01 in file units; an edge
                        // touching that level or lower is dropped.
                        if (!(edge.Start.Y <= -1 || edge.End.Y <= -1))
                        {
                            EdgeList.Add(edge);
                        }
                    }
                }

                // The same two filters as above, applied to the closing edge.
                if (!(PathPoints[poly[poly.Length - 1]].Y <= -1 || PathPoints[poly[0]].Y <= -1))
                {
                    Edge closingEdge = new Edge() { Start = PathPoints[poly[poly.Length - 1]], End = PathPoints[poly[0]] };

                    if (closingEdge.Start.X != closingEdge.End.X || closingEdge.Start.Z != closingEdge.End.Z)
                    {
                        EdgeList.Add(closingEdge);
                    }

                }
            }

            // Distinct returns a new list, so EdgeList is replaced rather than pruned in place.
            EdgeList = EdgeList.Distinct(new EdgeEqualityComparer()).ToList();


            
        }


        public void LoadOrbData()
        {
            //open a stream to the file and read from it
            FileStream fileStream = new FileStream(StorageContainer.TitleLocation + "\\" + filePathOrb, FileMode.Open, FileAccess.Read);
            StreamReader reader = new StreamReader(fileStream);


            while (!reader.EndOfStream)
            {
                string currentLine = reader.ReadLine();

                // Uses the same vertex format and scaling as ExtractPoints, but no face block is
                // read afterwards.
                if (currentLine.Contains("Mesh orb_points1_obj"))
                {
                    string line = reader.ReadLine();

                    line = line.Replace(';', ' ');
                    int pointCount = int.Parse(line);

                    for (int i = 0; i < pointCount; i++)
                    {
                        string unParsedLine = reader.ReadLine();
                        unParsedLine.Trim();
                        unParsedLine = unParsedLine.Replace(",", "");

                        string[] splitLine = unParsedLine.Split(';');

                        float x = float.Parse(splitLine[0], System.Globalization.CultureInfo.InvariantCulture) * 100;
                        float y = float.Parse(splitLine[1], System.Globalization.CultureInfo.InvariantCulture) * 100;
                        float z = float.Parse(splitLine[2], System.Globalization.CultureInfo.InvariantCulture) * 100;

                        OrbPoints.Add(new Vector3(x, y, z));
                    }
                }

            }

            fileStream.Dispose();
            reader.Dispose();
        }

        private void ExtractPoints(StreamReader reader)
        {

            // The first line after the mesh header is the vertex count, such as "12;". Replacing
            // the semicolon leaves "12 ", which int.Parse accepts despite the trailing space.
            string line = reader.ReadLine();

            line = line.Replace(';', ' ');
            int pointCount = int.Parse(line);

            for (int i = 0; i < pointCount; i++)
            {
                string unParsedLine = reader.ReadLine();
                unParsedLine.Trim();
                // A vertex line such as "1.5;0.2;-3;," loses its comma and splits on semicolons
                // into "1.5", "0.2", "-3" and an empty last part. After scaling it becomes (150,
                // 20, -300).
                unParsedLine = unParsedLine.Replace(",", "");

                string[] splitLine = unParsedLine.Split(';');

                // InvariantCulture makes the dot the decimal separator whatever the machine's
                // locale.
                float x = float.Parse(splitLine[0], System.Globalization.CultureInfo.InvariantCulture) * 100;
                float y = float.Parse(splitLine[1], System.Globalization.CultureInfo.InvariantCulture) * 100;
                float z = float.Parse(splitLine[2], System.Globalization.CultureInfo.InvariantCulture) * 100;

                PathPoints.Add(new Vector3(x, y, z));
            }

            // The face block follows the vertex block directly, so it must be read with the same
            // reader straight after.
            ExtractPolygons(reader);
        }

        private void ExtractPolygons(StreamReader reader)
        {
            // The face count, parsed the same way as the vertex count.
            string countLine = reader.ReadLine();

            countLine = countLine.Replace(';', ' ');
            int polygonCount = int.Parse(countLine);

            for (int i = 0; i < polygonCount; i++)
            {
                string line = reader.ReadLine();
                // A face line such as "3;0,1,2;," splits into "3", "0,1,2" and ",". The indices
                // come from the second part, and the array size comes from that index list rather
                // than from the leading count.
                string[] splitLine = line.Split(';');

                string[] splitIndices = splitLine[1].Split(',');

                int[] polygonIndices = new int[splitIndices.Length];

                for (int j = 0; j < splitIndices.Length; j++)
                {
                    polygonIndices[j] = int.Parse(splitIndices[j]);
                }

                PolyList.Add(polygonIndices);
            }
        }



    }
}
