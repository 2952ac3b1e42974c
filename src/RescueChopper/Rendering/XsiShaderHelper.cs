namespace RescueChopper.Rendering
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Provides functions to use the shader
    /// </summary>
    public static class XsiShaderHelper
    {
        /// <summary>
        /// Loads a model designed for the XSI Shader
        /// </summary>
        /// <param name="xsiEffect">Our effect</param>
        /// <param name="content">Our content manager</param>
        /// <param name="device">Our graphics device</param>
        /// <param name="modelName">The model name</param>
        /// <param name="textureName">The occlusion texture name</param>
        /// <param name="yourAOTexture">Out reference to our loaded ao texture</param>
        /// <returns>The model</returns>
        public static Model XsiModelLoad(Effect xsiEffect, ContentManager content, GraphicsDevice device, string modelName, string textureName, out Texture2D yourAOTexture)
        {
            //First load the model into the content manager
            Model modelWithGeneralEffects = content.Load<Model>(modelName);

            //Load the occlusion texture into the content manager
            yourAOTexture = content.Load<Texture2D>(textureName);

            //Store a replica of our effect in each part of our model
            foreach (ModelMesh mesh in modelWithGeneralEffects.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = xsiEffect.Clone(device);
                }
            }

            // The returned model must be drawn with one of the DrawXsiModel overloads, since its
            // effects expect their parameters to be set before each draw.
            return modelWithGeneralEffects;
        }

        /// <summary>
        /// Draws the xsiModel. Assumes that there are 3 colors though they can be masked to binary along the same chanel in the colourmap
        /// </summary>
        /// <param name="model">Our model to draw</param>
        /// <param name="aoTexture">Our texture containing colours and ambient occlusion</param>
        /// <param name="view">Our view matrix</param>
        /// <param name="projection">Our projection matrix</param>
        /// <param name="world">Our world matrix</param>
        /// <param name="scale">Our model scale</param>
        /// <param name="cameraPosition">Camera reference for speculars</param>
        /// <param name="kulerMain">Colour 1</param>
        /// <param name="kulerHighlight">Colour 2</param>
        /// <param name="kulerBase">Colour 3</param>
        public static void DrawXsiModel(Model model, Texture2D aoTexture, Matrix view, Matrix projection, Matrix world, float scale, Vector3 cameraPosition,
            Vector4 kulerMain, Vector4 kulerHighlight, Vector4 kulerBase)
        {
            // Every parameter name must exist in the effect. A missing name yields a null
            // parameter and the SetValue call throws.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    //Mask as we have 4 lights
                    effect.CurrentTechnique = effect.Techniques[RenderParameterStore.TechniqueFourLights];

                    //--Matricies--\\
                    effect.Parameters["World"].SetValue(Matrix.CreateScale(scale) * world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Proj"].SetValue(projection);
                    // The inverse view gives the shader the camera frame for specular lighting,
                    // alongside campos.
                    effect.Parameters["ViewInv"].SetValue(Matrix.Invert(view));

                    //--Scene Parameters--\\
                    //Camera Position
                    effect.Parameters["campos"].SetValue(cameraPosition);

                    //Ligths
                    effect.Parameters["lightDir0"].SetValue(RenderParameterStore.lightDir0);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["KeyLightColor"].SetValue(RenderParameterStore.KeyLightColor);
                    effect.Parameters["BackLightColor"].SetValue(RenderParameterStore.BackLightColor);
                    effect.Parameters["FillLightColor"].SetValue(RenderParameterStore.FillLightColor);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["PointLightIntensity"].SetValue(RenderParameterStore.PointLightIntensity);

                    //Do we use bones
                    effect.Parameters["useBones"].SetValue(false);

                    //--Material--\\
                    effect.Parameters["DiffuseMap"].SetValue(aoTexture);
                    effect.Parameters["AmbientColor"].SetValue(RenderParameterStore.AmbientColor);

                    //Intensities
                    effect.Parameters["AmbientIntensity"].SetValue(RenderParameterStore.AmbientIntensity);
                    effect.Parameters["KeyLightIntensity"].SetValue(RenderParameterStore.KeyLightIntensity);
                    effect.Parameters["FillLightIntensity"].SetValue(RenderParameterStore.FillLightIntensity);
                    effect.Parameters["BackLightIntensity"].SetValue(RenderParameterStore.BackLightIntensity);
                    effect.Parameters["Specularity"].SetValue(RenderParameterStore.Specularity);
                    effect.Parameters["SpecularHighlight"].SetValue(RenderParameterStore.SpecularHighlight);
                    effect.Parameters["SpecularIntensity"].SetValue(RenderParameterStore.SpecularIntensity);

                    //--Palette--\\
                    effect.Parameters["KulerMain"].SetValue(kulerMain);
                    effect.Parameters["KulerHighlight"].SetValue(kulerHighlight);
                    effect.Parameters["KulerBase"].SetValue(kulerBase);
                }
                // The mesh is drawn only after every effect on it has been fully configured.
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws an xsi model using the palette colours from the render parameter store
        /// </summary>
        /// <param name="model">The xsi model reference</param>
        /// <param name="aoTexture">Our texture with all the shader info in</param>
        /// <param name="view">The scenes view matrix</param>
        /// <param name="projection">The scenes projection matrix</param>
        /// <param name="world">The models world matrix</param>
        /// <param name="scale">The model scale</param>
        /// <param name="cameraPosition">The camera position for specular highlights</param>
        public static void DrawXsiModel(Model model, Texture2D aoTexture, Matrix view, Matrix projection, Matrix world, float scale, Vector3 cameraPosition)
        {
            // This overload is identical to the one above except that the three palette colours
            // are read from the render parameter store instead of being passed in.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    //Mask as we have 4 lights
                    effect.CurrentTechnique = effect.Techniques[RenderParameterStore.TechniqueFourLights];

                    //--Matricies--\\
                    effect.Parameters["World"].SetValue(Matrix.CreateScale(scale) * world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Proj"].SetValue(projection);
                    effect.Parameters["ViewInv"].SetValue(Matrix.Invert(view));

                    //--Scene Parameters--\\
                    //Camera Position
                    effect.Parameters["campos"].SetValue(cameraPosition);

                    //Ligths
                    effect.Parameters["lightDir0"].SetValue(RenderParameterStore.lightDir0);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["KeyLightColor"].SetValue(RenderParameterStore.KeyLightColor);
                    effect.Parameters["BackLightColor"].SetValue(RenderParameterStore.BackLightColor);
                    effect.Parameters["FillLightColor"].SetValue(RenderParameterStore.FillLightColor);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["PointLightIntensity"].SetValue(RenderParameterStore.PointLightIntensity);

                    //Do we use bones
                    effect.Parameters["useBones"].SetValue(false);

                    //--Material--\\
                    effect.Parameters["DiffuseMap"].SetValue(aoTexture);
                    effect.Parameters["AmbientColor"].SetValue(RenderParameterStore.AmbientColor);

                    //Intensities
                    effect.Parameters["AmbientIntensity"].SetValue(RenderParameterStore.AmbientIntensity);
                    effect.Parameters["KeyLightIntensity"].SetValue(RenderParameterStore.KeyLightIntensity);
                    effect.Parameters["FillLightIntensity"].SetValue(RenderParameterStore.FillLightIntensity);
                    effect.Parameters["BackLightIntensity"].SetValue(RenderParameterStore.BackLightIntensity);
                    effect.Parameters["Specularity"].SetValue(RenderParameterStore.Specularity);
                    effect.Parameters["SpecularHighlight"].SetValue(RenderParameterStore.SpecularHighlight);
                    effect.Parameters["SpecularIntensity"].SetValue(RenderParameterStore.SpecularIntensity);

                    //--Palette--\\
                    effect.Parameters["KulerMain"].SetValue(RenderParameterStore.KulerMain);
                    effect.Parameters["KulerHighlight"].SetValue(RenderParameterStore.KulerHighlight);
                    effect.Parameters["KulerBase"].SetValue(RenderParameterStore.KulerBase);
                }
                mesh.Draw();
            }
        }
    }
}
