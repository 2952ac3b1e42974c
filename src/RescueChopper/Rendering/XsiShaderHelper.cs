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
        /// <param name="kulerHighligh">Colour 2</param>
        /// <param name="kulerBase">Colour 3</param>
        public static void DrawXsiModel(Model model, Texture2D aoTexture, Matrix view, Matrix projection, Matrix world, float scale, Vector3 cameraPosition,
            Vector4 kulerMain, Vector4 kulerHighligh, Vector4 kulerBase)
        {
            // Every parameter name must exist in the effect. A missing name yields a null
            // parameter and the SetValue call throws.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect meshpart in mesh.Effects)
                {
                    //Mask as we have 4 lights
                    meshpart.CurrentTechnique = meshpart.Techniques[RenderParameterStore.TechniqueFourLights];

                    //--Matricies--\\
                    meshpart.Parameters["World"].SetValue(Matrix.CreateScale(scale) * world);
                    meshpart.Parameters["View"].SetValue(view);
                    meshpart.Parameters["Proj"].SetValue(projection);
                    // The inverse view gives the shader the camera frame for specular lighting,
                    // alongside campos.
                    meshpart.Parameters["ViewInv"].SetValue(Matrix.Invert(view));

                    //--Scene Parameters--\\
                    //Camera Position
                    meshpart.Parameters["campos"].SetValue(cameraPosition);

                    //Ligths
                    meshpart.Parameters["lightDir0"].SetValue(RenderParameterStore.lightDir0);
                    meshpart.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    meshpart.Parameters["KeyLightColor"].SetValue(RenderParameterStore.KeyLightColor);
                    meshpart.Parameters["BackLightColor"].SetValue(RenderParameterStore.BackLightColor);
                    meshpart.Parameters["FillLightColor"].SetValue(RenderParameterStore.FillLightColor);
                    meshpart.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    meshpart.Parameters["PointLightIntensity"].SetValue(RenderParameterStore.PointLightIntensity);

                    //Do we use bones
                    meshpart.Parameters["useBones"].SetValue(false);

                    //--Material--\\
                    meshpart.Parameters["DiffuseMap"].SetValue(aoTexture);
                    meshpart.Parameters["AmbientColor"].SetValue(RenderParameterStore.AmbientColor);

                    //Intensities
                    meshpart.Parameters["AmbientIntensity"].SetValue(RenderParameterStore.AmbientIntesity);
                    meshpart.Parameters["KeyLightIntensity"].SetValue(RenderParameterStore.KeyLightIntensity);
                    meshpart.Parameters["FillLightIntensity"].SetValue(RenderParameterStore.FillLightIntensity);
                    meshpart.Parameters["BackLightIntensity"].SetValue(RenderParameterStore.BackLightIntensity);
                    meshpart.Parameters["Specularity"].SetValue(RenderParameterStore.Specularity);
                    meshpart.Parameters["SpecularHighlight"].SetValue(RenderParameterStore.SpecularHighlight);
                    meshpart.Parameters["SpecularIntensity"].SetValue(RenderParameterStore.SpecularIntensity);

                    //--Palette--\\
                    meshpart.Parameters["KulerMain"].SetValue(kulerMain);
                    meshpart.Parameters["KulerHighlight"].SetValue(kulerHighligh);
                    meshpart.Parameters["KulerBase"].SetValue(kulerBase);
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
                foreach (Effect meshpart in mesh.Effects)
                {
                    //Mask as we have 4 lights
                    meshpart.CurrentTechnique = meshpart.Techniques[RenderParameterStore.TechniqueFourLights];

                    //--Matricies--\\
                    meshpart.Parameters["World"].SetValue(Matrix.CreateScale(scale) * world);
                    meshpart.Parameters["View"].SetValue(view);
                    meshpart.Parameters["Proj"].SetValue(projection);
                    meshpart.Parameters["ViewInv"].SetValue(Matrix.Invert(view));

                    //--Scene Parameters--\\
                    //Camera Position
                    meshpart.Parameters["campos"].SetValue(cameraPosition);

                    //Ligths
                    meshpart.Parameters["lightDir0"].SetValue(RenderParameterStore.lightDir0);
                    meshpart.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    meshpart.Parameters["KeyLightColor"].SetValue(RenderParameterStore.KeyLightColor);
                    meshpart.Parameters["BackLightColor"].SetValue(RenderParameterStore.BackLightColor);
                    meshpart.Parameters["FillLightColor"].SetValue(RenderParameterStore.FillLightColor);
                    meshpart.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    meshpart.Parameters["PointLightIntensity"].SetValue(RenderParameterStore.PointLightIntensity);

                    //Do we use bones
                    meshpart.Parameters["useBones"].SetValue(false);

                    //--Material--\\
                    meshpart.Parameters["DiffuseMap"].SetValue(aoTexture);
                    meshpart.Parameters["AmbientColor"].SetValue(RenderParameterStore.AmbientColor);

                    //Intensities
                    meshpart.Parameters["AmbientIntensity"].SetValue(RenderParameterStore.AmbientIntesity);
                    meshpart.Parameters["KeyLightIntensity"].SetValue(RenderParameterStore.KeyLightIntensity);
                    meshpart.Parameters["FillLightIntensity"].SetValue(RenderParameterStore.FillLightIntensity);
                    meshpart.Parameters["BackLightIntensity"].SetValue(RenderParameterStore.BackLightIntensity);
                    meshpart.Parameters["Specularity"].SetValue(RenderParameterStore.Specularity);
                    meshpart.Parameters["SpecularHighlight"].SetValue(RenderParameterStore.SpecularHighlight);
                    meshpart.Parameters["SpecularIntensity"].SetValue(RenderParameterStore.SpecularIntensity);

                    //--Palette--\\
                    meshpart.Parameters["KulerMain"].SetValue(RenderParameterStore.KulerMain);
                    meshpart.Parameters["KulerHighlight"].SetValue(RenderParameterStore.KulerHighlight);
                    meshpart.Parameters["KulerBase"].SetValue(RenderParameterStore.KulerBase);
                }
                mesh.Draw();
            }
        }
    }
}
