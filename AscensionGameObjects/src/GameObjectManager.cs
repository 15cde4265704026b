/*
 * Acts as the hub for game objects: holds static services (camera, graphics device, content,
 * audio, rumble, settings) and the static list of active enemies that other classes read and
 * extend. Expected call order is constructor (reads object settings, fetches services),
 * LoadContent (models, textures, ExplosionHandler), Initialize, then Reset to create the player
 * before any Update or Draw. Each Update advances the player, enemy projectiles, enemies with
 * collision checks, the boss and explosions, then drops enemies no longer in use. While updating,
 * enemies are sorted into per-type drawable parameters so Draw can render each type in one
 * hardware-instanced pass, streaming per-instance world matrices through a shared dynamic vertex
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using GameLibrary.Camera;
using GameLibrary.Rumble;
using Ascension.ExtensionMethods;
using Ascension.GameObjects.Enemies;
using Ascension.GameObjects.Enemies.Boss;
using GameLibrary.ExplosionSystem;
using GameLibrary.Options;
using GameLibrary.Audio;

namespace Ascension.GameObjects
{
    /// <summary>
    /// Manages and controls all aspects of game objects.
    /// </summary>
    public class GameObjectManager
    {
        /// <summary>
        /// Per-instance vertex layout: four Vector4 elements at 16-byte steps form one 64-byte
        /// Matrix, handed to the shader as BlendWeight usages 0 to 3. It matches the Matrix arrays
        /// uploaded in DrawModelHardwareInstancing.
        /// </summary>
        static VertexDeclaration instanceVertexDeclaration = new VertexDeclaration(
   new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
   new VertexElement(16, VertexElementFormat.Vector4,
                     VertexElementUsage.BlendWeight, 1),
   new VertexElement(32, VertexElementFormat.Vector4,
                     VertexElementUsage.BlendWeight, 2),
   new VertexElement(48, VertexElementFormat.Vector4,
                     VertexElementUsage.BlendWeight, 3));

        private static SpriteFont font;
        private static RumbleHandler theRumbler;
        private static AudioEngine theAudioEngine;
        private static OptionSettings settings;

        //Global Services
        internal static SpriteBatch spriteBatch;
        internal static Camera camera;
        internal static GraphicsDevice graphicsDevice;
        internal static ContentManager contentManager;
        internal static Game theGame;
        internal static bool isHardMode;

        static ExplosionHandler explosionHandler;

        static Texture2D shieldImage;

        /// <summary>
        /// Every active enemy; filled by ReleaseTheHounds, emptied by Revert, pruned by
        /// CleanUpGameObjects.
        /// </summary>
        static List<EnemyObject> enemyObjects = new List<EnemyObject>();

        private static PlayerObject playerShip;

        //Sorting Container
        List<EnemyObject.ShieldParameters> shields = new List<EnemyObject.ShieldParameters>();
        /// <summary>
        /// Only its RGB is used; each shield supplies its own alpha when drawn.
        /// </summary>
        Color shieldColour = Color.Blue;

        /// <summary>
        /// Used with frameRate and elapsedTime by GetFrameRate to count frames per second.
        /// </summary>
        float frameCounter;
        float frameRate;
        TimeSpan elapsedTime = new TimeSpan();

        public static SpriteFont Font { get { return font; } }

        public static AudioEngine TheAudioEngine { get { return theAudioEngine; } set { theAudioEngine = value; } }

        internal static RumbleHandler TheRumbler { get { return theRumbler; } }

        public static OptionSettings Settings { get { return settings; } }

        public static bool IsHardMode { get { return isHardMode; } set { isHardMode = value; } }

        /// <summary>
        /// Returns the live list, not a copy, so callers that add or remove change the enemies that
        /// are updated and drawn.
        /// </summary>
        public static List<EnemyObject> EnemyObjects { get { return enemyObjects; } protected set { } }

        public static Camera Camera { get { return camera; } set { camera = value; } }

        /// <summary>
        /// The Player
        /// </summary>
        public static PlayerObject PlayerShip { get { return playerShip; } }

        /// <summary>
        /// Service lookups cast to concrete types. A service registered under the interface but of
        /// another class throws InvalidCastException. One not registered at all leaves the field
        /// null, which fails later when it is used.
        /// </summary>
        public GameObjectManager(Game game)
        {
            theGame = game;

            contentManager = game.Content;
            GameObjectSettings.ReadFromFile();

            theRumbler = (RumbleHandler)game.Services.GetService(typeof(IRumbleHandler));
            settings = (OptionSettings)game.Services.GetService(typeof(IOptionSettings));
            theAudioEngine = (AudioEngine)game.Services.GetService(typeof(IAudioEngine));
        }

        internal static ExplosionHandler ExplosionHandler { get { return explosionHandler; } }
        
        /// <summary>
        /// graphicsDevice is assigned before projectileBatch is built from it. The ExplosionHandler
        /// is created last, after the device exists.
        /// </summary>
        public void LoadContent(GraphicsDevice graphics)
        {
            
            spriteBatch = new SpriteBatch(graphics);
            font = contentManager.Load<SpriteFont>(@"Fonts\Font");
            graphicsDevice = graphics;
            LoadEnemies(graphics);

            SpriteBatch projectileBatch = new SpriteBatch(graphicsDevice);
            BasicEnemyProjectile.LoadContent(projectileBatch, contentManager);
            PlayerLaser.LoadContent(projectileBatch, contentManager.Load<Texture2D>("player_bullet"));
            PlayerLaser.laserBeam = contentManager.Load<Texture2D>("player_bullet");
            PlayerObject.LoadModels(contentManager.Load<Model>(@"PlayerModels\player"), contentManager.Load<Model>(@"PlayerModels\turret"));
            shieldImage = contentManager.Load<Texture2D>("damaged");

            explosionHandler = new ExplosionHandler(theGame, graphicsDevice);
        }

        /// <summary>
        /// Stores shared models in static fields of each enemy class, so every instance of a type
        /// draws the same model.
        /// </summary>
        private static void LoadEnemies(GraphicsDevice graphics)
        {
            Boss.coreInvulnerable = contentManager.Load<Model>(@"StandardModels\core-invulnerable");
            Boss.coreVulnerable = contentManager.Load<Model>(@"StandardModels\core-vulnerable");

            //Loading Instanced Models

            Tank.instancedTankModel = contentManager.Load<Model>(@"InstancedModels\tank");
            Satellite.instancedSatelliteModel = contentManager.Load<Model>(@"InstancedModels\satellite2");
            Rusher.instancedRusherModel = contentManager.Load<Model>(@"InstancedModels\rusher");
            Pulsar.instancedPulsarModel = contentManager.Load<Model>(@"sphere");
            Strafer.instancedStraferModel = contentManager.Load<Model>(@"InstancedModels\strafer");
            StealthFighter.instancedStealthFighterModel = contentManager.Load<Model>(@"InstancedModels\stealth-fighter");
            Pincer.instancedPincerModel = contentManager.Load<Model>(@"InstancedModels\pincer");
            Glider.instancedGliderModel = contentManager.Load<Model>(@"InstancedModels\glider");
            Rider.instancedRiderModel = contentManager.Load<Model>(@"InstancedModels\rider");

        }

        /// <summary>
        /// GameObject derives its parameters from the current viewport, so this needs the device
        /// ready.
        /// </summary>
        public void Initialize()
        {
            GameObject.CreateParameters(theGame.GraphicsDevice.Viewport);
        }
        /// <summary>
        /// Updates all the game objects.
        /// </summary>
        /// <param name="gameTime">GameTime object</param>
        public void Update(GameTime gameTime)
        {
            // The player updates first, so enemy collisions test against its new position. Enemies
            // flagged unused during this frame are removed only at the end, after taking part in
            // this frame's collisions and drawable sorting.
            playerShip.Update(gameTime);
            UpdateEnemyProjectiles(gameTime);
            UpdateObjects(gameTime);
            UpdateBoss(gameTime);

            PlayerLaser.CleanUp();

            explosionHandler.Update(gameTime);
            CleanUpGameObjects();
        }

        void UpdateBoss(GameTime gameTime)
        {
            BossFactory.TheFactory.Update(gameTime);
        }

        /// <summary>
        /// Re-sorts every enemy into its type's drawable parameters without calling Update or
        /// testing collisions, then prunes unused enemies; gameTime is not read.
        /// </summary>
        public void SpecialFreeze(GameTime gameTime)
        {
            foreach(EnemyObject enemy in enemyObjects)
            {
                SortGameObject(enemy);
            }
            CleanUpGameObjects();
        }

        /// <summary>
        /// Shields are rebuilt from scratch each frame, so only enemies whose shield is active this
        /// frame get one drawn.
        /// </summary>
        private void UpdateObjects(GameTime gameTime)
        {
            shields.Clear();
            
            // Lasers move before enemies are tested, so collisions use this frame's laser
            // positions.
            for (int i = 0; i < PlayerLaser.TheLasers.Count; i++)
            {
                PlayerLaser.TheLasers[i].Update(gameTime);
            }

            // Count is re-read each pass, so enemies added during the loop are also updated this
            // frame.
            for (int i = 0; i < enemyObjects.Count; i++)
            { 
                var objectToUpdate = enemyObjects[i];

                objectToUpdate.Update(gameTime);

                if (objectToUpdate.ShieldIsActive)
                {
                    shields.Add(objectToUpdate.Shield);
                }

                SortGameObject(objectToUpdate);

                // Collision checks are exclusive, in priority order. A hit on the player triggers
                // a mild 150 ms rumble and skips the special weapon and lasers. A special-weapon
                // hit skips the lasers. Otherwise lasers are tried.
                if (objectToUpdate.HandleCollision(playerShip))
                {
                    TheRumbler.RequestRumble(RumbleHandler.RumbleIntensity.Mild, 150);
                }
                else if (playerShip.SpecialActive && playerShip.specialWeapon.HandleCollisionOnEnemy(objectToUpdate))
                {
                }
                else
                {
                    // Stops at the first laser that hits, so an enemy can be scored by at most one
                    // laser per frame.
                    for (int j = 0; j < PlayerLaser.TheLasers.Count; j++)
                    {
                        var laserToUpdate = PlayerLaser.TheLasers[j];
                        
                        if (objectToUpdate.HandleCollision(laserToUpdate))
                        {
                            playerShip.AwardPoints(objectToUpdate.ShouldAwardPoints, laserToUpdate.IsWorthPoints);
                            break;
                        }

                    }

                }
            }
            // Runs once per frame, after all enemies have updated.
            Pulsar.UpdatePulsarParameters(gameTime);
        }

        /// <summary>
        /// Updates a single game object for calculations against the player
        /// or draws it.
        /// </summary>
        /// <param name="objectToUpdate">Object to update</param>
        private void SortGameObject(EnemyObject objectToUpdate)
        {
            // Types without a case here get no drawable parameter from this call.
            switch (objectToUpdate.TypeOfObject)
            {
                case ObjectType.GLIDER:
                    Glider.HandleDrawableParameter(objectToUpdate);
                    break;
                case ObjectType.RIDER:
                    Rider.HandleDrawableParameter(objectToUpdate);
                    break;
                case ObjectType.PINCER:
                    Pincer.HandleDrawableParameter(objectToUpdate);
                    break;
                case ObjectType.STEALTH_FIGHTER:
                    StealthFighter.processDrawable(objectToUpdate);
                    break;
                case ObjectType.RUSHER:
                    Rusher.HandleDrawableParameter(objectToUpdate);
                    break;
                case ObjectType.STRAFER:
                    Strafer.HandleDrawableParameter(objectToUpdate);
                    break;
                case ObjectType.PULSAR:
                    Pulsar.HandleDrawableParameter(objectToUpdate);
                    break;
                case ObjectType.TANK:
                    Tank.HandleDrawableParameter(objectToUpdate);
                    break;
                case ObjectType.LINKER:
                    Linker.HandleDrawableParameter(objectToUpdate);
                    break;
            }
        }

        private void HandlePlayerLaserOnEnemy(GameObject objectToUpdate, PlayerLaser laserToUpdate)
        {
            objectToUpdate.Vitality -= laserToUpdate.Damage;
            laserToUpdate.IsBeingUsed = false;
        }

        /// <summary>
        /// Cleans up unused objects.
        /// </summary>
        private void CleanUpGameObjects()
        {
            // Removes every enemy whose IsBeingUsed is false, whatever the cause of its removal.
            ListExtensions.RemoveAll(enemyObjects, objectToCheck => !objectToCheck.IsBeingUsed);
        }

        /// <summary>
        /// Updates and checks for collisions against the player
        /// for all enemy mounted projectiles.
        /// </summary>
        /// <param name="gameTime">GameTime object</param>
        private static void UpdateEnemyProjectiles(GameTime gameTime)
        {
            // Projectiles are only flagged unused inside the foreach and removed afterwards by
            // Cleanup. A projectile can both hit the player and be tested against the special
            // weapon in the same frame.
            foreach (var projectileToUpdate in BasicEnemyProjectile.TheseBasicEnemyProjectiles)
            {
                projectileToUpdate.Update(gameTime);

                if (projectileToUpdate.BoundingSphere.Intersects(playerShip.BoundingSphere))
                {
                    HandleEnemyProjectileOnPlayer(projectileToUpdate);
                }

                if (playerShip.SpecialActive)
                {
                    playerShip.specialWeapon.HandleCollisionOnEnemy(projectileToUpdate);
                }
            }

            BasicEnemyProjectile.Cleanup();
        }

        /// <summary>
        /// Rumbles, retires the projectile so it cannot hit again, and subtracts its damage from
        /// the player.
        /// </summary>
        private static void HandleEnemyProjectileOnPlayer(BasicEnemyProjectile projectileToUpdate)
        {
            TheRumbler.RequestRumble(RumbleHandler.RumbleIntensity.Mild, 150);
            projectileToUpdate.IsBeingUsed = false;
            playerShip.ModifyVitality(-projectileToUpdate.Damage);
        }

        private void ResetAllLists()
        {
        }

        /// <summary>
        /// Draws all objects in the game.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // Enemy models draw opaque with depth testing. The later alpha-blended group leaves
            // the depth state as set here.
            graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            //Z-PRIORITY
            Rider.Draw(gameTime);
            Glider.Draw(gameTime);
            Pincer.Draw(gameTime);
            Pulsar.Draw(gameTime);
            Rusher.Draw(gameTime);
            StealthFighter.Draw(gameTime);
            Strafer.Draw(gameTime);
            Tank.Draw(gameTime);
            Satellite.Draw(gameTime);
            

            // Projectiles, boss, lasers, shields, player and explosions draw after the enemies, in
            // this order, so later items appear over earlier ones.
            graphicsDevice.BlendState = BlendState.AlphaBlend;
            BasicEnemyProjectile.Draw(gameTime);
            BossFactory.TheFactory.Draw(gameTime);
            PlayerLaser.Draw();
            DrawShields();
            playerShip.Draw(gameTime);

            explosionHandler.Draw(gameTime);
        }

        private void DrawShields()
        {
            spriteBatch.Begin();

            foreach (var shieldToDraw in shields)
            {
                // Shield alpha comes from ShieldTransparency truncated to int, so 127.8 gives 127.
                spriteBatch.Draw(shieldImage, shieldToDraw.ShieldRenderTarget, new Color(shieldColour.R, shieldColour.G, shieldColour.B, (int)shieldToDraw.ShieldTransparency));
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Counts frames until more than one second has accumulated. It then subtracts one second,
        /// keeping the remainder, and records the count. For example, 61 frames reaching 1.004 s
        /// gives frameRate 61 and carries 0.004 s into the next second.
        /// </summary>
        private void GetFrameRate(GameTime gameTime)
        {
            frameCounter++;
            elapsedTime += gameTime.ElapsedGameTime;
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);

                frameRate = frameCounter;
                frameCounter = 0;
            }
        }

        private void DrawBasicEnemyProjectiles(GameTime gameTime)
        {

        }

        private static void DrawShipLasers()
        {

        }

        /// <summary>
        /// With useNewStyle, Model.Draw handles effects. Otherwise every effect is cast to
        /// BasicEffect and given default lighting, so a mesh using another effect type throws
        /// InvalidCastException.
        /// </summary>
        public static void DrawUninstancedModel(Matrix worldToDraw, Model myModel, bool useNewStyle)
        {
            //We don't need to instance this model.
            if (useNewStyle)
            {
                myModel.Draw(worldToDraw, camera.View, camera.Projection);
                return;
            }

            foreach (ModelMesh myModelMesh in myModel.Meshes)
            {
                foreach (BasicEffect effect in myModelMesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = worldToDraw;
                    effect.View = camera.View;
                    effect.Projection = camera.Projection;
                }
                myModelMesh.Draw();
            }
        }

        /// <summary>
        /// Bone transforms are recomputed on every call. Each mesh's base world is its parent
        /// bone's absolute transform, combined in the shader with each instance matrix.
        /// </summary>
        public static void DrawInstancedModels(Model theInstancedModel, Matrix[] collectedWorld)
        {
            //Nothing is actually being drawn.
            if (collectedWorld.Length == 0)
            {
                return;
            }
            Matrix[] modelBones = new Matrix[theInstancedModel.Bones.Count];
            theInstancedModel.CopyAbsoluteBoneTransformsTo(modelBones);
            DrawModelHardwareInstancing(theInstancedModel, modelBones, collectedWorld, camera.View, camera.Projection);
        }

        /// <summary>
        /// Shared by every instanced model; grows as needed and is never shrunk.
        /// </summary>
        static DynamicVertexBuffer instanceVertexBuffer;


        private static void DrawModelHardwareInstancing(Model model, Matrix[] modelBones, Matrix[] instances, Matrix view, Matrix projection)
        {
            if (instances.Length == 0)
            {
                return;
            }


            //Need to allocate a new vertexBuffer
            if (instanceVertexBuffer == null || instances.Length > instanceVertexBuffer.VertexCount)
            {
                if (instanceVertexBuffer != null)
                {
                    instanceVertexBuffer.Dispose();
                }

                // Sized exactly to the current instance count. For example, 12 then 30 instances
                // reallocates to 30, and a later 20 reuses that buffer.
                instanceVertexBuffer = new DynamicVertexBuffer(graphicsDevice, instanceVertexDeclaration, instances.Length, BufferUsage.WriteOnly);
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Unbinds the streams first, because XNA rejects SetData on a buffer still
                    // bound to the device. The instance data is re-uploaded for every mesh part.
                    graphicsDevice.SetVertexBuffers(null);
                    instanceVertexBuffer.SetData(instances, 0, instances.Length, SetDataOptions.Discard);

                    // Stream 0 carries the mesh vertices (frequency 0); stream 1 advances one
                    // matrix per instance (frequency 1).
                    graphicsDevice.SetVertexBuffers(
                        new VertexBufferBinding(meshPart.VertexBuffer, meshPart.VertexOffset, 0),
                        new VertexBufferBinding(instanceVertexBuffer, 0, 1));

                    graphicsDevice.Indices = meshPart.IndexBuffer;

                    Effect effect = meshPart.Effect;
                    // The model's effect must provide a HardwareInstancing technique and World,
                    // View and Projection parameters.
                    effect.CurrentTechnique = effect.Techniques["HardwareInstancing"];
                    effect.Parameters["World"].SetValue(modelBones[mesh.ParentBone.Index]);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        // One call per pass draws instances.Length copies of the mesh part.
                        graphicsDevice.DrawInstancedPrimitives(PrimitiveType.TriangleList, 0, 0, meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount, instances.Length);
                    }
                }
            }
        }

        /// <summary>
        /// No duplicate check: adding the same enemy twice makes it update, collide and draw twice
        /// per frame.
        /// </summary>
        public static void ReleaseTheHounds(EnemyObject objectToAdd)
        {
            enemyObjects.Add(objectToAdd);
        }

        public static void ReleaseTheHounds(List<EnemyObject> objectsToAdd)
        {
            enemyObjects.AddRange(objectsToAdd);
        }
        
        public static void ReleaseTheHounds(EnemyObject[] toRelease)
        {
            enemyObjects.AddRange(toRelease);
        }

        public void Reset(PlayerIndex currentPlayer)
        {
            // A new player replaces the old one, and the rumble follows the chosen controller
            // before the shared lists are cleared.
            playerShip = new PlayerObject(currentPlayer);
            theRumbler.SetMainController(currentPlayer);
            Revert();
        }

        /// <summary>
        /// Clears projectiles, lasers, enemies, explosion particles and each type's drawable
        /// parameters. The player and BossFactory are left untouched.
        /// </summary>
        public static void Revert()
        {
            BasicEnemyProjectile.TheseBasicEnemyProjectiles.Clear();
            PlayerLaser.TheLasers.Clear();
            enemyObjects.Clear();
            ExplosionHandler.Reset();
            Tank.ResetDrawableParameters();
            Pulsar.ResetDrawableParameters();
            Rusher.ResetDrawableParameters();
            StealthFighter.ResetDrawableParameters();
            Strafer.ResetDrawableParameters();
            Glider.ResetDrawableParameters();
            Pincer.ResetDrawableParameters();
            Rider.ResetDrawableParameters();
            Satellite.ResetDrawableParameters();
        }

        /// <summary>
        /// Only zeroes Vitality; enemies stay in the list until a cleanup pass finds IsBeingUsed
        /// false.
        /// </summary>
        public static void DestroyAllEnemies()
        {
            // A Boss is passed over; every other enemy in the list is destroyed.
            foreach (EnemyObject enemyToUpdate in enemyObjects)
            {
                if (enemyToUpdate is Boss)
                {
                    continue;
                }

                enemyToUpdate.Vitality = 0;
            }
        }

        /// <summary>
        /// Linear search over the live enemy list.
        /// </summary>
        internal static bool IsInList(EnemyObject enemyObject)
        {
            return EnemyObjects.Contains(enemyObject);
        }
    }
}
