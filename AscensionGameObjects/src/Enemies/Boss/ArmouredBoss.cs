/*
 * Runs a boss that alternates between roaming the play area and parking with its armour opened
 * around it. Process drives each frame: while moving it moves the boss and counts travel in
 * degrees, and after a full 360 it parks. UpdateArmour then steps the ParkedState machine, which
 * pushes the pieces outward, releases two strafers and two pincers, fires four-way bullets for a
 * few seconds, pulls the pieces back and picks a new speed. UpdateArmourParameters places the
 * pieces and rebuilds the armour sphere and the two cross-shaped boxes that HandleCollision uses
 * to let objects through the gaps, while the armour stops lasers and hurts the player. In hard
 * mode an emitter left at the last parking spot keeps firing while the boss roams.
 */
using System;
using System.Collections.Generic;
using Ascension.ExtensionMethods;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects.Enemies.Boss
{
    internal class ArmouredBoss : Boss, IArmourProvider, IBeamProvider
    {
        /// <summary>
        /// Four pieces, so the constructor spaces them 360 / 4 = 90 degrees apart.
        /// </summary>
        private const int TOTAL_ARMOUR_PIECES = 4;
        private const int MIN_DISTANCE = 0;
        private const int MAX_DISTANCE = 100;
        /// <summary>
        /// Distance added or removed per parked frame, so going from 0 to MAX_DISTANCE 100 takes 50
        /// frames each way.
        /// </summary>
        private const int DISTANCE_CHANGE_RATE = 2;
        #region Different BaseLineBehavior Metrics 
        private const float MIN_SCALE = 1.0f;
        private const float MAX_SCALE = 2.5f;
        #endregion
        #region Beam Metrics
        private const float BEAM_ANGLE = 30f;
        private const int BEAMS_HARD_MODE = 20;
        private const int BEAMS_EASY_MODE = 12;
        #endregion
        #region Movement Metrics
        private const float BASE_ARMOUR_SIZE = 3f;
        /// <summary>
        /// Milliseconds after armour contact damages the player before contact can damage the
        /// player again.
        /// </summary>
        private const int PLAYER_STRIKE_TIMEOUT = 1500;
        /// <summary>
        /// Milliseconds the parked boss stays in FIRING before its armour contracts.
        /// </summary>
        private const int MAX_OPEN_TIME = 3500;
        /// <summary>
        /// Milliseconds between four-way volleys, for both the parked bullets and the hard-mode
        /// emitter.
        /// </summary>
        private const int SHOT_CLOCK = 250;
        private const float TOTAL_DEGREES = 360f;
        /// <summary>
        /// Degrees per frame, used both to spin the pieces and to advance currentDegrees, so a
        /// roaming phase lasts 360 / 1.5 = 240 moving calls of Process.
        /// </summary>
        private const float ARMOUR_ROTATION_SPEED = 1.5f;
        #endregion
        private static Model theArmour;
        /// <summary>
        /// Starts true, so a new boss roams first. Process sets it false to park, and the
        /// contracting state sets it back.
        /// </summary>
        private bool isMoving = true;
        /// <summary>
        /// Defaults to COMBINED, the state each parking begins from.
        /// </summary>
        private ParkedState parkedState;
        /// <summary>
        /// Sphere around the boss and its spread armour. UpdateArmourParameters sizes it,
        /// UpdateLocation bounces on its radius, and HandleCollision tests armour hits against it.
        /// Its radius is zero until UpdateArmourParameters first runs.
        /// </summary>
        private BoundingSphere armourSphere;
        /// <summary>
        /// Shared distance of every piece from the boss, which also sets the size of the collision
        /// boxes.
        /// </summary>
        private int currentDistance;
        
        private readonly float scaleChangeRate;
        private readonly int maxBeams;

        /// <summary>
        /// These two boxes form a cross along the axes through the boss. UpdateArmourParameters
        /// rebuilds them and HandleCollision and DestroyArmour read them.
        /// </summary>
        private BoundingBox verticalBox;
        private BoundingBox horizontalBox;
        /// <summary>
        /// Set when armour contact damages the player, and cleared by UpdateArmourCollisionTime
        /// after the timeout.
        /// </summary>
        private bool struckThePlayer;
        private int strikePlayerTicker;
        /// <summary>
        /// Each cross arm reaches 3.5 × currentDistance from the boss along its axis, while its
        /// half-width is currentDistance.
        /// </summary>
        private float boundingBoxOffset = 3.5f;

        private int currentOpenTime;
        private int shotTicker;
        private int emitterTicker;
        /// <summary>
        /// Point the hard-mode emitter fires from. It stays at the origin until the boss first
        /// contracts its armour.
        /// </summary>
        private Vector3 emitterLocation = Vector3.Zero;
        /// <summary>
        /// Radius of the armour model's first mesh, used as the base for the armour sphere radius.
        /// </summary>
        private readonly float initialRadius;
        /// <summary>
        /// Travel counted in degrees. Reaching 360 ends a roaming phase.
        /// </summary>
        private float currentDegrees;
        private delegate void EmitterBehavior(GameTime gameTime);
        /// <summary>
        /// Chosen once in the constructor: UpdateEmitter in hard mode, the empty Pass otherwise.
        /// </summary>
        private EmitterBehavior theEmitterBehavior;
        Random quickRandom = new Random();

        /// <summary>
        /// Sets up the armour model and per-piece update callback, chooses the mode-dependent
        /// emitter and beam count, then adds the pieces at even angles at distance zero with scale
        /// 3. It adds to ArmourPieces and divides by TotalArmourPieces, so
        /// InitializeArmourParameters must already have run.
        /// </summary>
        public ArmouredBoss(EnemyParameters theParams)
            : base(theParams)
        {
            BossArmour.ArmourModel = GameObjectManager.contentManager.Load<Model>("StandardModels\\armoured-shell");
            BossArmour.Parent = this;
            BossArmour.UpdateThisArmourPiece = UpdateArmourState;
            initialRadius = BossArmour.ArmourModel.Meshes[0].BoundingSphere.Radius;
            currentDistance = MIN_DISTANCE;
            DoSpeedAssignment();

            // 360 / 4 = 90, so the pieces start at offsets 0, 90, 180 and 270. These are already
            // the multiples of 90 that the snapping loops in the armour updates step back to.
            int angularDistanceBetweenPieces = 360/TotalArmourPieces;

            if (GameObjectManager.isHardMode)
            {
                theEmitterBehavior = UpdateEmitter;
                maxBeams = BEAMS_HARD_MODE;
            }
            else
            {
                theEmitterBehavior = Pass;
                maxBeams = BEAMS_EASY_MODE;
            }

            for (int index = 0; index < TotalArmourPieces; index++)
            {
                ArmourPieces.Add(new BossArmour(index * angularDistanceBetweenPieces, currentDistance));
                // The pieces grow by this much each expanding frame. Over 50 frames the scale goes
                // from 3 to about 4.5, and contracting shrinks it back by the same steps.
                scaleChangeRate = 0.030f;
            }

            for (int index = 0; index < TotalArmourPieces; index++)
            {
                ArmourPieces[index].ScaleFactor = BASE_ARMOUR_SIZE;
            }
        }

        /// <summary>
        /// Picks a new speed for each axis. The random part is a nonzero whole number from
        /// Next(-3,3), that is -3 to 2, pushed 6 further from zero, which gives -9, -8, -7, 7 or 8.
        /// Example: a speed.X of -8 after a bounce strips back to -2, so -2 is rejected, and a draw
        /// of 1 gives 7.
        /// </summary>
        private void DoSpeedAssignment()
        {
            // The old speed is taken back to its raw draw, so the loops compare like with like and
            // reject it: the boss always changes course after parking.
            float oldX = speed.X -= 6 * Math.Sign(speed.X);
            float oldY = speed.Y -= 6 * Math.Sign(speed.Y);
            // Zero is rejected as well, since its sign of 0 would leave the axis without the added
            // 6 and the boss still on that axis.
            while (speed.X == oldX || speed.X == 0f)
                speed.X = quickRandom.Next(-3,3);
            while (speed.Y == oldY || speed.Y == 0f)
                speed.Y = quickRandom.Next(-3,3);
            speed.X += 6 * Math.Sign(speed.X);
            speed.Y += 6 * Math.Sign(speed.Y);
        }

        /// <summary>
        /// Both modes run the same Process. The hard-mode difference comes only from the emitter
        /// delegate chosen in the constructor.
        /// </summary>
        protected override void EasyMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        protected override void HardMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        /// <summary>
        /// Places a piece at (Distance, Distance) rotated by its offset, which is Distance·√2 out
        /// along offset + 45 degrees, and turns it to match, using the offset from before this call
        /// changes it. While parked, or in a non-standard baseline behavior, the offset steps back
        /// by 1.5 until it is a multiple of 90, leaving the piece on a diagonal. Offsets move from
        /// multiples of 90 in steps of 1.5, which a float holds exactly, so the loop lands exactly:
        /// 100.5 takes seven steps to 90. While roaming the offset spins 1.5 degrees per call and
        /// wraps at 360.
        /// </summary>
        public void UpdateArmourState(GameTime gameTime, BossArmour armourToUpdate)
        {
            armourToUpdate.orientation.Z = MathHelper.ToRadians(armourToUpdate.Offset);
            armourToUpdate.Location = Location + Vector3.Transform(new Vector3(armourToUpdate.Distance, armourToUpdate.Distance, 0.0f), Matrix.CreateRotationZ(MathHelper.ToRadians(armourToUpdate.Offset)));
            if (!isMoving || baseLineBehavior != BaselineBehavior.STANDARD)
            {
                while (armourToUpdate.Offset % 90f != 0f)
                    armourToUpdate.Offset -= ARMOUR_ROTATION_SPEED;
                return;
            }
            armourToUpdate.Offset += ARMOUR_ROTATION_SPEED;
            if (armourToUpdate.Offset >= TOTAL_DEGREES)
                armourToUpdate.Offset = 0f;
        }

        private void Process(GameTime gameTime)
        {
            // Read before the parking check, so the boss becomes vulnerable the frame after it
            // stops. It stays so until contraction sets isMoving again.
            isVulnerable = !isMoving;
            if (currentDegrees >= TOTAL_DEGREES)
            {
                currentDegrees = 0f;
                isMoving = false;
            }
            if (isMoving)
            {
                currentDegrees += ARMOUR_ROTATION_SPEED;
                UpdateLocation(gameTime);
            }
            else 
            { 
                UpdateArmour(gameTime);
                
            }
            
            // Runs whether moving or parked, so the player-strike timeout keeps counting in both
            // phases.
            UpdateArmourCollisionTime(gameTime);
            theEmitterBehavior(gameTime);
        }

        /// <summary>
        /// Moves by speed first, then reverses one axis if the armour sphere has crossed a
        /// boundary. The else-if chain flips at most one axis per frame, and the checks treat
        /// Bottom as the lower Y edge and Top as the upper one.
        /// </summary>
        private void UpdateLocation(GameTime gameTime)
        {
            location = Vector3.Add(location, speed);
            if (location.X + armourSphere.Radius > GameObject.maxBoundings.Right)
                speed.X = ChangeDirection(speed.X);
            else if (location.X - armourSphere.Radius < GameObject.maxBoundings.Left)
                speed.X = ChangeDirection(speed.X);
            else if (location.Y - armourSphere.Radius < GameObject.maxBoundings.Bottom)
                speed.Y = ChangeDirection(speed.Y);
            else if (location.Y + armourSphere.Radius > GameObject.maxBoundings.Top)
                speed.Y = ChangeDirection(speed.Y);
        }

        /// <summary>
        /// Parked state machine, one step per frame. COMBINED goes to ARMOUR_EXPANDING, which
        /// widens the pieces until MAX_DISTANCE and then moves to SEPARATED. SEPARATED releases the
        /// minions once and moves to FIRING, FIRING shoots until MAX_OPEN_TIME has passed, and
        /// ARMOUR_CONTRACTING closes the pieces and restarts roaming.
        /// </summary>
        private void UpdateArmour(GameTime gameTime)
        {
            UpdateBeams(gameTime);
            switch (parkedState)
            {
                case ParkedState.COMBINED:
                    parkedState = ParkedState.ARMOUR_EXPANDING;
                    break;
                // Reached once per parking, so the four minions spawn once each cycle, all at the
                // boss's location.
                case ParkedState.SEPARATED:
                    parkedState = ParkedState.FIRING;
                    RequestBeams();
                    var leftStrafer = new Strafer(new EnemyParameters(location.X, ObjectType.STRAFER))
                        {
                            Location = location,
                            Direction = -1,
                            TheStatus = Strafer.Status.STRAFING
                        };
                    var rightStrafer = new Strafer(new EnemyParameters(location.X, ObjectType.STRAFER))
                        {
                            Location = location,
                            Direction = 1,
                            TheStatus = Strafer.Status.STRAFING
                        };
                    var topPincer = new Pincer(new EnemyParameters(location.X, ObjectType.PINCER))
                        {
                            Location = location,
                        };
                    var bottomPincer = new Pincer(new EnemyParameters(location.X, ObjectType.PINCER))
                    {
                        Location = location
                    };
                    // The bottom pincer is turned round and its vertical speed negated, so it
                    // leaves in the opposite direction to the top one.
                    bottomPincer.Orientation = new Vector3(bottomPincer.Orientation.X, bottomPincer.Orientation.Y, (float)(bottomPincer.Orientation.Y + Math.PI));
                    bottomPincer.Speed = new Vector3(bottomPincer.Speed.X, bottomPincer.Speed.Y * -1f, bottomPincer.Speed.Z);
                    GameObjectManager.ReleaseTheHounds(leftStrafer);
                    GameObjectManager.ReleaseTheHounds(rightStrafer);
                    GameObjectManager.ReleaseTheHounds(topPincer);
                    GameObjectManager.ReleaseTheHounds(bottomPincer);
                    break;
                case ParkedState.FIRING:
                    LaunchBullets(gameTime);
                    if (Beams.Count == 0)
                        RequestBeams();
                    // Elapsed milliseconds build up, and once past 3500 the armour closes, so the
                    // boss fires for about 3.5 seconds per parking.
                    currentOpenTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (currentOpenTime > MAX_OPEN_TIME)
                    {
                        currentOpenTime = 0;
                        parkedState = ParkedState.ARMOUR_CONTRACTING;
                    }
                    break;
                case ParkedState.ARMOUR_EXPANDING:
                    currentDistance += DISTANCE_CHANGE_RATE;
                    for (int index = 0; index < TotalArmourPieces; index++)
                    {
                        ArmourPieces[index].Distance = currentDistance;
                        ArmourPieces[index].ScaleFactor += scaleChangeRate;
                    }
                    // Starting from 0 in steps of 2, this is reached after 50 frames, by which
                    // time the scale has grown to about 4.5.
                    if (currentDistance >= MAX_DISTANCE)
                    {
                        parkedState = ParkedState.SEPARATED;
                    }
                    break;
                case ParkedState.ARMOUR_CONTRACTING:
                    currentDistance -= DISTANCE_CHANGE_RATE;
                    for (int index = 0; index < TotalArmourPieces; index++)
                    {
                        ArmourPieces[index].Distance = currentDistance;
                        ArmourPieces[index].ScaleFactor -= scaleChangeRate;
                    }
                    // Back at 0 after 50 frames, the boss resumes roaming with a new speed, and
                    // the next parking starts again from COMBINED.
                    if (currentDistance <= MIN_DISTANCE)
                    {
                        parkedState = ParkedState.COMBINED;
                        isMoving = true;
                        DoSpeedAssignment();
                    }
                    break;
            }
        }

        private void RequestBeams()
        {
        }

        /// <summary>
        /// Counts the time since armour contact damaged the player. Once more than 1500 ms have
        /// passed, contact can damage the player again.
        /// </summary>
        private void UpdateArmourCollisionTime(GameTime gameTime)
        {
            if (struckThePlayer)
            {
                strikePlayerTicker += gameTime.ElapsedGameTime.Milliseconds;
                if (strikePlayerTicker > PLAYER_STRIKE_TIMEOUT)
                {
                    strikePlayerTicker = 0;
                    struckThePlayer = false;
                }
            }
        }

        /// <summary>
        /// Hard mode only. While the armour contracts, the emitter point follows the boss, so when
        /// roaming resumes it stays at the last parking spot. From there it fires four projectiles
        /// a quarter turn apart whenever more than 250 ms have built up.
        /// </summary>
        private void UpdateEmitter(GameTime gameTime)
        {
            if (!isMoving && parkedState == ParkedState.ARMOUR_CONTRACTING)
                emitterLocation = location;
            if (isMoving)
            {
                emitterTicker += gameTime.ElapsedGameTime.Milliseconds;
                if (emitterTicker > SHOT_CLOCK)
                {
                    emitterTicker = 0;
                    BasicEnemyProjectile.AddNew(BasicEnemyProjectile.GetPointInObject(emitterLocation, boundingSphere.Radius), (float)(1.5 * Math.PI));
                    BasicEnemyProjectile.AddNew(BasicEnemyProjectile.GetPointInObject(emitterLocation, boundingSphere.Radius), (float)(Math.PI / 2));
                    BasicEnemyProjectile.AddNew(BasicEnemyProjectile.GetPointInObject(emitterLocation, boundingSphere.Radius), 0f);
                    BasicEnemyProjectile.AddNew(BasicEnemyProjectile.GetPointInObject(emitterLocation, boundingSphere.Radius), (float)(Math.PI));
                }
            }
        }

        private void Pass(GameTime gameTime)
        {
        }

        /// <summary>
        /// Resolves a hit in order: the base class first, then any damaging beam whose ray meets
        /// the object, then the cross-shaped gaps, then the armour sphere. Anything touching either
        /// box counts as no collision, even inside the armour sphere. A laser reaching the armour
        /// is consumed and reports a hit, and the player takes collisionDamage at most once per
        /// strike timeout. Everything else returns false.
        /// </summary>
        public override bool HandleCollision(GameObject collidingObject)
        {
            bool laserCollision = base.HandleCollision(collidingObject);
            if (laserCollision) return laserCollision;
            for (int index = 0; index < Beams.Count; index++)
            {
                if (Beams[index].Status == Beam.BeamState.DAMAGING)
                {
                    // Intersects with a ray returns a nullable distance, and a non-null result
                    // means the ray meets the object's sphere.
                    if(collidingObject.BoundingSphere.Intersects(Beams[index].BeamRay) != null )
                        return Beams[index].HandleCollision(collidingObject);
                }
            }
            ContainmentType containment = verticalBox.Contains(collidingObject.BoundingSphere);
            if (containment == ContainmentType.Contains || containment == ContainmentType.Intersects)
                return false;
            containment = horizontalBox.Contains(collidingObject.BoundingSphere);
            if (containment == ContainmentType.Contains || containment == ContainmentType.Intersects)
                return false;
            if (armourSphere.Intersects(collidingObject.BoundingSphere))
            {
                if (collidingObject.TypeOfObject == ObjectType.BASICLASER)
                {
                    collidingObject.IsBeingUsed = false;
                    return true;
                }
                else if (collidingObject.TypeOfObject == ObjectType.PLAYER && !struckThePlayer)
                {
                    GameObjectManager.PlayerShip.ModifyVitality(-collisionDamage);
                    struckThePlayer = true;
                    return true;
                }
            }
            return false;
        }

        private float ChangeDirection(float currentDirection)
        {
            return currentDirection * -1f;
        }

        /// <summary>
        /// Parked counterpart of the emitter. It fires four projectiles from the boss, a quarter
        /// turn apart, each time at least 250 ms have built up.
        /// </summary>
        private void LaunchBullets(GameTime gameTime)
        {
            shotTicker += gameTime.ElapsedGameTime.Milliseconds;
            if (shotTicker < SHOT_CLOCK)
                return;
            shotTicker = 0;
            BasicEnemyProjectile.AddNew(BasicEnemyProjectile.GetPointInObject(location, boundingSphere.Radius), (float)(1.5 * Math.PI));
            BasicEnemyProjectile.AddNew(BasicEnemyProjectile.GetPointInObject(location, boundingSphere.Radius), (float)(Math.PI / 2));
            BasicEnemyProjectile.AddNew(BasicEnemyProjectile.GetPointInObject(location, boundingSphere.Radius), 0f);
            BasicEnemyProjectile.AddNew(BasicEnemyProjectile.GetPointInObject(location, boundingSphere.Radius), (float)(Math.PI));
        }

        /// <summary>
        /// Updates each piece, places it as UpdateArmourState does, then rebuilds the collision
        /// shapes. In a non-standard baseline behavior the armour sphere shrinks to radius zero and
        /// the boxes keep their last values. Otherwise the radius is initialRadius × scale × 1.33
        /// plus piece 0's distance from the boss. Closed at scale 3 that is 3.99 × initialRadius;
        /// open at distance 100 and scale 4.5 it is about 5.99 × initialRadius + 141.4.
        /// </summary>
        public void UpdateArmourParameters(GameTime gameTime)
        {
            for (int index = 0; index < TotalArmourPieces; index++)
            {
                ArmourPieces[index].Update(gameTime);
                ArmourPieces[index].orientation.Z = MathHelper.ToRadians(ArmourPieces[index].Offset);
                ArmourPieces[index].Location = Location + Vector3.Transform(new Vector3(ArmourPieces[index].Distance, ArmourPieces[index].Distance, 0.0f), Matrix.CreateRotationZ(MathHelper.ToRadians(ArmourPieces[index].Offset)));
                if (!isMoving || baseLineBehavior != BaselineBehavior.STANDARD)
                {
                    while (ArmourPieces[index].Offset % 90f != 0f)
                        ArmourPieces[index].Offset -= ARMOUR_ROTATION_SPEED;
                    continue;
                }
                ArmourPieces[index].Offset += ARMOUR_ROTATION_SPEED;
                if (ArmourPieces[index].Offset >= TOTAL_DEGREES)
                    ArmourPieces[index].Offset = 0f;
             }
            if (baseLineBehavior != BaselineBehavior.STANDARD)
            {
                armourSphere.Radius = 0f;
                return;
            }
            armourSphere.Radius = (float)(initialRadius * ArmourPieces[0].ScaleFactor * 1.33 + Vector3.Distance(ArmourPieces[0].Location, location));
            armourSphere.Center =  location;
            // Parked pieces sit on the diagonals, so these boxes cover the open axes between them.
            // At distance 100 the horizontal box spans ±350 in X and ±100 in Y and the vertical
            // box the reverse. At distance 0 both shrink to the boss's position.
            horizontalBox = new BoundingBox(new Vector3(location.X + currentDistance * -boundingBoxOffset, location.Y + -currentDistance, 0f), new Vector3(location.X + currentDistance * boundingBoxOffset, location.Y + currentDistance, 0f));
            verticalBox = new BoundingBox(new Vector3(location.X + -currentDistance, location.Y + currentDistance * -boundingBoxOffset, 0f), new Vector3(location.X + currentDistance, location.Y + currentDistance * boundingBoxOffset, 0f));
        }

        /// <summary>
        /// Beams are drawn first, then the boss, then the pieces. The armour loop draws nothing
        /// once DestroyArmour has set the count to zero.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            for(int index = 0; index < Beams.Count; index++)
            {
                Beams[index].Draw(gameTime);
            }
            base.Draw(gameTime);
            for (int index = 0; index < TotalArmourPieces; index++)
             {
                ArmourPieces[index].Draw(gameTime);
             }
        }

        /// <summary>
        /// The declared order differs from the cycle, which runs COMBINED, ARMOUR_EXPANDING,
        /// SEPARATED, FIRING, ARMOUR_CONTRACTING and back to COMBINED.
        /// </summary>
        private enum ParkedState
        {
            COMBINED,
            SEPARATED,
            FIRING,
            ARMOUR_CONTRACTING,
            ARMOUR_EXPANDING,
        }

        #region "Armour Interface"
        public List<BossArmour> ArmourPieces { get; set; }
        /// <summary>
        /// The piece loops run to this count rather than ArmourPieces.Count, so setting it to zero
        /// stops updating and drawing the pieces without emptying the list.
        /// </summary>
        public int TotalArmourPieces { get; set; }
        /// <summary>
        /// Creates the list and sets the count. The constructor body adds to the list and divides
        /// by the count, so this must run before that body.
        /// </summary>
        public void InitializeArmourParameters()
        {
            ArmourPieces = new List<BossArmour>();
            TotalArmourPieces = TOTAL_ARMOUR_PIECES;
        }

        /// <summary>
        /// Sets off four explosions, sized by the boss's radius, in the corners between the cross
        /// arms, then zeroes the count. Each point lies halfway between the edges of the two boxes,
        /// truncated to whole numbers. With the boss at the origin and distance 100 the points are
        /// (-225,-225), (-225,225), (225,225) and (225,-225); at distance 0 all four fall on the
        /// boss.
        /// </summary>
        public void DestroyArmour()
        {
            int theRadius = (int)boundingSphere.Radius;
            int leftOffSetX = (int)(horizontalBox.Min.X + Math.Abs(verticalBox.Min.X - horizontalBox.Min.X) / 2f);
            int leftOffSetY = (int)(verticalBox.Min.Y + Math.Abs(verticalBox.Min.Y - horizontalBox.Min.Y) / 2f);
            int topOffSetX = (int)(horizontalBox.Min.X + Math.Abs(verticalBox.Min.X - horizontalBox.Min.X) / 2f);
            int topOffSetY = (int)(horizontalBox.Max.Y + Math.Abs(verticalBox.Max.Y - horizontalBox.Max.Y) / 2f);
            int rightOffSetX = (int)(verticalBox.Max.X + Math.Abs(horizontalBox.Max.X - verticalBox.Max.X) / 2f);
            int rightOffSetY = (int)(horizontalBox.Max.Y + Math.Abs(horizontalBox.Max.X - verticalBox.Max.X) / 2f);
            int bottomOffSetX = (int)(verticalBox.Max.X + Math.Abs(horizontalBox.Max.X - verticalBox.Max.X) / 2f);
            int bottomOffSetY = (int)(verticalBox.Min.Y + Math.Abs(verticalBox.Min.Y - horizontalBox.Min.Y) / 2f);

            ExplosionHandler.CreateNewExplosion(new Vector3(leftOffSetX, leftOffSetY, 0f), theRadius);
            ExplosionHandler.CreateNewExplosion(new Vector3(topOffSetX, topOffSetY, 0f), theRadius);
            ExplosionHandler.CreateNewExplosion(new Vector3(rightOffSetX, rightOffSetY, 0f), theRadius);
            ExplosionHandler.CreateNewExplosion(new Vector3(bottomOffSetX, bottomOffSetY, 0f), theRadius);
            TotalArmourPieces = 0;
        }

        #endregion

        #region "Beam Interface"
        public List<Beam> Beams { get; set; }
        /// <summary>
        /// Updates every beam, then passes the list to ListExtensions.RemoveAll to drop those whose
        /// status is DONE.
        /// </summary>
        public void UpdateBeams(GameTime gameTime)
        {
            for (int index = 0; index < Beams.Count; index++)
            {
                Beams[index].Update(gameTime);
                
            }
            ListExtensions.RemoveAll(Beams, beam => beam.Status == Beam.BeamState.DONE);
        }

        /// <summary>
        /// Must run before anything reads Beams, which UpdateBeams, Draw, HandleCollision and
        /// BeamDisposalComplete all do.
        /// </summary>
        public void InitializeBeamComponents()
        {
            Beams = new List<Beam>();
        }

        /// <summary>
        /// Winds the beams down: any beam not yet DONE is forced to FADING_OUT and updated, and
        /// DONE ones are removed. It returns true once none remain, or at once if there were none.
        /// A false result means beams are still fading, and calling again continues the fade.
        /// </summary>
        public bool BeamDisposalComplete(GameTime gameTime)
        {
            for (int index = 0; index < Beams.Count; index++)
            {
                // Removing shifts the next beam into this slot, so index steps back to reach it.
                if (Beams[index].Status == Beam.BeamState.DONE) Beams.RemoveAt(index--);
                else
                {
                    Beams[index].Status = Beam.BeamState.FADING_OUT;
                    Beams[index].Update(gameTime);
                }
            }
            if (Beams.Count == 0)
                return true;
            return false;
        }
        #endregion
    }
}
