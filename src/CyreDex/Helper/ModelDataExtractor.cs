/*
 * Flattens every mesh part of a model into one shared vertex list and one triangle-index list.
 * Each part's positions are moved into world space by its bone's absolute transform and then by
 * the given world matrix. Its indices are shifted by the number of vertices already in the list,
 * so several parts, or several calls, can append to the same pair of lists.
 */
using System;
using System.Collections.Generic;
using JigLibX.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CyreDex.Helper
{
    public class ModelDataExtractor
    {
        public static void ExtractData(List<Vector3> vertices, List<TriangleVertexIndices> indices, Model model, Matrix world)
        {
            var bones = new Matrix[model.Bones.Count];

            model.CopyAbsoluteBoneTransformsTo(bones);

            foreach (var mesh in model.Meshes)
            {
                // Row-vector order means the bone transform is applied first and the world matrix
                // second.
                var meshTransform = Matrix.Multiply(bones[mesh.ParentBone.Index], world);

                foreach (var meshPart in mesh.MeshParts)
                {
                    int oldVerticeCount = vertices.Count;

                    var verts = new Vector3[meshPart.NumVertices];
                    // Reads only the first 12 bytes of each vertex, stepping by the vertex stride,
                    // so the position must be the vertex's first element. Starting at BaseVertex
                    // lines the read up with the part's index values.
                    mesh.VertexBuffer.GetData(meshPart.StreamOffset + meshPart.BaseVertex*meshPart.VertexStride, verts, 0,
                                              meshPart.NumVertices, meshPart.VertexStride);
                    for (int i = 0; i != verts.Length; i++)
                    {
                        Vector3.Transform(ref verts[i], ref meshTransform, out verts[i]);
                    }
                    vertices.AddRange(verts);




                    if (mesh.IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits)
                    {
                        throw new Exception(string.Format("Model uses 32-bit indices, which are not supported.", new object[0]));
                    }

                    var source = new ushort[meshPart.PrimitiveCount * 3];
                    mesh.IndexBuffer.GetData(meshPart.StartIndex * 2, source, 0, meshPart.PrimitiveCount * 3);
                    var destination = new TriangleVertexIndices[meshPart.PrimitiveCount];
                    for (int i = 0; i < destination.Length; i++)
                    {
                        // Taking the indices as third, second, first reverses each triangle's
                        // winding, and the offset points them into the shared list. For example,
                        // with 100 vertices already present, source triangle 0,1,2 becomes
                        // 102,101,100.
                        destination[i].I0 = source[i * 3 + 2] + oldVerticeCount;
                        destination[i].I1 = source[i * 3 + 1] + oldVerticeCount;
                        destination[i].I2 = source[i * 3] + oldVerticeCount;

                        if (destination[i].I0 < 0)
                        {
                            throw new InvalidOperationException(
                                "The model has exceeded the available poly count.");
                        }  
                    }
                    indices.AddRange(destination);
                }
            }
        }
    }
}
