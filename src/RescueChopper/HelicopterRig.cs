/*
 * Loads, animates and draws a helicopter model with a custom four-light shader. The constructor
 * loads the model, its two diffuse textures and the shader, gives every mesh part its own clone of
 * the shader, and records the rotor bone's starting transform. UpdateAnimations advances the rotor
 * angle and rebuilds the absolute bone matrices from the root orientation, the world matrix and
 * the rotor spin. DrawCopterModel then feeds those matrices, plus lighting values from
 * RenderParameterStore, into each effect. UpdateAnimations must run before drawing, and again
 * after World changes, for the new placement to show.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using RescueChopper.Rendering;

namespace RescueChopper
{
    class HelicopterRig
    {
        private Model heloModel;
        private Texture2D heloTex;
        private Texture2D heloRotorTex;
        private Effect xsiShader;

        /// <summary>
        /// When true, DrawCopterModel sends plain white as KulerBase instead of
        /// RenderParameterStore.KulerBase.
        /// </summary>
        private bool whiteBase = false;

        private ModelBone rotorBone;
        /// <summary>
        /// Keeps the rotor bone's transform as loaded, so each frame's spin is applied to this
        /// fixed base rather than stacked onto the previous frame's result.
        /// </summary>
        private Matrix rotorTransform;
        // The bone transforms that make up the helicopter's animations.
        private Matrix[] boneTransforms;
        // Represents the current angle of the rotor.
        private float rotorRotationValue = 0.0f;

        /// <summary>
        /// Only ComputeBoneAnimationTransforms reads this, so setting World has no visible effect
        /// until the next UpdateAnimations.
        /// </summary>
        private Matrix world = Matrix.Identity;

        // Gets the model used to draw this helicopter.
        public Model HelicopterModel { get { return heloModel; } }
        // Gets or sets the world matrix of the helioopter.
        public Matrix World { get { return world; } set { world = value; } }
        // Gets or sets the rotor's rotation amount.
        public float RotorRotation { get { return rotorRotationValue; } set { rotorRotationValue = value; } }
        // Gets the current bone transforms.
        public Matrix[] BoneTransforms { get { return boneTransforms; } }

        public HelicopterRig(GraphicsDevice graphicsDevice, ContentManager Content, Matrix world)
        {
            this.world = world;

            heloModel = Content.Load<Model>("Models/Helicopter/model helo rig");
            heloTex = Content.Load<Texture2D>("Models/Helicopter/helo ao");
            heloRotorTex = Content.Load<Texture2D>("Models/Helicopter/helo rotor ao");
            xsiShader = Content.Load<Effect>("Effects/xsiShader");

            foreach (ModelMesh mesh in heloModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Each part gets its own copy of the loaded shader, so parameters set on one
                    // mesh's effects do not touch the loaded xsiShader or the other meshes' parts.
                    part.Effect = xsiShader.Clone(graphicsDevice);
                }
            }

            // Stays default until the first UpdateAnimations, so drawing before that uses zero
            // matrices.
            boneTransforms = new Matrix[heloModel.Bones.Count];

            // Looking a bone up by name throws if the model has no bone called "null_rotor".
            rotorBone = heloModel.Bones["null_rotor"];
            rotorTransform = rotorBone.Transform;
        }

        /// <summary>
        /// Update the animation transforms.
        /// </summary>
        public void UpdateAnimations(GameTime gameTime, float rotorSpeed)
        {
            // rotorSpeed is added as given on each call, in radians since it feeds
            // Matrix.CreateRotationY; the elapsed time in gameTime does not scale it.
            rotorRotationValue += rotorSpeed;
            ComputeBoneAnimationTransforms();
        }

        /// <summary>
        /// Rotates the rotor.
        /// </summary>
        private void ComputeBoneAnimationTransforms()
        {
            // XNA multiplies row vectors, so the quarter turn about Y (-π/2) is applied in model
            // space first and the world matrix after it.
            heloModel.Root.Transform = Matrix.CreateRotationY(-MathHelper.Pi / 2) * world;
            
            Matrix rotorRotation = Matrix.CreateRotationY(rotorRotationValue);

            // The spin is applied before the stored bind transform, so the rotor turns about its
            // own local Y axis before being placed on the body. For example, after 30 calls with a
            // rotorSpeed of 0.1 the angle is 3.0 radians.
            rotorBone.Transform = rotorRotation * rotorTransform;

            // Fills boneTransforms with each bone's transform combined with all of its parents',
            // including the root's world placement.
            heloModel.CopyAbsoluteBoneTransformsTo(boneTransforms);
        }

        /// <summary>
        /// The helicopter model's custom draw method.
        /// </summary>
        public void DrawCopterModel(ref Matrix view, ref Matrix projection, Vector3 cameraPosition)
        {
            foreach (ModelMesh mesh in heloModel.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques["ThereAreFourLights"];
                    // Each mesh is positioned by its parent bone's absolute matrix, which
                    // UpdateAnimations must already have filled in.
                    effect.Parameters["World"].SetValue(BoneTransforms[mesh.ParentBone.Index]);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Proj"].SetValue(projection);
                    // The inverse view matrix is recomputed for every effect of every mesh on each
                    // draw.
                    effect.Parameters["ViewInv"].SetValue(Matrix.Invert(view));
                    effect.Parameters["campos"].SetValue(cameraPosition);
                    effect.Parameters["lightDir0"].SetValue(RenderParameterStore.lightDir0);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["KeyLightColor"].SetValue(RenderParameterStore.KeyLightColor);
                    effect.Parameters["BackLightColor"].SetValue(RenderParameterStore.BackLightColor);
                    effect.Parameters["FillLightColor"].SetValue(RenderParameterStore.FillLightColor);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["PointLightIntensity"].SetValue(RenderParameterStore.PointLightIntensity);
                    effect.Parameters["useBones"].SetValue(false);
                    // Only the mesh named "mesh_rotor" uses the rotor texture; every other mesh
                    // uses the body texture.
                    if (mesh.Name == "mesh_rotor")
                        effect.Parameters["DiffuseMap"].SetValue(heloRotorTex);
                    else
                        effect.Parameters["DiffuseMap"].SetValue(heloTex);
                    effect.Parameters["AmbientColor"].SetValue(RenderParameterStore.AmbientColor);
                    effect.Parameters["AmbientIntensity"].SetValue(RenderParameterStore.AmbientIntensity);
                    effect.Parameters["KeyLightIntensity"].SetValue(RenderParameterStore.KeyLightIntensity);
                    effect.Parameters["FillLightIntensity"].SetValue(RenderParameterStore.FillLightIntensity);
                    effect.Parameters["BackLightIntensity"].SetValue(RenderParameterStore.BackLightIntensity);
                    effect.Parameters["Specularity"].SetValue(RenderParameterStore.Specularity);
                    effect.Parameters["SpecularHighlight"].SetValue(RenderParameterStore.SpecularHighlight);
                    effect.Parameters["SpecularIntensity"].SetValue(RenderParameterStore.SpecularIntensity);
                    effect.Parameters["KulerMain"].SetValue(RenderParameterStore.KulerMain);
                    effect.Parameters["KulerHighlight"].SetValue(RenderParameterStore.KulerHighlight);
                    if (!whiteBase)
                    {
                        effect.Parameters["KulerBase"].SetValue(RenderParameterStore.KulerBase);
                    }
                    else
                    {
                        effect.Parameters["KulerBase"].SetValue(Color.White.ToVector4());
                    }
                }
                // Drawn only after all of this mesh's effects have had their parameters set for
                // this frame.
                mesh.Draw();
                
            }
        }
    }
}
