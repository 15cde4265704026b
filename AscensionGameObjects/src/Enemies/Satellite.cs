/*
 * Runs an enemy that awards no points, is tied to an owner enemy and follows one of four movement
 * modes. Each mode is a delegate that both EasyMode and HardMode call. Orbiting satellites step 3
 * degrees per update around the owner and copy the owner's in-use flag. Homing ones chase a target
 * for a set time and then fly straight, and launched ones just add speed each update. Static
 * helpers build evenly spaced rings, switch a satellite's mode and pick the nearest one from a
 * provider. Drawing uses a static queue filled by HandleDrawableParameter and emptied by
 * FetchTransforms, and each satellite is drawn mesh by mesh rather than instanced.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Ascension.GameObjects.Enemies
{
    public class Satellite : EnemyObject
    {
        /// <summary>
        /// Radians added to or taken from the satellite's own Z spin on each orbiting update.
        /// </summary>
        private const float LOCAL_ROTATION_RATE = 0.05f;
        /// <summary>
        /// Degrees in a full orbit, and also the span that GenerateSatellites divides among a ring.
        /// </summary>
        private const int MAX_POSITION = 360;
        /// <summary>
        /// Degrees moved around the owner per orbiting update.
        /// </summary>
        private byte rotationVelocity = 3;
        private Behavior satelliteType;
        /// <summary>
        /// Chosen in the constructor and swapped by the Change methods, always together with
        /// satelliteType.
        /// </summary>
        private UpdateRoutine UpdateSatellite;
        internal static Model instancedSatelliteModel;
        private static List<Satellite> theseSatellites = new List<Satellite>();
        private EnemyObject owner;
        private float distanceFromParent;
        /// <summary>
        /// Both are in degrees: currentPosition is the orbit angle travelled so far, and
        /// offsetAngle is a fixed start angle added to it.
        /// </summary>
        private int currentPosition, offsetAngle;
        private GameObject target;
        /// <summary>
        /// Milliseconds, compared against homingTime, which UpdateHomingSatellite sums from elapsed
        /// frame time.
        /// </summary>
        private int maxHomingDuration;
        private int homingTime;
        /// <summary>
        /// Set on a damaging contact, so an overlap lasting several frames hurts the player only
        /// once; any HandleCollision call without an overlap clears it.
        /// </summary>
        private bool hitThePlayer;

        internal override Toughness Tier
        {
            get
            {
                return Toughness.SPECIAL;
            }
        }

        public enum Behavior
        {
            ORBITING_CLOCKWISE,
            ORBITING_COUNTERCLOCKWISE,
            HOMING,
            LAUNCHED
        }

        private delegate void UpdateRoutine(GameTime gameTime);

        public Behavior SatelliteType
        {
            get
            {
                return satelliteType;
            }
            set
            {
                satelliteType = value;
            }
        }

        public float DistanceFromParent
        {
            get
            {
                return distanceFromParent;
            }
            set
            {
                distanceFromParent = value;
            }
        }

        public int CurrentPosition
        {
            get
            {
                return currentPosition;
            }
        }

        public int OffsetAngle
        {
            get
            {
                return offsetAngle;
            }
            set
            {
                offsetAngle = value;
            }
        }

        /// <summary>
        /// This will determine whether or not the satellite will be worth points when it is destroyed.
        /// </summary>
        public override bool ShouldAwardPoints
        {
            get
            {
                return false;
            }
        }

        public Satellite(EnemyParameters theParams, EnemyObject parent, float distance, int startingAngle, Behavior typeOfSatellite)
            : base(theParams, GameObjectSettings.ObjectParameters[ObjectType.SATELLITE])
        {
            scaleFactor = 2.5f;
            satelliteType = typeOfSatellite;
            owner = parent;
            distanceFromParent = distance;
            offsetAngle = startingAngle;
            // Each of the four Behavior values maps to its own routine, so UpdateSatellite is set
            // for every declared value.
            switch (satelliteType)
            {
                case Behavior.ORBITING_CLOCKWISE:
                    UpdateSatellite = new UpdateRoutine(UpdateClockwiseOrbitSatellite);
                    break;

                case Behavior.ORBITING_COUNTERCLOCKWISE:
                    UpdateSatellite = new UpdateRoutine(UpdateCounterClockwiseOrbitSatellite);
                    break;

                case Behavior.HOMING:
                    UpdateSatellite = new UpdateRoutine(UpdateHomingSatellite);
                    break;

                case Behavior.LAUNCHED:
                    UpdateSatellite = new UpdateRoutine(UpdateLaunchedSatellite);
                    break;
            }
            // Call this method after setting the satellite type in the case that we are creating a satellite in-game
            GameObjectManager.ReleaseTheHounds(this);

        }

        private void UpdateCounterClockwiseOrbitSatellite(GameTime gameTime)
        {
            // The angle grows from 0 in steps of 3 and then resets; the check runs before the add,
            // so 357 becomes 360 and the update after that becomes 0.
            orientation.Z -= LOCAL_ROTATION_RATE;
            if (currentPosition < MAX_POSITION)
                currentPosition += rotationVelocity;
            else
                currentPosition = 0;
            // The offset (d, d, 0) has length d times root 2 at 45 degrees, so the satellite
            // circles the owner at that radius, at 45 + currentPosition + offsetAngle degrees;
            // with d = 10 and an angle of 0 it sits at (10, 10) from the owner.
            location = Vector3.Add(
                owner.Location + Vector3.Transform(new Vector3(distanceFromParent, distanceFromParent, 0),
                Matrix.CreateRotationZ(MathHelper.ToRadians(currentPosition + offsetAngle))), new Vector3());
            // While orbiting, a satellite stops being used in the same update its owner does.
            isBeingUsed = owner.IsBeingUsed;
        }

        private void UpdateClockwiseOrbitSatellite(GameTime gameTime)
        {
            orientation.Z += LOCAL_ROTATION_RATE;
            // Counting down, the angle dips to -3 before resetting: 3, 0, -3, 360, 357; -3 and 357
            // give the same rotation.
            if (currentPosition >= 0)
                currentPosition -= rotationVelocity;
            else
                currentPosition = MAX_POSITION;
            location = Vector3.Add(
                owner.Location + Vector3.Transform(new Vector3(distanceFromParent, distanceFromParent, 0),
                Matrix.CreateRotationZ(MathHelper.ToRadians(currentPosition + offsetAngle))), new Vector3());
            isBeingUsed = owner.IsBeingUsed;
        }

        private void UpdateLaunchedSatellite(GameTime gameTime)
        {
            // speed is used as a full velocity vector; the Change methods turn it into a direction
            // scaled per component before switching to this routine.
            location = Vector3.Add(location, speed);
        }

        private void UpdateHomingSatellite(GameTime gameTime)
        {
            // target is private and set only by ChangeSatelliteTypeToHoming, so a satellite must
            // pass through that method before this routine runs.
            trajectory = Vector3.Subtract(target.Location, location);
            trajectory.Normalize();
            // Each step heads for the target's current location, scaled per component by speed, so
            // the path bends as the target moves.
            Vector3 toLocation = Vector3.Add(Vector3.Multiply(trajectory, speed), location);
            // ElapsedGameTime.Milliseconds is only the milliseconds component of the frame time.
            homingTime += gameTime.ElapsedGameTime.Milliseconds;
            // Once the duration is exceeded, the satellite keeps its current heading and flies
            // straight from the next update; this update still applies the homing step.
            if (homingTime > maxHomingDuration)
            {
                satelliteType = Behavior.LAUNCHED;
                Vector3 direction = Vector3.Subtract(target.Location, location);
                direction.Normalize();
                // speed becomes a velocity along the line to the target, so
                // UpdateLaunchedSatellite keeps that heading.
                speed = Vector3.Multiply(direction, speed);
                UpdateSatellite = UpdateLaunchedSatellite;
            }
            location = toLocation;
        }

        internal static void HandleDrawableParameter(EnemyObject myObject)
        {
            theseSatellites.Add((Satellite)myObject);
        }

        internal static void ResetDrawableParameters()
        {
            theseSatellites.Clear();
        }

        public static Matrix[] FetchTransforms()
        {
            List<Matrix> worlds = new List<Matrix>();
            foreach (EnemyObject mySatellite in theseSatellites)
            {
                worlds.Add(mySatellite.World);
            }
            // Empties the shared queue, so a second call returns an empty array until the queue is
            // filled again.
            theseSatellites.Clear();
            return worlds.ToArray();
        }

        /// <summary>
        /// Draws the satellites from specific source
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="toDraw"></param>
        public static void Draw(GameTime gameTime, List<Satellite> toDraw )
        {
            // Uses the list overload, which reads each satellite's world field and leaves the
            // static queue untouched.
            Draw(gameTime, FetchTransforms( toDraw ));
        }

        /// <summary>
        /// Draws a satellite at each of the given world transforms
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="theWorlds"></param>
        private static void Draw(GameTime gameTime, Matrix[] theWorlds)
        {
            foreach (Matrix world in theWorlds)
            {
                foreach (ModelMesh mesh in instancedSatelliteModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.DirectionalLight0.Enabled = true;
                        // The light direction follows the satellite's own rotation, taken from the
                        // Left vector of its world matrix.
                        effect.DirectionalLight0.Direction = world.Left;
                        effect.World = world;
                        effect.View = GameObjectManager.camera.View;
                        effect.Projection = GameObjectManager.camera.Projection;
                    }
                    // One draw per mesh per satellite; nothing is instanced here.
                    mesh.Draw();
                }
            }
        }

        public static void Draw(GameTime gameTime)
        {
            Matrix[] toDraw = FetchTransforms();
            Draw(gameTime, toDraw);
            theseSatellites.Clear();
        }

        protected override void EasyMode(GameTime gameTime)
        {
            UpdateSatellite(gameTime);
        }

        protected override void HardMode(GameTime gameTime)
        {
            UpdateSatellite(gameTime);
        }

        public override bool HandleCollision(GameObject collidingObject)
        {
            // Any overlap returns true, whatever the other object is.
            if (boundingSphere.Intersects(collidingObject.BoundingSphere))
            {
                // Damage applies only on the first overlapping frame with the player.
                if (collidingObject.TypeOfObject == ObjectType.PLAYER && !hitThePlayer)
                {
                    GameObjectManager.PlayerShip.ModifyVitality(-collisionDamage);
                    hitThePlayer = true;
                    // Destroy the satellite if it hits the player.
                    if (satelliteType == Behavior.LAUNCHED || satelliteType == Behavior.HOMING)
                        vitality = 0;
                }
                else if (collidingObject.TypeOfObject == ObjectType.BASICLASER)
                {
                    // A basic laser is switched off on contact, and the satellite's vitality is
                    // not touched here.
                    PlayerLaser theLaser = (PlayerLaser)collidingObject;
                    theLaser.IsBeingUsed = false;
                }
                return true;
            }
            // Clears the player-hit guard after any check without an overlap, including checks
            // against objects other than the player.
            hitThePlayer = false;
            return false;
        }

        public static Satellite ChangeSatelliteTypeToLaunched(Satellite theSatellite, GameObject target)
        {
            // so we dont crash..
            if (theSatellite == null)
                return theSatellite;

            // Unlike the homing switch, this goes through the SatelliteType property and leaves
            // target unchanged; the given target is read only once, for the heading.
            theSatellite.SatelliteType = Behavior.LAUNCHED;
            Vector3 toLocation = Vector3.Subtract(target.Location, theSatellite.location);
            toLocation.Normalize();
            // Direction times speed, per component: a direction of (0.6, -0.8, 0) and a speed of
            // (5, 5, 0) give a velocity of (3, -4, 0).
            theSatellite.speed = Vector3.Multiply(toLocation, theSatellite.speed);
            theSatellite.UpdateSatellite = theSatellite.UpdateLaunchedSatellite;
            // Returns the same instance, so calls can be chained.
            return theSatellite;
        }

        public static Satellite ChangeSatelliteTypeToHoming(Satellite theSatellite, GameObject target, int duration)
        {
            // so we dont crash..
            if (theSatellite == null)
                return theSatellite;
            theSatellite.satelliteType = Behavior.HOMING;
            theSatellite.target = target;
            // Milliseconds of homing before the satellite switches itself to LAUNCHED.
            theSatellite.maxHomingDuration = duration;
            theSatellite.UpdateSatellite = theSatellite.UpdateHomingSatellite;
            return theSatellite;
        }

        public void ChangeOrbitToClockwise()
        {
            // Only swaps between the two orbit directions, so homing or launched satellites stay
            // as they are; currentPosition carries over, so the satellite does not jump.
            if (SatelliteType != Behavior.ORBITING_COUNTERCLOCKWISE)
                return;
            satelliteType = Behavior.ORBITING_CLOCKWISE;
            UpdateSatellite = UpdateClockwiseOrbitSatellite;
        }

        public void ChangeOrbitToCounterClockwise()
        {
            if (satelliteType != Behavior.ORBITING_CLOCKWISE)
                return;
            satelliteType = Behavior.ORBITING_COUNTERCLOCKWISE;
            UpdateSatellite = UpdateCounterClockwiseOrbitSatellite;
        }

        public static EnemyObject.EnemyParameters GenerateSatelliteParameters(EnemyObject parent)
        {
            EnemyParameters theParams = new EnemyParameters();
            theParams.EnemyType = ObjectType.SATELLITE;
            // Only the type and the parent's X are set; the other fields keep their defaults.
            theParams.XPos = parent.Location.X;
            return theParams;
        }

        internal static Satellite GetNearestSatellite(ISatelliteProvider sourceOfSatellites, GameObject theObject)
        {
            if (sourceOfSatellites.MySatellites.Count <= 0)
                return null;
            Satellite currentNearest = sourceOfSatellites.MySatellites[0];
            // Because the search starts at the viewport width, a satellite farther away than that
            // is never picked by distance, and if none is closer the first in the list is
            // returned; with a width of 800 and every satellite 900 away, index 0 wins.
            float smallestDist = GameObjectManager.graphicsDevice.Viewport.Width;
            Satellite currentSatellite;
            float distance;
            for (int i = 0; i < sourceOfSatellites.MySatellites.Count; i++)
            {
                currentSatellite = sourceOfSatellites.MySatellites[i];
                distance = Vector3.Distance(currentSatellite.location, theObject.Location);
                if (distance < smallestDist)
                {
                    currentNearest = currentSatellite;
                    smallestDist = distance;
                }
            }
            return currentNearest;
        }

        /// <summary>
        /// Only checks orbital type satellites.
        /// </summary>
        /// <param name="sourceOfSatellites"></param>
        /// <param name="nearestToWhat"></param>
        /// <returns></returns>
        internal static Satellite GetNearestOrbitingSatellite(ISatelliteProvider sourceOfSatellites, GameObject nearestToWhat)
        {
            if (sourceOfSatellites.MySatellites.Count <= 0)
                return null;
            // The first orbiting satellite is the fallback when none lies within the
            // viewport-width cutoff; with no orbiting satellite at all the result is null.
            Satellite currentNearest = null;
            foreach (Satellite curSat in sourceOfSatellites.MySatellites)
            {
                if (curSat.satelliteType == Behavior.ORBITING_CLOCKWISE ||
                    curSat.satelliteType == Behavior.ORBITING_COUNTERCLOCKWISE)
                {
                    currentNearest = curSat;
                    break;
                }
            }
            if (currentNearest == null)
                return null;
            float smallestDist = GameObjectManager.graphicsDevice.Viewport.Width;
            Satellite currentSatellite;
            float distance;
            for (int i = 0; i < sourceOfSatellites.MySatellites.Count; i++)
            {
                currentSatellite = sourceOfSatellites.MySatellites[i];
                // If this satellite isn't an orbiting one, continue processing..
                if (currentSatellite.satelliteType != Behavior.ORBITING_CLOCKWISE &&
                    currentSatellite.satelliteType != Behavior.ORBITING_COUNTERCLOCKWISE)
                    continue;
                distance = Vector3.Distance(currentSatellite.location, nearestToWhat.Location);
                if (distance < smallestDist)
                {
                    currentNearest = currentSatellite;
                    smallestDist = distance;
                }
            }
            return currentNearest;
        }

        internal static List<Satellite> GenerateSatellites(EnemyObject parent, float distance, int numberToMake, Behavior sharedBehavior)
        {
            return GenerateSatellites(parent, distance, numberToMake, sharedBehavior, 0);
        }

        internal static List<Satellite> GenerateSatellites(EnemyObject parent, float distance, int numberToMake, Behavior sharedBehavior, int startingOffset)
        {
            List<Satellite> allSatellites = new List<Satellite>();
            // Returning early also avoids dividing by zero below.
            if (numberToMake <= 0)
                return allSatellites;
            // Integer division: 4 satellites sit at 0, 90, 180 and 270 plus startingOffset, while
            // 7 get 51 degrees each, leaving a 54-degree gap after the last one at 306.
            int spacing = MAX_POSITION / numberToMake;
            int currentOffset = startingOffset;
            for (int i = 0; i < numberToMake; i++)
            {
                Satellite newSat = new Satellite(GenerateSatelliteParameters(parent), parent, distance, currentOffset, sharedBehavior);
                // Every satellite starts on the owner's position; the first orbiting update moves
                // it out to its slot in the ring.
                newSat.location = Vector3.Add(parent.Location, new Vector3());
                allSatellites.Add(newSat);
                currentOffset += spacing;
            }
            return allSatellites;
        }

        public static Matrix[] FetchTransforms(List<Satellite> theSatellites)
        {
            Matrix[] worldMatrices = new Matrix[theSatellites.Count];
            for (int i = 0; i < theSatellites.Count; i++)
                worldMatrices[i] = theSatellites[i].world;
            return worldMatrices;
        }
    }
}
