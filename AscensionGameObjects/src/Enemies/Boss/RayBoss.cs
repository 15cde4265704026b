/*
 * Runs a boss that travels between four fixed corner targets while spinning three armour pieces
 * around itself, then opens its armour, fires beams in two salvos, closes and moves on. Process is
 * the state machine, driven each frame by EasyMode or HardMode; hard mode also fires aimed shots
 * on a timer while the boss isn't vulnerable. The boss is vulnerable while its beams wait or fire,
 * and during that time a box on its open side, negativeSpace, lets objects through untouched.
 * Armour positions come from the shared currentArmourRotation and currentArmourGap.
 * HandleCollision checks the base class, negativeSpace, damaging beams and then the armour sphere,
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ascension.ExtensionMethods;

namespace Ascension.GameObjects.Enemies.Boss
{
    class RayBoss : Boss, IArmourProvider, IBeamProvider
    {
        /// <summary>
        /// Process goes INITIALIZING, MOVING, ROTATING_INTO_POSITION, ALIGNING_TO_OPEN,
        /// INITIALIZING_BEAMS, FIRING_BEAMS, SECOND_SALVO, SHIFTING_CLOSED and back to
        /// INITIALIZING.
        /// </summary>
        private enum BossState
        {
            INITIALIZING,
            CHOOSING_LOCATION,
            MOVING,
            ROTATING_INTO_POSITION,
            ALIGNING_TO_OPEN,
            INITIALIZING_BEAMS,
            FIRING_BEAMS,
            SECOND_SALVO,
            SHIFTING_CLOSED
        }

        private const float BASE_ARMOUR_SIZE = 3.0f;
        private const int TOTAL_ARMOUR_PIECES = 3;
        private const int INITIAL_ARMOUR_OFFSET = 45;
        /// <summary>
        /// Extra degrees between neighbouring armour pieces on top of 90: at 30 the pieces sit 120
        /// degrees apart, at 0 they sit 90 apart.
        /// </summary>
        private const int MAX_ARMOUR_GAP = 30;
        private const int MIN_ARMOUR_GAP = 0;
        private const int ARMOUR_SHIFT_SPEED = 1;
        private const int ARMOUR_ROTATION_SPEED = 5;
        /// <summary>
        /// Milliseconds to wait after the beams are created before the first salvo.
        /// </summary>
        private const int OPEN_DELAY = 1000;
        private const int MAX_BEAMS_HARD = 20;
        private const int MAX_BEAMS_EASY = 10;
        private const byte ARMOUR_COLLISION_DAMAGE = 5;
        /// <summary>
        /// Milliseconds between aimed shots in hard mode.
        /// </summary>
        private const int FIRING_DELAY = 750;

        private BossState state;
        /// <summary>
        /// Four corner points and, at the same index, the degree angle the middle armour piece must
        /// reach there; both are static and filled once.
        /// </summary>
        private static List<Vector3> targets = new List<Vector3>();
        private static float[] FIRING_ANGLES;

        private int currentArmourGap;
        private int currentArmourRotation;
        
        private float baseSpeed;

        private Vector3 destination;
        private int openDelay;

        private readonly int maxBeams;

        private float initialRadius;
        private int lastTargetIndex;
        private int currentTargetIndex;
        private static Random theRandom = new Random();

        private BoundingSphere armourSphere;
        /// <summary>
        /// Region on the open side where collisions are ignored; it shrinks to a point at location
        /// while the boss isn't vulnerable.
        /// </summary>
        private BoundingBox negativeSpace;

        private int firingDelay;

        static RayBoss()
        {
            // box is one Vector2 whose X or Y changes between adds, and each new Vector3 copies
            // it. The corners are (Left+160, Top-160), (Left+160, Bottom+160), (Right-160,
            // Bottom+160) and (Right-160, Top-160).
            Vector2 box = new Vector2();
            box.X = GameObject.titleSafeBoundings.Left + 160;
            box.Y = GameObject.titleSafeBoundings.Top - 160;
            targets.Add(new Vector3(box, 0));

            box.Y = GameObject.titleSafeBoundings.Bottom + 160;
            targets.Add(new Vector3(box, 0));

            box.X = GameObject.titleSafeBoundings.Right - 160;
            targets.Add(new Vector3(box, 0));

            box.Y = GameObject.titleSafeBoundings.Top - 160;
            targets.Add(new Vector3(box, 0));

            FIRING_ANGLES = new float[targets.Count];
            FIRING_ANGLES[0] = 90.0f;
            FIRING_ANGLES[1] = 180.0f;
            FIRING_ANGLES[2] = 270.0f;
            FIRING_ANGLES[3] = 0f;
        }

        public RayBoss(EnemyParameters theParams)
            : base(theParams)
        {
            baseSpeed = 4;
            destination = Vector3.Zero;

            maxBeams = GameObjectManager.isHardMode ? MAX_BEAMS_HARD : MAX_BEAMS_EASY;

            BossArmour.ArmourModel = GameObjectManager.contentManager.Load<Model>("StandardModels\\armoured-shell");
            BossArmour.Parent = this;
            BossArmour.UpdateThisArmourPiece = UpdateArmourState;

            int initialDistance = 0;
            // Offsets are 45 + (90 + 30)(i - 1), giving -75, 45 and 165, the same values
            // UpdateArmourParameters yields at rotation 45 and gap 30; every piece starts at
            // distance 0.
            for (int i = 0; i < TOTAL_ARMOUR_PIECES; i++)
            {
                ArmourPieces.Add(new BossArmour(INITIAL_ARMOUR_OFFSET + 90 * (i - 1) + MAX_ARMOUR_GAP * (i - 1), initialDistance));
            }

            for (int i = 0; i < ArmourPieces.Count; i++)
            {
                ArmourPieces[i].ScaleFactor = BASE_ARMOUR_SIZE;
            }

            // The collision radius is the armour mesh's bounding radius, scaled by the piece scale
            // of 3 and then by 1.33.
            initialRadius = BossArmour.ArmourModel.Meshes[0].BoundingSphere.Radius * ArmourPieces[0].ScaleFactor * 1.33f;

            armourSphere = new BoundingSphere(location, initialRadius);
            negativeSpace = new BoundingBox();

            currentArmourGap = MAX_ARMOUR_GAP;
            currentArmourRotation = INITIAL_ARMOUR_OFFSET;
        }

        protected override void EasyMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        protected override void HardMode(GameTime gameTime)
        {
            if (!isVulnerable)
                ProcessShotClock(gameTime);

            Process(gameTime);
        }

        /// <summary>
        /// Adds up elapsed milliseconds and fires one shot at the player when the total passes 750;
        /// the counter resets to 0, dropping any excess.
        /// </summary>
        private void ProcessShotClock(GameTime gameTime)
        {
            firingDelay += gameTime.ElapsedGameTime.Milliseconds;

            if (firingDelay > FIRING_DELAY)
            {
                firingDelay = 0;
                BasicEnemyProjectile.AddNew(this, BasicEnemyProjectile.GetAngleFacingPlayer(location));
            }
        }

        private void Process(GameTime gameTime)
        {
            // This is computed before the switch, so a state change made below affects
            // vulnerability from the next frame.
            isVulnerable = state == BossState.FIRING_BEAMS || state == BossState.INITIALIZING_BEAMS ||
                state == BossState.SECOND_SALVO;

            switch (state)
            {
                case BossState.INITIALIZING:
                    // currentTargetIndex starts at 0 and FetchNextTarget always picks a different
                    // index, so the first trip never goes to target 0.
                    FetchNextTarget();
                    state = BossState.MOVING;
                    break;
                case BossState.MOVING:
                    location = Vector3.Add(location, speed);
                    // Each step is baseSpeed (4) units, so being within 4 units counts as arrived;
                    // the boss is not snapped onto the point.
                    if (Vector3.Distance(location, destination) < baseSpeed)
                        state = BossState.ROTATING_INTO_POSITION;
                    currentArmourRotation += ARMOUR_ROTATION_SPEED;
                    break;
                case BossState.ROTATING_INTO_POSITION:
                    // This is an exact comparison. currentArmourRotation moves in steps of 5 from
                    // 45 and wraps to -5, so the middle piece's offset can land on 85, 175, 265 or
                    // -5, making the sum 90, 180, 270 or 0.
                    if (ArmourPieces[1].Offset + 5f == GetFiringAngle())
                        state = BossState.ALIGNING_TO_OPEN;
                    currentArmourRotation += ARMOUR_ROTATION_SPEED;
                    break;
                case BossState.ALIGNING_TO_OPEN:
                    // The gap shrinks by 1 per frame, 30 frames from 30 to 0, drawing the pieces
                    // from 120 to 90 degrees apart.
                    currentArmourGap = (int)MathHelper.Clamp(currentArmourGap - ARMOUR_SHIFT_SPEED, MIN_ARMOUR_GAP, 
                        MAX_ARMOUR_GAP);
                    if (currentArmourGap == 0)
                    {
                        // Clearing the shared angle list lets this volley reuse offsets. Each beam
                        // fans within 90 degrees around the middle offset plus 45 and points the
                        // opposite way, because Beam mirrors its stop point.
                        Beam.UsedAngles.Clear();
                        for (int i = 0; i < maxBeams; i++)
                        {
                            Beams.Add(new Beam(location, ArmourPieces[1].Offset + INITIAL_ARMOUR_OFFSET, 90));
                        }

                        state = BossState.INITIALIZING_BEAMS;
                    }
                    break;
                case BossState.INITIALIZING_BEAMS:
                    // After more than 1000 ms the even-indexed beams start fading in, e.g. indexes
                    // 0, 2, ..., 18 of 20, while the odd ones stay INITIAL.
                    openDelay += gameTime.ElapsedGameTime.Milliseconds;
                    if (openDelay > OPEN_DELAY)
                    {
                        openDelay = 0;

                        state = BossState.FIRING_BEAMS;

                        for (int i = 0; i < maxBeams; i++)
                        {
                            if (i % 2 == 0)
                                Beams[i].Status = Beam.BeamState.FADING_IN;
                        }
                    }
                    break;
                case BossState.FIRING_BEAMS:
                    UpdateBeams(gameTime);
                    // Beams are removed once DONE, and odd ones stay INITIAL meanwhile, so when
                    // maxBeams / 2 remain the first salvo is over and the rest start together.
                    Beams.RemoveAll(beam => beam.Status == Beam.BeamState.DONE);

                    if (Beams.Count == maxBeams / 2)
                    {
                        for (int i = 0; i < Beams.Count; i++)
                        {
                            Beams[i].Status = Beam.BeamState.FADING_IN;
                        }

                        state = BossState.SECOND_SALVO;
                    }
                    break;
                case BossState.SECOND_SALVO:
                    UpdateBeams(gameTime);
                    Beams.RemoveAll(beam => beam.Status == Beam.BeamState.DONE);

                    if (Beams.Count == 0)
                    {
                        state = BossState.SHIFTING_CLOSED;
                    }
                    break;
                case BossState.SHIFTING_CLOSED:
                    // The gap reopens by 1 per frame back to 30, and then a new target is chosen.
                    currentArmourGap = (int)MathHelper.Clamp(currentArmourGap + ARMOUR_SHIFT_SPEED, MIN_ARMOUR_GAP,
                        MAX_ARMOUR_GAP);

                    if (currentArmourGap == MAX_ARMOUR_GAP)
                    {
                        state = BossState.INITIALIZING;
                    }
                    break;
            }
        }

        public override bool HandleCollision(GameObject collidingObject)
        {
            // A collision that the base class handles ends here.
            bool handled = base.HandleCollision(collidingObject);
            if (handled)
                return handled;

            // Objects touching the open-side box get false and skip both the beam and the armour
            // checks.
            ContainmentType containStatus = negativeSpace.Contains(collidingObject.BoundingSphere);

            if (containStatus == ContainmentType.Contains || containStatus == ContainmentType.Intersects)
            {
                return false;
            }

            // Only DAMAGING beams hurt, and the first whose ray meets the object's sphere decides
            // the result; the ray runs from the beam's start toward its stop only.
            for (int i = 0; i < Beams.Count; i++)
            {
                if (Beams[i].Status == Beam.BeamState.DAMAGING)
                {
                    if ((collidingObject.BoundingSphere.Intersects(Beams[i].BeamRay) != null))
                    {
                        return Beams[i].HandleCollision(collidingObject);
                    }
                }
            }

            // After DestroyArmour empties the list, the armour sphere no longer affects anything.
            if (ArmourPieces.Count == 0)
                return false;

            if (armourSphere.Intersects(collidingObject.BoundingSphere))
            {
                // Lasers that hit the armour are switched off; the result is false in every armour
                // case.
                if (collidingObject.TypeOfObject == ObjectType.BASICLASER)
                    collidingObject.IsBeingUsed = false;
                if (collidingObject.TypeOfObject == ObjectType.PLAYER)
                {
                    // All pieces set StruckThePlayer together, so the first piece speaks for all
                    // of them, and the player takes ARMOUR_COLLISION_DAMAGE only once while the
                    // flag stays set.
                    if (ArmourPieces[0].StruckThePlayer)
                        return false;

                    for (int i = 0; i < ArmourPieces.Count; i++)
                        ArmourPieces[i].StruckThePlayer = true;

                    GameObjectManager.PlayerShip.ModifyVitality(-ARMOUR_COLLISION_DAMAGE);
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Builds a square of side initialRadius × 1.2 with one corner at location. It extends
        /// toward +X/-Y for target 0, +X/+Y for 1, -X/+Y for 2 and -X/-Y for 3; any other index
        /// leaves the box unchanged.
        /// </summary>
        private void CreateNegativeSpace()
        {
            float boxSide = initialRadius * 1.2f;

            if (currentTargetIndex == 0)
            {
                negativeSpace = new BoundingBox(new Vector3(location.X, location.Y - boxSide, 0),
                    new Vector3(location.X + boxSide, location.Y, 0));
            }
            else if (currentTargetIndex == 1)
            {
                negativeSpace = new BoundingBox(location, new Vector3(location.X + boxSide,
                    location.Y + boxSide, 0));
            }
            else if (currentTargetIndex == 2)
            {
                negativeSpace = new BoundingBox(new Vector3(location.X - boxSide, location.Y, 0),
                    new Vector3(location.X, location.Y + boxSide, 0));
            }
            else if (currentTargetIndex == 3)
            {
                negativeSpace = new BoundingBox(new Vector3(location.X - boxSide,
                    location.Y - boxSide, 0), location);
            }
        }

        private void FetchNextTarget()
        {
            // Redraws until the pick differs from the last index, then aims at that corner; speed
            // is the unit direction times baseSpeed, so the boss moves 4 units per frame.
            lastTargetIndex = currentTargetIndex;

            while (lastTargetIndex == currentTargetIndex)
            {
                currentTargetIndex = theRandom.Next(targets.Count);
            }

            destination = targets[currentTargetIndex];
            trajectory = Vector3.Subtract(destination, location);
            trajectory.Normalize();
            speed = Vector3.Multiply(trajectory, baseSpeed);
        }

        private float GetFiringAngle()
        {
            return FIRING_ANGLES[currentTargetIndex];
        }

        /// <summary>
        /// Beams are drawn first, then the boss body, then the armour pieces.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < Beams.Count; i++)
            {
                Beams[i].Draw(gameTime);
            }

            base.Draw(gameTime);

            for (int i = 0; i < ArmourPieces.Count; i++)
            {
                ArmourPieces[i].Draw(gameTime);
            }
        }

        #region IArmourProvider Members

        public List<BossArmour> ArmourPieces
        {
            get;
            set;
        }

        public int TotalArmourPieces
        {
            get;
            set;
        }

        public void UpdateArmourState(GameTime gameTime, BossArmour armourToUpdate)
        {
            // The piece's Z rotation equals its offset, and its position is (Distance, Distance)
            // rotated by that offset around the boss: offset + 45 degrees out, at Distance × √2.
            // At Distance 0 it sits on the boss.
            armourToUpdate.orientation.Z = MathHelper.ToRadians(armourToUpdate.Offset);
            armourToUpdate.Location = Location + Vector3.Transform(new Vector3(armourToUpdate.Distance,
                        armourToUpdate.Distance, 0), Matrix.CreateRotationZ(MathHelper.ToRadians(armourToUpdate.Offset)));
        }

        public void UpdateArmourParameters(GameTime gameTime)
        {
            // Once rotation passes 360 it restarts at -5, staying a multiple of 5 for
            // ROTATING_INTO_POSITION.
            if (currentArmourRotation > 360)
                currentArmourRotation = -5;

            for (int i = 0; i < ArmourPieces.Count; i++)
            {
                ArmourPieces[i].Update(gameTime);
                // Piece i sits at rotation + (90 + gap)(i - 1); at rotation 100 and gap 30 that
                // gives -20, 100 and 220.
                ArmourPieces[i].Offset = currentArmourRotation + (90 * (i - 1) + currentArmourGap * (i - 1));
            }

            armourSphere.Center = location;

            if (isVulnerable)
            {
                CreateNegativeSpace();
            }
            else
            {
                negativeSpace.Min = location;
                negativeSpace.Max = location;
            }
        }

        public void InitializeArmourParameters()
        {
            ArmourPieces = new List<BossArmour>();
            TotalArmourPieces = TOTAL_ARMOUR_PIECES;
        }

        /// <summary>
        /// Explodes at the armour sphere and empties the list, which ends armour collisions in
        /// HandleCollision.
        /// </summary>
        public void DestroyArmour()
        {
            ExplosionHandler.CreateNewExplosion(armourSphere.Center, armourSphere.Radius);
            ArmourPieces.Clear();
        }

        #endregion

        #region IBeamProvider Members

        /// <summary>
        /// InitializeBeamComponents must create this list before Process adds beams to it.
        /// </summary>
        public List<Beam> Beams
        {
            get;
            set;
        }

        public void UpdateBeams(GameTime gameTime)
        {
            for (int i = 0; i < Beams.Count; i++)
            {
                Beams[i].Update(gameTime);
            }
        }

        public void InitializeBeamComponents()
        {
            Beams = new List<Beam>();
        }

        /// <summary>
        /// Each call removes beams already DONE, forces the rest into FADING_OUT and advances each
        /// by one Update. It returns true only when no beams remain, which takes repeated calls.
        /// </summary>
        public bool BeamDisposalComplete(GameTime gameTime)
        {
            for (int i = 0; i < Beams.Count; i++)
            {
                if (Beams[i].Status == Beam.BeamState.DONE)
                {
                    Beams.RemoveAt(i);
                    continue;
                }

                Beams[i].Status = Beam.BeamState.FADING_OUT;
                Beams[i].Update(gameTime);
            }

            if (Beams.Count == 0)
                return true;
            else
                return false;
        }

        #endregion
    }
}
