/*
 * Drives pulsar enemies that all pulse in step from one shared size. UpdatePulsarParameters grows
 * currentSize by GROWTH_RATE per call up to three times the base bounding radius, then shrinks it
 * back; each pulsar's mode method copies that size into its bounding radius and scale. Pulsars
 * register through HandleDrawableParameter, and that list both feeds the instanced Draw and gives
 * FireShots its origins until FetchTransforms empties it. In hard mode each turnaround fires an
 * aimed shot from every listed pulsar, and a destroyed pulsar releases an eight-way burst.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects.Enemies
{
    /* Enemy object - Space Debris
     * - Pulses on its own timer, and fires off
     * - shots on reaching its max pulse size.
     */
    public class Pulsar : EnemyObject
    {
        /// <summary>
        /// maxSize is the base radius times this factor; for example, radius 10 pulses between 10
        /// and 30.
        /// </summary>
        private const int MAX_SCALE_FACTOR = 3;
        private const float GROWTH_RATE = .2f;
        public const float ROTATION_RATE = .01f;
        private enum Status { GROWING, SHRINKING, FIRING}

        internal static Model instancedPulsarModel;
        internal static List<Pulsar> thesePulsars = new List<Pulsar>();

        private static float maxSize, minSize;
        /// <summary>
        /// Status and size are static, so every pulsar shares one pulse phase.
        /// </summary>
        private static Status theStatus = Status.GROWING;
        /// <summary>
        /// Eight angles in radians, π/4 apart, covering the full circle for the detonation burst.
        /// </summary>
        private static List<float> shotsToFire = new List<float>(
            new float[] {
                1.5707964f,
                0.7853982f,
                0f,
                5.4977875f,
                4.712389f,
                3.926991f,
                3.1415927f,
                2.3561945f,

            } );


        public static float currentSize;

        internal override Toughness Tier { get => Toughness.STRONG; }
        public Pulsar(EnemyParameters enemyParams) : base (enemyParams, GameObjectSettings.ObjectParameters[ObjectType.PULSAR])
        {
            // The component-wise product with (0,-1,0) keeps only the negated Y speed, so pulsars
            // move straight toward lower Y.
            this.speed = Vector3.Multiply(speed, Vector3.Down);
            // These static bounds are rewritten by every constructor, each time from the same
            // settings entry.
            minSize = GameObjectSettings.ObjectParameters[ObjectType.PULSAR].boundingSphere.Radius;
            maxSize = minSize * MAX_SCALE_FACTOR;
        }

        // Class-specific behaviors
        internal static void UpdatePulsarParameters(GameTime gameTime)
        {

            // Behavior - Grow and shrink, Repeat ad nauseum
            switch (theStatus)
            {
                case Status.GROWING:
                    currentSize += GROWTH_RATE;
                    // At 0.2 per call, a radius-10 pulsar needs about 100 calls to grow from 10 to
                    // past 30.
                    if (currentSize > maxSize)
                    {
                        FireShots();
                        theStatus = Status.SHRINKING;
                    }
                    break;
                case Status.SHRINKING:
                    currentSize -= GROWTH_RATE;
                    if (currentSize < minSize)
                    {
                        // Both turnarounds fire, so hard mode gives two aimed volleys per full
                        // pulse.
                        FireShots();
                        theStatus = Status.GROWING;
                    }
                    break;
                // Immediately Go back
                case Status.FIRING:
                    theStatus = Status.GROWING;
                    break;
                default:
                    break;
            }

        }
        
        /// <summary>
        /// Shots come only from pulsars in thesePulsars at the moment of the turnaround, so this
        /// depends on running after pulsars register and before the list is cleared.
        /// </summary>
        private static void FireShots()
        {
            // Boss also takes the term Hard Mode 
            if (!GameObjectManager.isHardMode)
                return;
            // Fire a shot at the player from each pulsar
            for(int i = 0; i < thesePulsars.Count; i++)
                BasicEnemyProjectile.AddNew(thesePulsars[i],
                    BasicEnemyProjectile.GetAngleFacingPlayer(
                        thesePulsars[i].location
                        ));
        }

        /// <summary>
        /// Hands all eight angles to one batch fired from this pulsar.
        /// </summary>
        private static void FireShots(Pulsar origin)
        {
            // Fire Shots in "every direction"
            BasicEnemyProjectile.AddNewBatch(origin, shotsToFire);
        }

        // Pulses - change scale and speed each time it does.
        protected override void EasyMode(GameTime gameTime)
        {
            location = Vector3.Add(location, speed);
            this.orientation.Y += ROTATION_RATE;

            // The collision radius follows the pulse, and scale is size / 10; for example, size 20
            // draws at 2×.
            this.boundingSphere.Radius = currentSize;
            this.scaleFactor = currentSize / 10f;
        }

        protected override void HardMode(GameTime gameTime)
        {
            location = Vector3.Add(location, speed);
            this.orientation.Y += ROTATION_RATE;

            this.boundingSphere.Radius = currentSize;
            this.scaleFactor = (currentSize / 10f);
        }

        protected override void Detonate()
        {
            // The burst fires before the base explosion, and only in hard mode.
            if (GameObjectManager.isHardMode)
                FireShots(this);
            base.Detonate();
        }

        // HW Instancing support.
        // Each object gets added in their update loop, then
        // cleared once drawn.
        internal static void HandleDrawableParameter(EnemyObject myObject)
        {
            // The cast assumes callers pass only pulsars.
            thesePulsars.Add((Pulsar)myObject);
        }

        // Called to clear our tracked pulsars list of their members.
        internal static void ResetDrawableParameters()
        {
            thesePulsars.Clear();
        }

        public static Matrix[] FetchTransforms()
        {
            List<Matrix> theTransforms = new List<Matrix>();
            
            foreach (EnemyObject pulsar in thesePulsars)
                theTransforms.Add(pulsar.World);
            
            // Clearing here means Draw consumes the list, so a second call in the same frame gets
            // no transforms.
            thesePulsars.Clear();
            return theTransforms.ToArray();
        }

        public static void Draw(GameTime gameTime)
        {
            // Get all of the info.
            Matrix[] transforms = FetchTransforms();

            // Draw all the individual pulsars.
            for (int i = 0; i < transforms.Length; i++)
                foreach (ModelMesh mesh in instancedPulsarModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.DirectionalLight0.Enabled = true;
                        // Light points along each instance's local left vector, so shading turns
                        // with the Y rotation.
                        effect.DirectionalLight0.Direction = transforms[i].Left;
                        effect.Alpha = .8f;
                        // The effects belong to the shared mesh, so each property is set again for
                        // every instance before mesh.Draw.
                        effect.World = transforms[i];
                        effect.View = GameObjectManager.camera.View;
                        effect.Projection = GameObjectManager.camera.Projection;
                    }
                    mesh.Draw();
                }
        }
    }
}
