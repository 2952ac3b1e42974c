/*
 * Wraps a loaded XNA Model with its own world matrix, texture, collision flag and model-type tag,
 * and draws it through an effect the caller supplies. Position, Rotation and RotationMatrix all
 * read and write the single worldMatrix field, so setting one changes what the others return. The
 * constructor copies the model's absolute bone transforms into Bones. Draw combines each mesh's
 * parent-bone transform with the world matrix, issues indexed draws for each part, then unbinds
 * the device's buffers.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

public class ModelInstance
{
    public enum TypeOfModel
    {
        cube,
        environment,
        chopper,
        fuelPickup,
        rocketPickup,
        checkPointArrow,
        checkPointDiscs,
    }

    Matrix worldMatrix = Matrix.Identity;
    Model model;
    Texture2D m_texture;
    /// <summary>
    /// Absolute transform for each model bone, indexed by bone index. Draw looks entries up by
    /// mesh.ParentBone.Index, so any array assigned here must be at least as long as the model's
    /// bone count.
    /// </summary>
    Matrix[] bones;

    public bool Collidable
    {
        get;
        set;
    }

    public TypeOfModel ModelType
    {
        get;
        set;
    }

    public Texture2D Texture
    {
        get { return m_texture; }
        set { m_texture = value; }
    }
    public Matrix WorldMatrix
    {
        get { return worldMatrix; }
        set { worldMatrix = value; }
    }

    public Vector3 Position
    {
        get { return worldMatrix.Translation; }
        set { worldMatrix.Translation = value; }
    }

    public Quaternion Rotation
    {
        get
        {
            return Quaternion.CreateFromRotationMatrix(worldMatrix);
        }
        set
        {
            // The matrix is rebuilt from the quaternion alone, so any scale in the old matrix is
            // lost. Only the translation is carried over.
            Vector3 oldPosition = worldMatrix.Translation;
            worldMatrix = Matrix.CreateFromQuaternion(value);
            worldMatrix.Translation = oldPosition;
        }
    }

    public Matrix RotationMatrix
    {
        get
        {
            // This copies the whole matrix and zeroes its translation, so any scale stays in the
            // result along with the rotation.
            Matrix rotation = worldMatrix;
            rotation.Translation = Vector3.Zero;
            return rotation;
        }
        set
        {
            Vector3 oldPosition = worldMatrix.Translation;
            worldMatrix = value;
            worldMatrix.Translation = oldPosition;
        }
    }

    public Model Model
    {
        get
        {
            return model;
        }
    }

    public Matrix[] Bones
    {
        get { return bones; }
        set { bones = value; }
    }

    public ModelInstance(Model model)
    {
        this.model = model;
        Bones = new Matrix[model.Bones.Count];
        model.CopyAbsoluteBoneTransformsTo(Bones);
        WorldMatrix = Matrix.Identity;
    }

    public virtual void Draw(GraphicsDevice graphicsDevice, Effect effect)
    {
        for (int i = 0; i < this.model.Meshes.Count; i++)
        {
            ModelMesh mesh = this.model.Meshes[i];

            Matrix world = Bones[mesh.ParentBone.Index];

            Matrix.Multiply(ref Bones[mesh.ParentBone.Index], ref this.worldMatrix, out world);

            effect.Parameters["g_matWorld"].SetValue(world);

            // Normals are transformed by the inverse transpose of the world matrix so they stay
            // perpendicular under non-uniform scale. For example, a scale of (2,1,1) gives an
            // inverse transpose that scales x by 0.5, while a pure rotation gives back the
            // rotation itself.
            Matrix worldTranspose;
            Matrix.Transpose(ref world, out worldTranspose);
            Matrix worldIT;
            Matrix.Invert(ref worldTranspose, out worldIT);


            effect.Parameters["g_matWorldIT"].SetValue(worldIT);
            effect.CommitChanges();

            graphicsDevice.Indices = mesh.IndexBuffer;

            for (int j = 0; j < mesh.MeshParts.Count; j++)
            {
                ModelMeshPart part = mesh.MeshParts[j];

                // Each part can have its own vertex layout and offset into the mesh's shared
                // vertex buffer. The declaration and stream source are therefore set per part,
                // while the index buffer is set once per mesh.
                graphicsDevice.VertexDeclaration = part.VertexDeclaration;
                graphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);

                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                  part.BaseVertex, 0, part.NumVertices,
                  part.StartIndex, part.PrimitiveCount);
            }
        }

        // Unbinds the stream, declaration and index buffer so that later drawing does not inherit
        // this model's buffers.
        graphicsDevice.Vertices[0].SetSource(null, 0, 0);
        graphicsDevice.VertexDeclaration = null;
        graphicsDevice.Indices = null;
    }
}
