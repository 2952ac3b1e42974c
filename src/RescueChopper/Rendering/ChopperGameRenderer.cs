/*
 * Renders one frame of the helicopter game with XNA. It clears to a darkened
 * RenderParameterStore.ColourOne, updates particles, poses the helicopter rig from
 * GameRenderState, and draws the city models and the helicopter. It then overlays markers for the
 * active mission, or for nearby unstarted missions, followed by debug shapes and particles.
 * LoadContent must run once before Draw or SubscribeToParticleEvents, because it creates the
 * sprite batch, shape renderer, particle manager, helicopter rig and the quads and textures that
 * the draw methods read. Marker quads are either drawn straight away with TexturedQuad.Draw, or
 * transformed with PreDrawTransform and gathered into per-texture vertex lists that
 * DrawBatchVertices sends in one draw call per texture.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Events;
using CyreDex.Helper;
using CyreDex.Rendering;
using RescueChopper.Missions;
using RescueChopper.Screens;
using SampleCommon;

namespace RescueChopper.Rendering
{
    public class ChopperGameRenderer
    {
        /// <summary>
        /// Every model instance this renderer loads: LoadContent adds the helicopter first, so
        /// index 0 is always the chopper (Draw relies on this), followed by each city model in load
        /// order.
        /// </summary>
        public readonly List<ModelInstance> m_modelList = new List<ModelInstance>();

        /// <summary>
        /// Only the city and environment models, in the same order as in m_modelList;
        /// DrawMainLightingPass walks this list rather than m_modelList so that the helicopter is
        /// drawn separately through its rig.
        /// </summary>
        public readonly List<ModelCity> m_modelCityList = new List<ModelCity>();
        private Vector3 m_backAndFillLightColor = new Vector3(0.7f, 0.7f, 0.9f);

        private Vector3 m_keyLightColor = new Vector3(0.7f, 0.7f, 0.5f);

        /// <summary>
        /// Attenuation vector passed by reference to every ModelCity.DrawModel call in the main
        /// lighting pass.
        /// </summary>
        private Vector3 lightAtten = new Vector3(0.15f, 0.01f, 0.001f);

        private readonly GraphicsDevice m_device;

        private readonly EventManager m_eventManager;

        private readonly ScreenManager m_screenManager;
        private DirectionalLight m_light;

        private Effect m_modelEffect;

        private ParticleManager m_particleManager;

        private ScreenSpaceSpriteRenderer m_positionIndicator;

        private SpriteBatch m_spriteBatch;

        private HelicopterRig m_copterRig;

        private Effect instanceEffect;

        //Debug shapes
        private DebugShapesRenderer m_shapeRenderer;

        private Effect xsiShader;

        private Model m_arrow;

        private Texture2D m_arrowTex;

        private ModelInstance m_chopperModelInstance;

        private TexturedQuad plainCircleQuad;
        private TexturedQuad checkPointTextQuad;
        private TexturedQuad timeAttackQuad;
        private TexturedQuad finishedTextQuad;
        private TexturedQuad flagMarkerBaseQuad;
        private TexturedQuad startPointCircleQuad;
        private TexturedQuad startPointTextQuad;
        private TexturedQuad flagQuad;
        private TexturedQuad startPointAccuracyQuad;
        private TexturedQuad startPointAccuracyText;
        private TexturedQuad finishingLineQuad;
        private TexturedQuad startPointHalo;
        private TexturedQuad startPointOrbIconQuad;
        private TexturedQuad startPointOrbTextQuad;

        private Texture2D gateCircleTex;
        private Texture2D gateCheckpointTex;
        private Texture2D raceStartBackgroundTex;
        private Texture2D tallGlowTex;
        private Texture2D raceStartTex;
        private Texture2D accuracyStartTex;
        private Texture2D orbTextTexture;
        private Texture2D orbIconTexture;

        private BasicEffect quadBasicEffect;

        private VertexDeclaration quadbatchVertexDeclare;

        private ContentManager m_content;

        private float flagPointRotate;

        /// <summary>
        /// Only stores the shared device, screen manager and event manager; all graphics resources
        /// are created later in LoadContent, so no draw or subscribe call is valid before that.
        /// </summary>
        public ChopperGameRenderer(GraphicsDevice graphicsDevice, ScreenManager screenManager, EventManager eventManager)
        {
            m_screenManager = screenManager;
            m_eventManager = eventManager;
            m_device = graphicsDevice;
        }
        /// <summary>
        /// Requires LoadContent to have run first, since m_particleManager is only created there;
        /// before that the field is null and this call throws.
        /// </summary>
        public void SubscribeToParticleEvents ()
        {
            m_particleManager.SubscribeToEvents();
        }
        /// <summary>
        /// Builds every resource the draw methods use. The ContentManager is stored first because
        /// the texture helper methods load through m_content, and the helicopter instance is added
        /// to m_modelList before any city so that it sits at index 0.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            m_content = content;
            m_spriteBatch = new SpriteBatch(m_device);
            m_shapeRenderer = new DebugShapesRenderer(content, m_device);
            instanceEffect = content.Load<Effect>(@"Effects\InstanceModel");
            // The rig is created at the identity transform; Draw replaces its World with the
            // chopper matrix from GameRenderState once that matrix has a non-zero translation.
            m_copterRig = new HelicopterRig(m_device, content, Matrix.Identity);
            m_chopperModelInstance = new ModelInstance(m_copterRig.HelicopterModel);
            m_chopperModelInstance.ModelType = ModelInstance.TypeOfModel.chopper;
            m_chopperModelInstance.Texture = content.Load<Texture2D>(@"Models/Helicopter/helo ao");
            m_modelList.Add(m_chopperModelInstance);


            //Arrow
            xsiShader = content.Load<Effect>(@"Effects/xsiShader");
            // The arrow model is drawn by DrawArrow for checkpoint direction hints; every mesh
            // part gets its own clone of the shader so that the parameters DrawArrow sets stay on
            // the arrow's effects.
            m_arrow = content.Load<Model>(@"Models\Race\model arrow");
            m_arrowTex = content.Load<Texture2D>(@"Models\Race\arrow ao");
            foreach (ModelMesh mesh in m_arrow.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = xsiShader.Clone(m_device);
                }
            }
            //TexturedQuad
            var gateCircleTex = LoadTextureFromUiFolder("gatesCircle");
            var gateCheckpointTex = LoadTextureFromUiFolder("gatesTextCheckpoint");
            var raceStartBackgroundTex = LoadTextureFromUiFolder("raceStartBackground");
            var tallGlowTex = LoadTextureFromParticleFolder("tall glow");
            var raceStartTex = LoadTextureFromUiFolder("raceStartCheckpointRace");
            var accuracyStartTex = LoadTextureFromUiFolder("raceStartFlightAccuracy");
            var finishingLineTexture = LoadTextureFromUiFolder("gatesCheckered");
            var baseQuadTexture = LoadTextureFromUiFolder("flag base solo");
            var flagQuadTexture = LoadTextureFromUiFolder("flag solo");
            orbIconTexture = LoadTextureFromUiFolder("gatesOrb");
            orbTextTexture = LoadTextureFromUiFolder("gatesTextOrbHunting");
            // Each TexturedQuad is built at the origin with a fixed normal and up vector plus two
            // size values and one texture; the draw methods place it later through a world matrix
            // passed to Draw or PreDrawTransform.
            plainCircleQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 50, 50, m_device, gateCircleTex);
            checkPointTextQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 50, 50, m_device, gateCheckpointTex);
            timeAttackQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 100, m_device, LoadTextureFromUiFolder("raceStartCheckpointRaceIcon"));
            finishedTextQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 50, 50, m_device, LoadTextureFromUiFolder("gatesTextFinish"));
            flagMarkerBaseQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 20, 20, m_device, baseQuadTexture);
            // Holds two statements: the flag quad and the start-point background circle, which
            // RenderMissionStarts batches for every visible mission start.
            flagQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 20, 20, m_device, flagQuadTexture); startPointCircleQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 100, m_device, raceStartBackgroundTex);
            startPointTextQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 100, m_device, raceStartTex);
            startPointAccuracyQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 100, m_device, LoadTextureFromUiFolder("raceStartFlightAccuracyIcon"));
            startPointAccuracyText = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 100, m_device, accuracyStartTex);
            finishingLineQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 100, m_device, finishingLineTexture);
            // The halo is built with 100 and 1000 instead of the 100 and 100 used by the other
            // start-point quads, and is batched with the glow texture in RenderMissionStarts.
            startPointHalo = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 1000, m_device, tallGlowTex);
            startPointOrbIconQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 100, m_device, orbIconTexture);
            startPointOrbTextQuad = new TexturedQuad(Vector3.Zero, Vector3.Backward, Vector3.Up, 100, 100, m_device, orbTextTexture);
            // Copies the locals into the fields that RenderActiveMission and RenderMissionStarts
            // pass to DrawBatchVertices; without these assignments those batches would be drawn
            // with null textures.
            this.gateCircleTex = gateCircleTex;
            this.gateCheckpointTex = gateCheckpointTex;
             this.raceStartBackgroundTex = raceStartBackgroundTex;
             this.tallGlowTex = tallGlowTex;
             this.raceStartTex = raceStartTex;
             this.accuracyStartTex = accuracyStartTex;
            //base effect
            quadBasicEffect = new BasicEffect(m_device, null);
            // Matches the VertexPositionColorTexture vertices produced by
            // TexturedQuad.BatchVertices and is set on the device before each batched draw.
            quadbatchVertexDeclare = new VertexDeclaration(m_device, VertexPositionColorTexture.VertexElements);

            // Each city piece is loaded from Models/City with its paired texture and appended to
            // both model lists, so this call order is also the draw order in DrawMainLightingPass.
            LoadCity(m_device, content, @"model inner city one", @"ao inner city 1");
            LoadCity(m_device, content, @"model middle city 1", @"ao middle city 1");
            LoadCity(m_device, content, @"model middle city 2", @"ao middle city 2");
            LoadCity(m_device, content, @"model middle city 3", @"ao middle city 3");
            LoadCity(m_device, content, @"model middle city 4", @"ao middle city 4");
            LoadCity(m_device, content, @"model outer city 1", @"ao outer city 1");
            LoadCity(m_device, content, @"model outer city 2", @"ao outer city 2");
            LoadCity(m_device, content, @"model outer city 3", @"ao outer city 3");
            LoadCity(m_device, content, @"model outer city 4", @"ao outer city 4");
            LoadCity(m_device, content, @"object de art", @"object de art ao");
            // Only the ground uses the overload that sets whiteBase, and it passes true.
            LoadCity(m_device, content, @"ground", @"ground ao", true);
            LoadCity(m_device, content, @"periphery inner", @"periphery inner ao");
            LoadCity(m_device, content, @"periphery outer", @"periphery outer ao");


            int width = m_device.PresentationParameters.BackBufferWidth;
            int height = m_device.PresentationParameters.BackBufferHeight;
            // The light built here is not passed to any draw call in this class; the arrow and the
            // cities take their light values from RenderParameterStore and lightAtten.
            m_light = new DirectionalLight();
            m_light.Direction = new Vector3(-10, -10, -10);
            m_light.Direction.Normalize();
            m_light.Color = new Vector3(0.7f, 0.7f, 0.4f);
            m_modelEffect = content.Load<Effect>(@"Effects\Model");

            // Created last because it needs the event and screen managers from the constructor;
            // SubscribeToParticleEvents and Draw both use it.
            m_particleManager = new ParticleManager(m_eventManager, m_screenManager);
            m_positionIndicator = new ScreenSpaceSpriteRenderer(m_spriteBatch, m_device);
        }
        private Texture2D LoadTextureFromUiFolder(string name)
        {
            return m_content.Load<Texture2D>(@"Textures\ui\" + name);
        }
        /// <summary>
        /// Same as the UI loader but under Particles\, for example "tall glow" becomes
        /// Particles\tall glow.
        /// </summary>
        private Texture2D LoadTextureFromParticleFolder(string name)
        {
            return m_content.Load<Texture2D>(@"Particles\" + name);
        }
        /// <summary>
        /// Loads one city model and its texture from Models/City, gives every mesh part its own
        /// clone of the shader, and registers the result as a collidable environment model in both
        /// m_modelList and m_modelCityList.
        /// </summary>
        private void LoadCity(GraphicsDevice graphicsDevice, ContentManager content, string modelName, string aOTextureName)
        {
            Model cityModel = content.Load<Model>(@"Models/City/" + modelName);
            Texture2D cityTexture = content.Load<Texture2D>(@"Models/City/" + aOTextureName);

            foreach (ModelMesh mesh in cityModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Each part gets a separate clone so that each part's effect holds its own
                    // parameter values instead of sharing one effect object.
                    part.Effect = xsiShader.Clone(graphicsDevice);
                }
            }
            {
                ModelCity city = new ModelCity(cityModel);
                city.Texture = cityTexture;
                city.ModelType = ModelInstance.TypeOfModel.environment;
                city.Collidable = true;
                m_modelList.Add(city);
                m_modelCityList.Add(city);
            }

        }
        /// <summary>
        /// Identical to the four-argument overload except that it also copies whiteBase onto the
        /// ModelCity; LoadContent calls it only for the ground.
        /// </summary>
        private void LoadCity(GraphicsDevice graphicsDevice, ContentManager content, string modelName, string aOTextureName, bool whiteBase)
        {
            Model cityModel = content.Load<Model>(@"Models/City/" + modelName);
            Texture2D cityTexture = content.Load<Texture2D>(@"Models/City/" + aOTextureName);

            foreach (ModelMesh mesh in cityModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = xsiShader.Clone(graphicsDevice);
                }
            }
            {
                ModelCity city = new ModelCity(cityModel);
                city.Texture = cityTexture;
                city.whiteBase = whiteBase;
                city.ModelType = ModelInstance.TypeOfModel.environment;
                city.Collidable = true;
                m_modelList.Add(city);
                m_modelCityList.Add(city);
            }

        }
        /// <summary>
        /// Per-frame entry point. Order matters: opaque models are drawn with blending and alpha
        /// test off, then blending is switched on for mission markers, then debug shapes and
        /// particles are drawn last over the scene.
        /// </summary>
        public void Draw(GameTime gameTime, GameRenderState renderState, Matrix worldMatrix, Matrix viewMatrix, Matrix projectionMatrix,
                      float nearClip, float farClip, BoundingFrustum frustrum, float dayNightCycleChange)
        {
            m_device.RenderState.DepthBufferEnable = true;
            m_device.RenderState.AlphaBlendEnable = false;
            m_device.RenderState.AlphaTestEnable = false;
            // The clear colour is ColourOne darkened by 0.05 per channel, so (0.5, 0.6, 0.7)
            // clears to (0.45, 0.55, 0.65).
            Vector3 clearColor = RenderParameterStore.ColourOne.ToVector3();
            clearColor -= new Vector3(0.05f);
            m_device.Clear(new Microsoft.Xna.Framework.Graphics.Color(clearColor));

            m_particleManager.UpdateEmitters(gameTime);
            // Defaults to an empty list so the particle update always gets a non-null collection;
            // only an OrbMission replaces it, with that mission's own list object, because List is
            // a reference type.
            List<Vector3> collectionPoints = new List<Vector3>();
            if (renderState.ActiveMission is OrbMission)
            {
                var orbMission = renderState.ActiveMission as OrbMission;
                collectionPoints = orbMission.m_collectionPoints;
            }
            m_particleManager.Update(gameTime, viewMatrix, projectionMatrix, collectionPoints);
            // A chopper matrix with zero translation is ignored, so the rig keeps the last world
            // matrix it was given (identity until the first non-zero one arrives).
            if (renderState.ChopperWorldMatrix.Translation != Vector3.Zero)
            {
                m_copterRig.World = renderState.ChopperWorldMatrix;
            }

            // Rotor animation is advanced before the bones are read, so index 0 (the chopper
            // instance added first in LoadContent) gets this frame's pose.
            m_copterRig.UpdateAnimations(gameTime, renderState.RotorRotationSpeed);
            m_modelList[0].Bones = m_copterRig.BoneTransforms;

            // No shadow target is passed; the camera world matrix and frustum are forwarded as
            // given.
            DrawMainLightingPass(gameTime, null, viewMatrix, projectionMatrix, worldMatrix, renderState, frustrum);

            // Blending and alpha test stay on for everything drawn after this point, including the
            // mission quads, debug shapes and particles.
            m_device.RenderState.AlphaBlendEnable = true;
            m_device.RenderState.AlphaTestEnable = true;
            if (renderState.ActiveMission != null)
            {
                RenderActiveMission(renderState, ref viewMatrix, ref projectionMatrix, ref worldMatrix);
            }

            // Start markers are shown only while no mission is active and at least one mission is
            // in range, so the two marker paths never draw in the same frame.
            if (renderState.MissionInRange != null && renderState.ActiveMission == null)
            {
                RenderMissionStarts(renderState, ref viewMatrix, ref projectionMatrix, ref worldMatrix, ref frustrum);
            }
            // The shape renderer takes a combined view-projection matrix; it is drawn after the
            // mission rendering, where the race path adds its cylinders through
            // m_shapeRenderer.Cylinder.
            Matrix viewProjectMatrix;
            Matrix.Multiply(ref viewMatrix, ref projectionMatrix, out viewProjectMatrix);
            m_shapeRenderer.Draw(ref viewProjectMatrix);

            m_particleManager.Draw(gameTime);
        } private void DrawMainLightingPass(GameTime gameTime, RenderTarget2D shadowOcclusion,
    Matrix view, Matrix projection, Matrix world, GameRenderState renderState, BoundingFrustum cameraFrustrum)
        {
            // Draws each city with the camera world translation and the current rig translation,
            // the shared lightAtten and the four-light technique name, then draws the helicopter
            // through its rig; the cities come first in m_modelCityList load order.
            Vector3 worldPosition;
            Vector3 chopperPosition;
            foreach (ModelCity city in m_modelCityList)
            {
                worldPosition = world.Translation;
                // Read inside the loop, so each city gets the rig position set earlier in Draw
                // this frame.
                chopperPosition = m_copterRig.World.Translation;
                city.DrawModel(ref view, ref projection, ref worldPosition, ref chopperPosition, ref lightAtten, RenderParameterStore.TechniqueFourLights);
            }
            m_copterRig.DrawCopterModel(ref view, ref projection, world.Translation);

        }
        /// <summary>
        /// Draws markers for the mission in progress. Checkpoint missions show gate quads, one
        /// direction arrow and a finish line; Race missions (handled as AccuracyMission) show debug
        /// cylinders along the route and a finish line. Any other mission type draws nothing here.
        /// </summary>
        private void RenderActiveMission(GameRenderState renderState, ref Matrix view, ref Matrix projection, ref Matrix worldMatrix)
        {
            switch (renderState.ActiveMission.MissionType)
            {

                case MissionType.Checkpoint:
                    {
                        var checkpointMission = renderState.ActiveMission as CheckpointMission;
                        // While the start delay is still running, nothing is drawn for a
                        // checkpoint mission.
                        if (!checkpointMission.StartDelayFinished)
                            break;

                        // Cleared after the first arrow so that only the nearest gate gets a
                        // direction arrow in each frame.
                        bool drawArrow = true;
                        var circleBatched = new List<VertexPositionColorTexture>();
                        var textBatched = new List<VertexPositionColorTexture>();

                        // Every remaining waypoint except the last becomes a gate. With three
                        // remaining points, i = 0 and 1 get gate quads and i = 2 gets the finish
                        // line. With one point only the finish line is drawn, and with none the
                        // batches stay empty and DrawBatchVertices skips them.
                        for (int i = 0; i < checkpointMission.RemainingWayPoints.Count; i++)
                        {
                            Vector3 wayPoint = checkpointMission.RemainingWayPoints[i];
                            if (i < checkpointMission.RemainingWayPoints.Count - 1)
                            {
                                Vector3 forward = worldMatrix.Forward;
                                Vector3 up = Vector3.Up;
                                Matrix wayPointMat;
                                Matrix.CreateWorld(ref wayPoint, ref forward, ref up, out wayPointMat);
                                // The next gate (i == 0) swaps colours, using a ColourThree circle
                                // with ColourOne text, while later gates use a ColourOne circle
                                // with ColourThree text, so the upcoming gate stands out.
                                if (i == 0)
                                    plainCircleQuad.PreDrawTransform(wayPointMat, RenderParameterStore.ColourThree, 0f);
                                else
                                    plainCircleQuad.PreDrawTransform(wayPointMat, RenderParameterStore.ColourOne, 0f);
                                foreach (var vert in plainCircleQuad.BatchVertices)
                                {
                                    circleBatched.Add(vert);
                                }

                                Vector3 textPosition;
                                // The text is placed one unit back along the world matrix's
                                // forward vector and given a -0.001 offset, so it sits just in
                                // front of the circle it labels.
                                Vector3.Subtract(ref wayPoint, ref forward, out textPosition);
                                Matrix textMat;
                                Matrix.CreateWorld(ref textPosition, ref forward, ref up, out textMat);
                                if (i == 0)
                                    checkPointTextQuad.PreDrawTransform(textMat, RenderParameterStore.ColourOne, -0.001f);
                                else
                                    checkPointTextQuad.PreDrawTransform(textMat, RenderParameterStore.ColourThree, -0.001f);
                                foreach (var vert in checkPointTextQuad.BatchVertices)
                                {
                                    textBatched.Add(vert);
                                }

                                // Only reached for a waypoint that has a successor, so index i + 1
                                // is always valid here.
                                if (drawArrow)
                                {
                                    Vector3 nextWayPoint = checkpointMission.RemainingWayPoints[i + 1];
                                    Vector3 toNext;
                                    Vector3.Subtract(ref nextWayPoint, ref wayPoint, out toNext);
                                    Vector3 direction;
                                    Vector3.Normalize(ref toNext, out direction);
                                    // Builds a frame around the travel direction. For direction
                                    // (0, 0, -1): side = Up × direction = (-1, 0, 0), and arrowUp
                                    // = side × direction = (0, -1, 0).
                                    Vector3 side = Vector3.Cross(Vector3.Up, direction);
                                    Vector3 arrowUp = Vector3.Cross(side, direction);
                                    // arrowUp is passed as forward and direction as up, so the
                                    // arrow model's up axis points toward the next waypoint. The
                                    // arrow sits 4 units past the gate along that direction and is
                                    // scaled by 10.
                                    DrawArrow(Matrix.CreateScale(10f) * Matrix.CreateWorld(wayPoint + direction * 4f, arrowUp, direction), view, projection, RenderParameterStore.ColourThree);
                                    drawArrow = false;
                                }
                            }
                            else
                            {
                                // The last waypoint gets the checkered finishing-line quad, drawn
                                // right away rather than batched, facing along the world matrix's
                                // forward vector.
                                Vector3 forward = worldMatrix.Forward;
                                Vector3 up = Vector3.Up;
                                Matrix finishMat;
                                Matrix.CreateWorld(ref wayPoint, ref forward, ref up, out finishMat);
                                finishingLineQuad.Draw(ref finishMat, ref view, ref projection, m_device, Microsoft.Xna.Framework.Graphics.Color.White, 0f);
                            }
                        }
                        // One draw call per texture sends all the gate circles, then all the gate
                        // labels, after every gate has been transformed.
                        DrawBatchVertices(circleBatched, gateCircleTex, view, projection);
                        DrawBatchVertices(textBatched, gateCheckpointTex, view, projection);
                    }
                    break;

                case MissionType.Race:
                    // The Race mission type is expected to be an AccuracyMission, since its
                    // RacePoints and InZone are read here.
                    var raceMission = renderState.ActiveMission as AccuracyMission;

                    // Each consecutive pair of race points gets a cylinder, and the last point
                    // starts no segment. Four points give three cylinders: 0-1, 1-2 and 2-3.
                    for (int i = 0; i < raceMission.RacePoints.Count; i++)
                    {
                        if (i < raceMission.RacePoints.Count - 1)
                        {
                            // The whole route changes colour together, using ColourOne while the
                            // chopper is in the zone and ColourTwo otherwise.
                            if (raceMission.InZone)
                                m_shapeRenderer.Cylinder(raceMission.RacePoints[i], raceMission.RacePoints[i + 1], 3, RenderParameterStore.ColourOne, true);
                            else
                                m_shapeRenderer.Cylinder(raceMission.RacePoints[i], raceMission.RacePoints[i + 1], 3, RenderParameterStore.ColourTwo, true);
                        }
                    }
                    // Reads the last race point for the finish line, so this path requires at
                    // least one race point.
                    Vector3 racePosition = raceMission.RacePoints[raceMission.RacePoints.Count - 1];

                    Vector3 finishForward = worldMatrix.Forward;
                    Vector3 finishUp = Vector3.Up;
                    Matrix worldMat;
                    Matrix.CreateWorld(ref racePosition, ref finishForward, ref finishUp, out worldMat);
                    Matrix scale;
                    // The scale is multiplied on the left, so it is applied in the quad's own
                    // space before the world placement, which doubles the finish quad in size
                    // without moving it.
                    Matrix.CreateScale(2, out scale);
                    Matrix.Multiply(ref scale, ref worldMat, out worldMat);
                    finishingLineQuad.Draw(ref worldMat, ref view, ref projection, m_device, Microsoft.Xna.Framework.Graphics.Color.White, 0f);
                    break;
            }
        }

        /// <summary>
        /// Sends vertices that were already transformed through PreDrawTransform as one triangle
        /// list, using the shared BasicEffect with vertex colour and the given texture. World is
        /// set to identity because the placement is already in the vertices.
        /// </summary>
        private void DrawBatchVertices(List<VertexPositionColorTexture> batchedUpVertices, Texture2D tex,
            Matrix view, Matrix projection)
        {
            // Fewer than three vertices cannot make a triangle, so empty batches (no visible gates
            // or starts of that kind) are skipped without touching the device.
            if (batchedUpVertices.Count < 3) return;

            // DrawUserPrimitives needs an array; with 12 vertices it draws 12 / 3 = 4 triangles.
            VertexPositionColorTexture[] verts = batchedUpVertices.ToArray();
            quadBasicEffect.World = Matrix.Identity;
            quadBasicEffect.View = view;
            quadBasicEffect.Projection = projection;
            quadBasicEffect.Texture = tex;
            quadBasicEffect.TextureEnabled = true;
            quadBasicEffect.VertexColorEnabled = true;
            // The declaration must be set on the device before drawing, because the vertices come
            // from a user array rather than a vertex buffer.
            m_device.VertexDeclaration = quadbatchVertexDeclare;
            quadBasicEffect.Begin();
            foreach (EffectPass pass in quadBasicEffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                m_device.DrawUserPrimitives(PrimitiveType.TriangleList, verts, 0, verts.Length / 3);
                pass.End();
            }
            quadBasicEffect.End();
        }
        /// <summary>
        /// Draws start markers for each unfinished, in-range mission whose start lies in the camera
        /// frustum. Icons, and the orb text, are drawn straight away, while the background circles,
        /// the checkpoint and accuracy labels and the glow halos are gathered across all missions
        /// and drawn afterwards with one call per texture.
        /// </summary>
        private void RenderMissionStarts(GameRenderState renderState, ref Matrix view, ref Matrix projection, ref Matrix worldMatrix, ref BoundingFrustum frustrum)
        {
            // One list per texture, so each can be drawn in a single DrawBatchVertices call after
            // the loop.
            var raceStartBackgroundBatch = new List<VertexPositionColorTexture>();
            var glowBatched = new List<VertexPositionColorTexture>();
            var checkpointTextBatched = new List<VertexPositionColorTexture>();
            var accuracyTextBatched = new List<VertexPositionColorTexture>();

            foreach (Mission mission in renderState.MissionInRange)
            {
                // Finished missions show no start marker.
                if (mission.Finished) continue;
                // Culls with a sphere of radius 150 around the start point, so a start whose
                // sphere is fully outside the frustum adds no quads and draws no icon.
                var startCircleBoundSphere = new BoundingSphere(mission.StartPoint, 150);
                bool missionStartIsVisible;
                frustrum.Intersects(ref startCircleBoundSphere, out missionStartIsVisible);
                if (missionStartIsVisible == false) continue;
                switch (mission.MissionType)
                {
                    case MissionType.Checkpoint:

                        {
                            float plusZcompensation;
                            Microsoft.Xna.Framework.Graphics.Color startMarkerColor;
                            // While the chopper is inside a start zone, that mission's marker is
                            // tinted ColourOne and its text gets a -0.02 offset; otherwise it is
                            // white with no offset.
                            if (mission.ChopperInStartZone)
                            {
                                plusZcompensation = -0.02f;
                                startMarkerColor = RenderParameterStore.ColourOne;

                            }
                            else
                            {
                                startMarkerColor = Color.White;
                                plusZcompensation = 0;
                            }
                            // The checkpoint start arrow floats 10 units above the chopper and
                            // points from the mission start point toward the first remaining
                            // waypoint, so that list must not be empty while the chopper is in the
                            // start zone.
                            if (mission.ChopperInStartZone)
                            {
                                var chkPointMission = mission as CheckpointMission;
                                var pointToAimAt = chkPointMission.RemainingWayPoints[0];
                                // Overwrites pointToAimAt in place with the vector from the start
                                // point to the first waypoint, then normalises it to a unit
                                // direction.
                                Vector3.Subtract(ref pointToAimAt, ref chkPointMission.StartPoint, out pointToAimAt);
                                Vector3.Normalize(ref pointToAimAt, out pointToAimAt);

                                Matrix scale;
                                Matrix.CreateScale(5f, out scale);
                                var arrowPosition = renderState.ChopperWorldMatrix.Translation + Vector3.Up * 10;
                                Vector3 arrowUp;
                                Vector3 up = Vector3.Right;
                                // Right × aim gives the arrow's forward vector; for an aim of (0,
                                // 0, -1) it is (0, 1, 0).
                                Vector3.Cross(ref up, ref pointToAimAt, out arrowUp);
                                Matrix arrowRotation;
                                // As for the gate arrow, forward and up are given as arrowUp and
                                // the aim, so the model's up axis points at the target. The
                                // left-hand scale of 5 is applied in model space.
                                Matrix.CreateWorld(ref arrowPosition, ref arrowUp, ref pointToAimAt, out arrowRotation);
                                Matrix.Multiply(ref scale, ref arrowRotation, out arrowRotation);
                                DrawArrow(arrowRotation, view, projection, startMarkerColor);
                            }


                            // draw all mission start points
                            var missionStartForward = worldMatrix.Forward;
                            // Start markers face along the world matrix's forward vector and use
                            // its up vector, so every start is oriented the same way as the view.
                            var missionStartUp = worldMatrix.Up;
                            Matrix startPointMat;
                            Matrix.CreateWorld(ref mission.StartPoint, ref missionStartForward, ref missionStartUp, out startPointMat);

                            // The checkpoint icon is drawn straight away, while the background
                            // circle below is only transformed and batched.
                            timeAttackQuad.Draw(ref startPointMat, ref view, ref projection, m_device, startMarkerColor, 0);

                            // Unlike the race branch, the checkpoint background circle keeps a
                            // zero offset even while the chopper is in the start zone.
                            startPointCircleQuad.PreDrawTransform(startPointMat, startMarkerColor, 0f);
                            foreach (var vert in startPointCircleQuad.BatchVertices)
                            {
                                raceStartBackgroundBatch.Add(vert);
                            }

                            // Moves the matrix one unit back along forward before placing the
                            // label, the same offset used for the gate labels.
                            startPointMat.Translation = Vector3.Subtract(startPointMat.Translation, missionStartForward);
                            startPointTextQuad.PreDrawTransform(startPointMat, RenderParameterStore.MissionStartTextColor, plusZcompensation);
                            foreach (var vert in startPointTextQuad.BatchVertices)
                            {
                                checkpointTextBatched.Add(vert);
                            }

                            // The halo direction is the horizontal vector from the world matrix
                            // position to the label, with y dropped. For a label at (100, 50, 0)
                            // and a position at (0, 20, 0) it is (100, 0, 0), which normalises to
                            // (1, 0, 0), so the halo turns to face the viewer but stays upright.
                            var dir = new Vector3(startPointMat.Translation.X, 0, startPointMat.Translation.Z) - new Vector3(worldMatrix.Translation.X, 0, worldMatrix.Translation.Z);

                            dir = Vector3.Normalize(dir);
                            // The halo is anchored at the unshifted start point, not at the label
                            // position used to find its direction.
                            Matrix startPointBaseMat = Matrix.CreateWorld(mission.StartPoint, dir, Vector3.Up);
                            startPointHalo.PreDrawTransform(startPointBaseMat, RenderParameterStore.ColourOne, 0);

                            foreach (var vert in startPointHalo.BatchVertices)
                            {
                                glowBatched.Add(vert);
                            }
                        }
                        break;
                    case MissionType.Race:
                        {

                            // Same tint and offset rule as the checkpoint branch, but race starts
                            // get no arrow.
                            float plusZcompensation;
                            Microsoft.Xna.Framework.Graphics.Color startMarkerColor;
                            if (mission.ChopperInStartZone)
                            {
                                plusZcompensation = -0.02f;
                                startMarkerColor = RenderParameterStore.ColourOne;
                            }
                            else
                            {
                                startMarkerColor = Color.White;
                                plusZcompensation = 0;
                            }


                            // draw all mission start points
                            var missionStartForward = worldMatrix.Forward;
                            var missionStartUp = worldMatrix.Up;
                            Matrix startPointMat;
                            Matrix.CreateWorld(ref mission.StartPoint, ref missionStartForward, ref missionStartUp, out startPointMat);

                            // Race starts use the accuracy icon and accuracy label instead of the
                            // checkpoint ones; the label goes into its own batch because it uses a
                            // different texture.
                            startPointAccuracyQuad.Draw(ref startPointMat, ref view, ref projection, m_device, startMarkerColor, 0);

                            // Here the background circle does take the in-zone offset, unlike in
                            // the checkpoint and orb branches.
                            startPointCircleQuad.PreDrawTransform(startPointMat, startMarkerColor, plusZcompensation);
                            foreach (var vert in startPointCircleQuad.BatchVertices)
                            {
                                raceStartBackgroundBatch.Add(vert);
                            }

                            // Same one-unit pull back along forward as the checkpoint label.
                            startPointMat.Translation = Vector3.Subtract(startPointMat.Translation, missionStartForward);
                            startPointAccuracyText.PreDrawTransform(startPointMat, RenderParameterStore.MissionStartTextColor, plusZcompensation);
                            foreach (var vert in startPointAccuracyText.BatchVertices)
                            {
                                accuracyTextBatched.Add(vert);
                            }

                            var dir = new Vector3(startPointMat.Translation.X, 0, startPointMat.Translation.Z) - new Vector3(worldMatrix.Translation.X, 0, worldMatrix.Translation.Z);

                            dir = Vector3.Normalize(dir);
                            Matrix startPointBaseMat = Matrix.CreateWorld(mission.StartPoint, dir, Vector3.Up);
                            startPointHalo.PreDrawTransform(startPointBaseMat, RenderParameterStore.ColourOne, 0);
                            foreach (var vert in startPointHalo.BatchVertices)
                            {
                                glowBatched.Add(vert);
                            }

                        }
                        break;
                    case MissionType.Orb:
                        {

                            // Orb starts follow the same tint and offset rule, with the orb icon
                            // and orb text.
                            float plusZcompensation;
                            Microsoft.Xna.Framework.Graphics.Color startMarkerColor;
                            if (mission.ChopperInStartZone)
                            {
                                plusZcompensation = -0.02f;
                                startMarkerColor = RenderParameterStore.ColourOne;
                            }
                            else
                            {
                                startMarkerColor = Color.White;
                                plusZcompensation = 0;
                            }
                            var missionStartForward = worldMatrix.Forward;
                            var missionStartUp = worldMatrix.Up;
                            Matrix startPointMat;
                            Matrix.CreateWorld(ref mission.StartPoint, ref missionStartForward, ref missionStartUp, out startPointMat);
                            // The orb icon is drawn straight away, while its background circle is
                            // added to the shared background batch with a zero offset.
                            startPointOrbIconQuad.Draw(ref startPointMat, ref view, ref projection, m_device, startMarkerColor, 0);
                            startPointCircleQuad.PreDrawTransform(startPointMat, startMarkerColor, 0);
                            foreach (var vert in startPointCircleQuad.BatchVertices)
                            {
                                raceStartBackgroundBatch.Add(vert);
                            }

                            startPointMat.Translation = Vector3.Subtract(startPointMat.Translation, missionStartForward);
                            // The orb label is drawn straight away with the in-zone offset rather
                            // than batched, so no orb text batch exists; its halo still goes into
                            // the shared glow batch.
                            startPointOrbTextQuad.Draw(ref startPointMat, ref view, ref projection, m_device, RenderParameterStore.MissionStartTextColor, plusZcompensation);
                            var dir = new Vector3(startPointMat.Translation.X, 0, startPointMat.Translation.Z) - new Vector3(worldMatrix.Translation.X, 0, worldMatrix.Translation.Z);

                            dir = Vector3.Normalize(dir);
                            Matrix startPointBaseMat = Matrix.CreateWorld(mission.StartPoint, dir, Vector3.Up);
                            startPointHalo.PreDrawTransform(startPointBaseMat, RenderParameterStore.ColourOne, 0);
                            foreach (var vert in startPointHalo.BatchVertices)
                            {
                                glowBatched.Add(vert);
                            }

                        }
                        break;
                }
            }
            // Batches are drawn in a fixed order after the loop: checkpoint labels, accuracy
            // labels, glow halos, then background circles.
            DrawBatchVertices(checkpointTextBatched, raceStartTex, view, projection);
            DrawBatchVertices(accuracyTextBatched, accuracyStartTex, view, projection);
            DrawBatchVertices(glowBatched, tallGlowTex, view, projection);
            DrawBatchVertices(raceStartBackgroundBatch, raceStartBackgroundTex, view, projection);
        }

        /// <summary>
        /// Draws the arrow model once with the given world matrix. It fills the four-light
        /// technique's parameters on each mesh effect from RenderParameterStore and the arrow
        /// texture before each mesh draw. The colour argument is not written into any effect
        /// parameter.
        /// </summary>
        private void DrawArrow(Matrix world, Matrix view, Matrix proj, Microsoft.Xna.Framework.Graphics.Color color)
        {
            // Parameters are set on every call because the arrow is drawn at more than one
            // position in a frame (a gate arrow and a start arrow), each with its own world
            // matrix.
            foreach (ModelMesh mesh in m_arrow.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // Selects the technique by name from the cloned shader; the same name must
                    // exist in the effect file, or the lookup fails.
                    effect.CurrentTechnique = effect.Techniques["ThereAreFourLights"];
                    effect.Parameters["World"].SetValue(world);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Proj"].SetValue(proj);
                    // The shader also receives the inverted view matrix, computed fresh on each
                    // call.
                    effect.Parameters["ViewInv"].SetValue(Matrix.Invert(view));
                    effect.Parameters["lightDir0"].SetValue(RenderParameterStore.lightDir0);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["KeyLightColor"].SetValue(RenderParameterStore.KeyLightColor);
                    effect.Parameters["BackLightColor"].SetValue(RenderParameterStore.BackLightColor);
                    effect.Parameters["FillLightColor"].SetValue(RenderParameterStore.FillLightColor);
                    effect.Parameters["LightAttn"].SetValue(RenderParameterStore.LightAttn);
                    effect.Parameters["PointLightIntensity"].SetValue(RenderParameterStore.PointLightIntensity);
                    // Bones are switched off because the arrow is a static model placed only by
                    // the World matrix.
                    effect.Parameters["useBones"].SetValue(false);
                    effect.Parameters["DiffuseMap"].SetValue(m_arrowTex);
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
                    effect.Parameters["KulerBase"].SetValue(RenderParameterStore.KulerBase);
                }

                // Drawn after the mesh's effects have been filled, so the mesh uses this call's
                // world, view and projection.
                mesh.Draw();

            }
        }
    }
}
