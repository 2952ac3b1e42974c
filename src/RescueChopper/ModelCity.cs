/*
 * Draws the city model with a custom lighting effect instead of the base ModelInstance path. The
 * inherited Draw is overridden to do nothing, so the city only appears when DrawModel is called.
 * DrawModel configures every effect on every mesh with the chosen technique, the camera matrices,
 * a point light at the chopper and the light, specular and palette values from
 * RenderParameterStore. It then lets each mesh draw itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using RescueChopper.Rendering;
using Microsoft.Xna.Framework.Audio;

namespace RescueChopper
{
    public class ModelCity : ModelInstance
    {
        public ModelCity(Model model)
            : base(model)
        {

        }

        /// <summary>
        /// When true, the KulerBase palette colour is replaced with opaque white (1,1,1,1).
        /// </summary>
        public bool whiteBase = false;

        public override void Draw(GraphicsDevice graphicsDevice, Effect effect)
        {
            
        }

        /// <summary>
        /// The ref arguments are only read, never written. Every effect on the model must define
        /// the named technique and each parameter set below.
        /// </summary>
        public void DrawModel(ref Matrix view, ref Matrix projection, ref Vector3 cameraPosition, ref Vector3 copterPosition, ref Vector3 lightAttn, string technique)
        {
           
            foreach (ModelMesh mesh in Model.Meshes)
            {
            
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques[technique];

                    // Scales by 100 before the instance transform. In XNA's row-vector order the
                    // left matrix acts first, so the translation is not scaled.
                    effect.Parameters["World"].SetValue(Matrix.CreateScale(100) * this.WorldMatrix);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Proj"].SetValue(projection);
                    effect.Parameters["ViewInv"].SetValue(Matrix.Invert(view));
                    effect.Parameters["campos"].SetValue(cameraPosition);
                    effect.Parameters["lightDir0"].SetValue(RenderParameterStore.lightDir0);
                    // The point light follows the chopper because its position is the copter
                    // position passed in.
                    effect.Parameters["lightPos0"].SetValue(copterPosition);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["KeyLightColor"].SetValue(RenderParameterStore.KeyLightColor);
                    effect.Parameters["BackLightColor"].SetValue(RenderParameterStore.BackLightColor);
                    effect.Parameters["FillLightColor"].SetValue(RenderParameterStore.FillLightColor);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["PointLightIntensity"].SetValue(RenderParameterStore.PointLightIntensity);
                    effect.Parameters["useBones"].SetValue(false);
                    // Uses the texture set on this instance.
                    effect.Parameters["DiffuseMap"].SetValue(Texture);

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

                // Runs only after all of this mesh's effects have been configured, since mesh.Draw
                // renders with those effects.
                mesh.Draw();
            }
        }
    }
}
