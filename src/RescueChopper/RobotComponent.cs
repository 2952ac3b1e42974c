using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using XSIXNARuntime;

namespace RescueChopper
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class RobotComponent : Microsoft.Xna.Framework.DrawableGameComponent, IRobotArmy
    {
        public RobotComponent(Game game) : base(game)
        {
            this.Game.Services.AddService(typeof(IRobotArmy), this);
        }

        private Model robotModel;

        private Texture2D robotTexture;

        private Effect robotEffect;


        /// <summary>
        /// A lightweight XSIXNA Shader Abstraction Suite container.
        /// </summary>
        private XSISASContainer SASContainer;

        private XSISASPointLight pointLight;
        private XSIAnimationData animData;
        private XSIAnimationContent animContentWalk;
        private XSIAnimationContent animContentSlump;

        public float WalkCycleLengthInSeconds { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            WalkCycleLengthInSeconds = 2.0f;

            robotModel = Game.Content.Load<Model>(@"robots/robot2_3");
            robotTexture = Game.Content.Load<Texture2D>(@"robots/robot2 diffuse");
            robotEffect = Game.Content.Load<Effect>(@"Effects/xsiShader");

            // As a tag to the main 3D model root, we can point the XSIAnimationData
            // which manages all the Weights, Animations, and Spline data for the model.
            animData = robotModel.Tag as XSIAnimationData;
            //Create an animation content with the <.ison> attached to the model. We do this
            // because we placed it in the same folder...
            // The animation contents should now be in the Dictionary
            if (animData != null)
            {
                animContentWalk = animData.RuntimeAnimationContentDictionary["walkarmcycle"];
                animContentWalk.BindModelBones(robotModel);
                animData.ResolveBones(robotModel);

                animContentSlump = animData.RuntimeAnimationContentDictionary["staticdeath"];
                animContentSlump.BindModelBones(robotModel);
                animData.ResolveBones(robotModel);
            }

            // Runs even when the model has no XSIAnimationData, so such a model would fail here on
            // the null clip.
            animContentWalk.Reset();
            animContentWalk.Duration = TimeSpan.FromSeconds(WalkCycleLengthInSeconds);
            // We then need to make the copied contents Effect's on each of origin's
            // ModelMesh to match exactly the effects we are trying to use.


            foreach (ModelMesh mesh in robotModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = robotEffect.Clone(GraphicsDevice);
                }
            }

            SASContainer = new XSISASContainer();
            pointLight = new XSISASPointLight();
            pointLight.Position = new Vector4(100, 20, 20, 20);
            SASContainer.PointLights.Add(pointLight);

            base.LoadContent();
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        //defined these camera settings as private class members since we use
        //them both in draw and DrawSkinnedModel
        Matrix view;
        Matrix proj;
        private void DrawXSIModel(Model model, XSIAnimationData animData, string technique, Matrix world, Vector3 cameraPosition)
        {
            //process input data first...
            Matrix[] bones = new Matrix[model.Bones.Count];
            // Setting the root transform before copying bones places the whole skeleton in world
            // space.
            model.Root.Transform = world;
            model.CopyAbsoluteBoneTransformsTo(bones);
            // The animation data overwrites the bone matrices with the current pose; these are
            // what get sent to the shader as "Bones".
            animData.ComputeBoneTransforms(bones); // Request Bone Transforms.

            //since we send lights per object, this would be a temp place to
            //hard code a light direction. This demonstrates a light that is
            //independant of camera movement.
            Vector3 lightDirection = new Vector3(-1, -1, 1);
            lightDirection.Normalize();

            //lets draw the model.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // The technique name must exist in the effect, or the lookup fails.
                    effect.CurrentTechnique = effect.Techniques[technique];

                    //The Parameters to Set.
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Proj"].SetValue(proj);
                    effect.Parameters["ViewInv"].SetValue(Matrix.Invert(view));
                    effect.Parameters["campos"].SetValue(cameraPosition);
                    effect.Parameters["lightDir0"].SetValue(lightDirection);
                    effect.Parameters["useBones"].SetValue(true);
                    effect.Parameters["Bones"].SetValue(animData.BoneTransforms);
                    effect.Parameters["DiffuseMap"].SetValue(robotTexture);
                    effect.Parameters["AmbientColor"].SetValue(Color.White.ToVector4());
                    effect.Parameters["AmbientIntensity"].SetValue(0.35f);
                    effect.Parameters["KeyLightIntensity"].SetValue(0.4f);
                    effect.Parameters["FillLightIntensity"].SetValue(0.3f);
                    effect.Parameters["BackLightIntensity"].SetValue(0.3f);
                    effect.Parameters["Specularity"].SetValue(32f);
                    effect.Parameters["SpecularHighlight"].SetValue(0.8f);
                    // A fixed main tint for the robot; every robot shares these shader parameters.
                    effect.Parameters["KulerMain"].SetValue(new Vector4(0.47058824f, 0.21176471f, 0.13333334f, 1.000000f));
                    effect.Parameters["KulerHighlight"].SetValue(new Vector4(0.2f, 0.2f, 0.2f, 1));
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// walkAnimCycle is taken as milliseconds; walkBlend is not used here.
        /// </summary>
        public void DrawRobot(Matrix world, Matrix view, Matrix proj, float walkAnimCycle, float walkBlend, Vector3 cameraPosition)
        {
            SASContainer.View = view;
            SASContainer.Projection = proj;
            SASContainer.ComputeViewAndProjection();

            this.view = view;
            this.proj = proj;

            // Reset before PlayBack so each call poses the model at an absolute time instead of
            // adding on to the previous call.
            animContentWalk.Reset();
            animContentWalk.PlayBack(TimeSpan.FromMilliseconds(walkAnimCycle), 1.0f);


            //There is all the lights needed here. Keeping it consistent. Could get rid of light
            //direction used.
            DrawXSIModel(robotModel, animData, "ThereAreFourLights", world, cameraPosition);
        }
    }
}
