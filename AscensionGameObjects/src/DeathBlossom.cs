/*
 * Runs the player's special weapon as a timed state machine: each Update puts it on the player
 * ship and moves it on one stage. It charges with a sound, then grows a textured square around the
 * ship by one unit per update up to four times its starting size, then shrinks back. The collision
 * sphere's radius follows the square's half-width. HandleCollisionOnEnemy passes each overlapping
 * enemy and a per-instance list to a shared helper whose result it returns, and a counted boss hit
 * cuts the growth short. Draw shows the square only while it grows or shrinks, and the GONE stage
 * clears the player's SpecialActive flag.
 */
using GameLibrary.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Ascension.GameObjects
{
    class DeathBlossom : Projectile, ISpecialWeapon
    {
        /// <summary>
        /// Size change per Update call, in world units; since the sizes are whole numbers, stepping
        /// by 1 lands exactly on finalSize and startingSize.
        /// </summary>
        private const float CHANGE_RATE = 1f;
        private BasicEffect effect;
        private readonly GraphicsDevice graphicsDevice;
        private Status theStatus = Status.CHARGING;
        private VertexPositionColorTexture[] theVertices;
        private int startingSize;
        private float currentSize;
        private readonly int finalSize;
        private byte alphaScale;
        private Color theColor;
        /// <summary>
        /// Passed by ref to the shared collision helper on every overlapping hit and kept for the
        /// whole life of this blossom.
        /// </summary>
        private List<GameObject> collidedEnemies;
        private Texture2D deathRingTexture;

        internal DeathBlossom(PlayerObject parent) : base(parent.Location, parent.Location, GameObjectSettings.ObjectParameters[ObjectType.DEATHBLOSSOM])
        {

            theColor = new Color(new Vector4(Color.Black.ToVector3(), alphaScale));
            // The cast applies to the radius before doubling: a radius of 12.7 gives 12 * 2 = 24,
            // so finalSize becomes 96.
            startingSize = (int)parent.BoundingSphere.Radius * 2;
            currentSize = startingSize;
            finalSize = startingSize * 4;
            graphicsDevice = GameObjectManager.graphicsDevice;
            deathRingTexture = GameObjectManager.contentManager.Load<Texture2D>("death-blossom-ring");
            theVertices = new VertexPositionColorTexture[4];
            collidedEnemies = new List<GameObject>();
            InitializeVertices();
            InitializeEffect();

        }

        private void InitializeVertices()
        {
            // The collision radius equals the half-width of the drawn square, so hits cover the
            // square's inscribed circle, not its corners.
            boundingSphere.Radius = currentSize;
            // Corners go top-left, top-right, bottom-left, bottom-right, so the four-vertex
            // triangle strip in DrawExpandingRing makes two triangles covering the square, with
            // texture coordinates stretching the whole texture over it.
            theVertices[0] = new VertexPositionColorTexture(
                new Vector3(location.X - currentSize, location.Y + currentSize, 0),
                new Color(new Vector4(Color.Black.ToVector3(), alphaScale)),
                Vector2.Zero);
            theVertices[1] = new VertexPositionColorTexture(
                new Vector3(location.X + currentSize, location.Y + currentSize, 0),
                new Color(new Vector4(Color.Black.ToVector3(), alphaScale)),
                Vector2.UnitX);
            theVertices[2] = new VertexPositionColorTexture(
                new Vector3(location.X - currentSize, location.Y - currentSize, 0),
                new Color(new Vector4(Color.Black.ToVector3(), alphaScale)),
                Vector2.UnitY);
            theVertices[3] = new VertexPositionColorTexture(
                new Vector3(location.X + currentSize, location.Y - currentSize, 0),
                new Color(new Vector4(Color.Black.ToVector3(), alphaScale)),
                Vector2.One);
        }

        private void InitializeEffect()
        {
            // The effect is built only once, and View and Projection are copied from the camera at
            // that moment.
            if (effect == null)
            {
                effect = new BasicEffect(graphicsDevice);
                effect.World = Matrix.Identity;
                effect.View = GameObjectManager.camera.View;
                effect.Projection = GameObjectManager.camera.Projection;
                effect.Texture = deathRingTexture;
                effect.TextureEnabled = true;
            }
        }

        public float PercentageComplete
        {
            get
            {
                // EXPANDING maps to 0..0.5 and CONTRACTING to 0.5..1, and every other stage
                // reports 0; with start 24, final 96 and current 60 it reads 0.25 while growing
                // and 0.75 while shrinking.
                var temp = 0.0f;
                if(theStatus == Status.EXPANDING)
                    temp += CalcDiff();
                if(theStatus == Status.CONTRACTING)
                    temp += 1 - CalcDiff();
                return temp;
            }
        }

        private float CalcDiff()
        {
            // Fraction of the way from startingSize to finalSize, halved so that each of the two
            // travel stages fills half of PercentageComplete.
            return (currentSize - startingSize) / (finalSize - startingSize) / 2f;
        }

        public bool HandleCollisionOnEnemy(GameObject theEnemy)
        {
            var retVal = false;
            // Only an overlap reaches the helper, and its result decides both the return value and
            // the boss check.
            if (boundingSphere.Intersects(theEnemy.BoundingSphere))
            {
                retVal = Methods.VerifyNewCollisionAndProcess(theEnemy, ref collidedEnemies);
            }
            // A counted boss hit switches straight to CONTRACTING, so the ring stops growing at
            // its current size and shrinks back from there.
            if (retVal && theEnemy.TypeOfObject == ObjectType.BOSS)
            {
                theStatus = Status.CONTRACTING;
            }
            return retVal;
        }

        public override void Update(GameTime gameTime)
        {
            // Follows the ship in every stage, so the ring and its collision sphere stay centred
            // on the player.
            location = GameObjectManager.PlayerShip.Location;
            boundingSphere.Center = location;
            switch (theStatus)
            {
                // A new blossom starts in CHARGING, so this stage is reached only if the status is
                // set back to INITIALIZE.
                case Status.INITIALIZE:
                    theStatus = Status.CHARGING;
                    break;

                // The charge sound plays once, on the first Update, and the next two Updates pass
                // through DETONATING into EXPANDING.
                case Status.CHARGING:
                    GameObjectManager.TheAudioEngine.PlaySFX(
                        AudioEngine.SFX.CHARGE,
                        GameObjectManager.Settings.SFXVolume);
                    theStatus = Status.DETONATING;
                    break;

                case Status.DETONATING:
                    theStatus = Status.EXPANDING;
                    break;

                case Status.EXPANDING:
                    // Vertices and collision radius are rebuilt from the size before this step's
                    // change, so drawing and collisions run one unit behind currentSize.
                    InitializeVertices();
                    // Going from 24 to 96 takes 72 growing Updates; the next one, at exactly 96,
                    // plays the detonation sound and turns to shrinking.
                    if (currentSize < finalSize)
                        currentSize += CHANGE_RATE;
                    else
                    {
                        theStatus = Status.CONTRACTING;
                        GameObjectManager.TheAudioEngine.PlaySFX(
                            AudioEngine.SFX.DETONATION,
                            GameObjectManager.Settings.SFXVolume);
                    }
                    break;

                case Status.CONTRACTING:
                    InitializeVertices();
                    // The last CONTRACTING Update rebuilds at startingSize and then switches to
                    // GONE.
                    if (currentSize > startingSize)
                        currentSize -= CHANGE_RATE;
                    else
                        theStatus = Status.GONE;
                    break;
                
                case Status.GONE:
                    // Repeated on every Update while GONE, because nothing in this class changes
                    // the status after that.
                    GameObjectManager.PlayerShip.SpecialActive = false;
                    break;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn while charging, while detonating or once GONE.
            switch (theStatus)
            {
                case Status.EXPANDING:
                case Status.CONTRACTING:
                    DrawExpandingRing(gameTime);
                    break;
            }
        }

        private void DrawExpandingRing(GameTime gameTime)
        {
            foreach (var pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Draws two triangles from the four-vertex strip, once per pass of the effect's
                // current technique.
                graphicsDevice.DrawUserPrimitives(
                    PrimitiveType.TriangleStrip,
                    theVertices,
                    0,
                    2);
            }
        }

        /// <summary>
        /// Stages in the order Update moves through them; GONE is the end.
        /// </summary>
        enum Status
        {
            INITIALIZE,
            CHARGING,
            DETONATING,
            EXPANDING,
            CONTRACTING,
            GONE
        }
    }
}
