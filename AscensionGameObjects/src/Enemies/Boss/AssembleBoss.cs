/*
 * Drives a boss whose body is a five-by-five grid of armour tiles, with the boss itself filling
 * the centre slot, as it travels between five fixed points and picks one of three movement
 * patterns at random after each trip. Process is called from both difficulty hooks and dispatches
 * on bossState to a ramming, omni-shatter or focused-scatter state machine. Each of these ends in
 * FetchNextOverallState, which snaps the boss onto the point it reached, lays the grid out around
 * it, and chooses a new destination and pattern. UpdateArmourParameters repositions tiles for
 * ramming and omni shatter, while focused scatter moves one tile at a time inside its own machine.
 * The static targets list, the static BossArmour settings and each tile's MovementCycleComplete
 * flag are the state these paths share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameLibrary.Rumble;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects.Enemies.Boss
{
    /// <summary>
    /// Grid slot [2][2] holds a tile that is never positioned, drawn or hit-tested, because the
    /// boss body sits at the centre. Focused scatter still picks that slot, to mean the core
    /// itself.
    /// </summary>
    class AssembleBoss : Boss, IArmourProvider
    {
        #region Private Enums

        /// <summary>
        /// FetchNextOverallState casts Random.Next(MAX_STATES) to this enum, so the values 0, 1 and
        /// 2 map onto these three members in declaration order.
        /// </summary>
        private enum State
        {
            RAMMING,
            OMNI_SHATTER,
            FOCUSED_SCATTER
        }

        private enum Ramming
        {
            INITIALIZING,
            MOVING,
            DONE
        }

        private enum OmniShatter
        {
            INITIALIZING,
            EXPANDING,
            CONTRACTING,
            DONE
        }

        /// <summary>
        /// A tile goes from FETCHING_PIECE to the first stop, SWITCHING, the second stop and
        /// ALIGNING_PIECE, then back to FETCHING_PIECE. The core goes from FETCHING_PIECE to
        /// MOVING_CORE and back. DONE follows once no unflagged tile remains.
        /// </summary>
        private enum ScatterState
        {
            INITIALIZING,
            FETCHING_PIECE,
            MOVING_PIECE_FIRST_STOP,
            SWITCHING,
            MOVING_PIECE_SECOND_STOP,
            MOVING_CORE,
            ALIGNING_PIECE,
            DONE
        }

        #endregion

        #region Private-Constants

        /// <summary>
        /// Exclusive upper bound for Random.Next, equal to the number of State members.
        /// </summary>
        private const int MAX_STATES = 3;

        /// <summary>
        /// Step lengths added to a position each update along a normalized trajectory. The arrival
        /// tests below are sized against them: ramming stops within 5 units of its 8-unit step, and
        /// scatter within 16 units of its 16-unit step.
        /// </summary>
        private const float rammingSpeed = 8.0f;
        private const float omniShatterSpeed = 1.75f;
        private const float scatterSpeed = 16.0f;

        /// <summary>
        /// Half of five in integer division is 2, which is the centre index behind every i - 2 == 0
        /// &amp;&amp; j - 2 == 0 test in this class.
        /// </summary>
        private const int BOSS_ROWS = 5;
        private const int BOSS_COLUMNS = 5;

        private const int CORE_POSITION = 0;

        private const int MIN_DISTANCE = 0;
        private const int MAX_DISTANCE = 50;

        /// <summary>
        /// Milliseconds, compared against the elapsed time that shotTicker accumulates.
        /// </summary>
        private const int SHOT_DELAY = 1500;

        #endregion

        #region Private-Members

        private State bossState;

        private Ramming rammingState;
        private OmniShatter omniShatterState;
        private ScatterState scatterState;

        private static Random theRandom = new Random();
        private readonly int TOTAL_ARMOUR_PIECES;
        private Vector3 destination;
        /// <summary>
        /// Built once by the static constructor and shared by every instance; currentTargetIndex
        /// and previousTargetIndex index into it.
        /// </summary>
        private static List<Vector3> targets = new List<Vector3>();
        /// <summary>
        /// previousTargetIndex is the point the boss has just left. Scatter first stops avoid it as
        /// well as the current destination.
        /// </summary>
        private int currentTargetIndex, previousTargetIndex;

        private List<List<BossArmour>> armourStructure = new List<List<BossArmour>>();

        /// <summary>
        /// Tile that focused scatter is currently moving; it is null once
        /// FetchNextArmourPieceToMove finds no unflagged tile.
        /// </summary>
        private BossArmour movingPiece;

        private bool coreMoved;
        /// <summary>
        /// Incremented only when the core arrives, so it counts core moves rather than tile moves.
        /// </summary>
        private int piecesMoved;

        /// <summary>
        /// Grid offsets of movingPiece in the range -2 to 2, used to place it in its slot around
        /// destination.
        /// </summary>
        private int icoord, jcoord;

        private int currentDistance;

        private int expansionSpeed = 1;

        private Vector3 halfwayPoint = new Vector3();

        /// <summary>
        /// Milliseconds accumulated by ProcessShotClock since its last shot.
        /// </summary>
        private int shotTicker;

        #endregion

        #region Properties

        /// <summary>
        /// After construction this holds only the last row built, and InitializeArmourParameters
        /// replaces it with an empty list. The grid itself lives in armourStructure.
        /// </summary>
        public List<BossArmour> ArmourPieces { get; set; }

        public int TotalArmourPieces { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Target 0 is the origin. Targets 1 to 4 pair X = Left + 160 or Right - 160 with Y = Top -
        /// 160 or Bottom + 160 of titleSafeBoundings, in the order left-top, left-bottom,
        /// right-bottom, right-top.
        /// </summary>
        static AssembleBoss()
        {
            targets.Add(Vector3.Zero);

            Vector2 tempTarget = new Vector2();

            tempTarget.X = titleSafeBoundings.Left + 160;
            tempTarget.Y = titleSafeBoundings.Top - 160;
            targets.Add(new Vector3(tempTarget, 0.0f));

            tempTarget.Y = titleSafeBoundings.Bottom + 160;
            targets.Add(new Vector3(tempTarget, 0.0f));

            tempTarget.X = titleSafeBoundings.Right - 160;
            targets.Add(new Vector3(tempTarget, 0.0f));

            tempTarget.Y = titleSafeBoundings.Top - 160;
            targets.Add(new Vector3(tempTarget, 0.0f));
        }

        public AssembleBoss(EnemyParameters theParams)
            : base(theParams)
        {
            TOTAL_ARMOUR_PIECES = 25;
            // These BossArmour members are accessed through the type, so one model, parent and
            // callback serve every tile.
            BossArmour.ArmourModel = GameObjectManager.contentManager.Load<Model>("StandardModels\\armour-tile");
            BossArmour.Parent = this;
            BossArmour.UpdateThisArmourPiece = UpdateArmourState;

            // i and j run from -2 to 2, and each tile is offset by i and j times the boss
            // diameter. For example, with a radius of 20 the corner tile starts at (-80, -80).
            for (int i = -BOSS_ROWS / 2; i < BOSS_ROWS / 2 + 1; i++)
            {
                ArmourPieces = new List<BossArmour>();
                for (int j = -BOSS_COLUMNS / 2; j < BOSS_COLUMNS / 2 + 1; j++)
                {
                    BossArmour piece = new BossArmour((i * boundingSphere.Radius * 2), (j * boundingSphere.Radius * 2));
                    piece.ScaleFactor *= 2;
                    ArmourPieces.Add(piece);
                }
                // Each row is stored as its own list, separate from the ArmourPieces list that the
                // next row reassigns.
                List<BossArmour> currentPieces = new List<BossArmour>(ArmourPieces);
                armourStructure.Add(currentPieces);
            }
        }

        #endregion

        #region Update-Handling

        /// <summary>
        /// Both difficulties share one update path; hard mode only adds shots through the
        /// GameObjectManager checks inside the patterns.
        /// </summary>
        protected override void EasyMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        protected override void HardMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        #endregion

        #region Private-Helpers

        private void ProcessShotClock(GameTime gameTime)
        {
            // When the total passes the delay it resets to zero and drops the remainder. With 16
            // ms frames, the shot fires on frame 94, at 1504 ms.
            shotTicker += gameTime.ElapsedGameTime.Milliseconds;

            if (shotTicker > SHOT_DELAY)
            {
                shotTicker = 0;
                BasicEnemyProjectile.AddEightWayOmniShot(location);
            }
        }

        private void Process(GameTime gameTime)
        {
            // bossState starts at its default value of 0, so the first pattern is RAMMING.
            switch (bossState)
            {
                case State.RAMMING:
                    UpdateRamming(gameTime);
                    break;
                case State.OMNI_SHATTER:
                    UpdateOmniShatter(gameTime);
                    break;
                case State.FOCUSED_SCATTER:
                    UpdateFocusedScatter(gameTime);
                    break;
            }
        }

        private void FetchNextOverallState()
        {
            // currentTargetIndex still names the point just reached. Snapping to it discards any
            // overshoot from the final step before the grid is laid out again.
            location = targets[currentTargetIndex];

            for (int i = 0; i < armourStructure.Count; i++)
            {
                List<BossArmour> currentLine = armourStructure[i];
                for (int j = 0; j < currentLine.Count; j++)
                {
                    // Clearing this flag makes every slot, the core slot included, available
                    // again to FetchNextArmourPieceToMove.
                    currentLine[j].MovementCycleComplete = false;

                    // The centre slot is skipped because the boss body occupies it.
                    if (i - 2 == 0 && j - 2 == 0)
                        continue;

                    // Slot (i, j) sits at offset (i - 2, j - 2) times the diameter from location,
                    // the same layout the constructor uses.
                    currentLine[j].Location = new Vector3(location.X + (i - 2) * boundingSphere.Radius * 2,
                                                          location.Y + (j - 2) * boundingSphere.Radius * 2, 0);
                }
            }

            previousTargetIndex = currentTargetIndex;
            // With five targets, each roll leaves the loop with probability 4/5.
            while (previousTargetIndex == currentTargetIndex)
            {
                currentTargetIndex = theRandom.Next(targets.Count);
            }

            destination = targets[currentTargetIndex];

            trajectory = Vector3.Subtract(destination, location);
            trajectory.Normalize();

            // The new pattern may repeat the previous one. Its sub-state has already been returned
            // to INITIALIZING by the pattern that finished.
            int newState = theRandom.Next(MAX_STATES);
            bossState = (State)newState;
        }

        private void UpdateRamming(GameTime gameTime)
        {
            switch (rammingState)
            {
                case Ramming.INITIALIZING:
                    // INITIALIZING spends one update without moving; trajectory was set by
                    // FetchNextOverallState.
                    speed = Vector3.Multiply(trajectory, rammingSpeed);

                    BossArmour.UpdateThisArmourPiece = UpdateArmourState;
                    rammingState = Ramming.MOVING;

                    break;

                case Ramming.MOVING:

                    // The test runs before the step. An 8-unit step always lands inside the 5-unit
                    // radius while passing: for example, 7 units short becomes 1 unit past. The
                    // boss then moves once more, and FetchNextOverallState snaps it back.
                    if (Vector3.Distance(location, destination) < 5)
                    {
                        rammingState = Ramming.DONE;
                    }

                    location = Vector3.Add(location, speed);

                    break;

                case Ramming.DONE:

                    rammingState = Ramming.INITIALIZING;
                    FetchNextOverallState();

                    break;
            }
        }

        private void UpdateOmniShatter(GameTime gameTime)
        {
            switch (omniShatterState)
            {
                case OmniShatter.INITIALIZING:

                    speed = Vector3.Multiply(trajectory, omniShatterSpeed);

                    // Tiles fly outward until the boss reaches this midpoint, then draw back in
                    // over the second half of the trip.
                    halfwayPoint = Vector3.Lerp(location, destination, 0.5f);

                    BossArmour.UpdateThisArmourPiece = UpdateArmourOmniShatter;
                    omniShatterState = OmniShatter.EXPANDING;

                    break;

                case OmniShatter.EXPANDING:

                    // Steps of 1.75 units cannot jump across a window 10 units wide, so the
                    // midpoint is always detected.
                    if (Vector3.Distance(location, halfwayPoint) < 5)
                    {

                        // The state flips in the same update, so hard mode fires this eight-way
                        // shot once per trip.
                        if (GameObjectManager.isHardMode)
                        {
                            BasicEnemyProjectile.AddEightWayOmniShot(location);
                        }

                        omniShatterState = OmniShatter.CONTRACTING;
                    }

                    location = Vector3.Add(location, speed);

                    break;

                case OmniShatter.CONTRACTING:

                    if (Vector3.Distance(location, destination) < 5)
                    {
                        omniShatterState = OmniShatter.DONE;
                    }

                    location = Vector3.Add(location, speed);

                    break;

                case OmniShatter.DONE:

                    omniShatterState = OmniShatter.INITIALIZING;
                    FetchNextOverallState();

                    break;
            }
        }

        private void UpdateFocusedScatter(GameTime gameTime)
        {
            bool isCore = false;

            switch (scatterState)
            {
                case ScatterState.INITIALIZING:

                    // The boss body moves at scatter speed, but only while MOVING_CORE is active.
                    speed = Vector3.Multiply(trajectory, scatterSpeed);
                    piecesMoved = 0;
                    coreMoved = false;
                    BossArmour.UpdateThisArmourPiece = UpdateArmourFocusedScatter;
                    scatterState = ScatterState.FETCHING_PIECE;

                    break;

                case ScatterState.FETCHING_PIECE:

                    // The out arguments write straight into the icoord and jcoord fields.
                    movingPiece = FetchNextArmourPieceToMove(out isCore, out icoord, out jcoord);

                    // A null return is what ends the cycle, once every tile, core slot included,
                    // is flagged.
                    if (piecesMoved >= TOTAL_ARMOUR_PIECES || movingPiece == null)
                    {
                        scatterState = ScatterState.DONE;
                        break;
                    }

                    if (isCore)
                    {
                        scatterState = ScatterState.MOVING_CORE;
                    }
                    else
                    {
                        scatterState = ScatterState.MOVING_PIECE_FIRST_STOP;
                    }

                    break;

                case ScatterState.MOVING_PIECE_FIRST_STOP:

                    movingPiece.Location = Vector3.Add(movingPiece.Location, movingPiece.Speed);
                    movingPiece.Update(gameTime);

                    // The threshold equals the step, so a 16-unit step cannot skip the
                    // 32-unit-wide window.
                    if (Vector3.Distance(movingPiece.Location, movingPiece.Destination) < scatterSpeed)
                    {
                        scatterState = ScatterState.SWITCHING;
                    }

                    break;

                case ScatterState.SWITCHING:

                    // In hard mode each tile fires one shot aimed at the player from its first
                    // stop.
                    if (GameObjectManager.IsHardMode)
                    {
                        BasicEnemyProjectile.AddNew(movingPiece.Location, BasicEnemyProjectile.GetAngleFacingPlayer(movingPiece.Location));
                    }

                    // The second leg sends the tile to its own grid slot around destination, where
                    // the core is heading, so the grid reassembles there.
                    movingPiece.Destination = new Vector3(destination.X + (icoord * boundingSphere.Radius * 2),
                                                        destination.Y + (jcoord * boundingSphere.Radius * 2), 0);

                    movingPiece.trajectory = Vector3.Subtract(movingPiece.Destination, movingPiece.Location);
                    movingPiece.trajectory.Normalize();

                    movingPiece.Speed = Vector3.Multiply(movingPiece.trajectory, scatterSpeed);

                    scatterState = ScatterState.MOVING_PIECE_SECOND_STOP;

                    break;

                case ScatterState.MOVING_PIECE_SECOND_STOP:

                    movingPiece.Location = Vector3.Add(movingPiece.Location, movingPiece.Speed);
                    movingPiece.Update(gameTime);

                    if (Vector3.Distance(movingPiece.Location, movingPiece.Destination) < scatterSpeed)
                    {
                        // Flagging the tile keeps FetchNextArmourPieceToMove from choosing it
                        // again this cycle.
                        movingPiece.MovementCycleComplete = true;
                        scatterState = ScatterState.ALIGNING_PIECE;
                    }

                    break;

                case ScatterState.MOVING_CORE:

                    // The core moves the boss location with the boss speed. The Destination and
                    // Speed set on the centre tile are not read here.
                    location = Vector3.Add(location, speed);

                    if (Vector3.Distance(location, destination) < scatterSpeed)
                    {
                        piecesMoved++;
                        coreMoved = true;
                        scatterState = ScatterState.FETCHING_PIECE;
                    }

                    break;

                case ScatterState.ALIGNING_PIECE:

                    // Arrival only means within 16 units, so the tile is snapped exactly onto its
                    // slot.
                    movingPiece.Location = new Vector3(destination.X + (icoord * boundingSphere.Radius * 2),
                                                        destination.Y + (jcoord * boundingSphere.Radius * 2), 0);
                    movingPiece.Update(gameTime);
                    scatterState = ScatterState.FETCHING_PIECE;

                    break;

                case ScatterState.DONE:

                    // This clears every flag and lays the grid out rigidly around the new location
                    // before the next pattern starts.
                    FetchNextOverallState();
                    scatterState = ScatterState.INITIALIZING;

                    break;
            }
        }

        #endregion

        #region Update-Armour-State

        /// <summary>
        /// During ramming the grid moves rigidly with the boss, recomputed from location on every
        /// call.
        /// </summary>
        private void UpdateRammingState(GameTime gameTime)
        {
            for (int i = 0; i < armourStructure.Count; i++)
            {
                List<BossArmour> currentLine = armourStructure[i];
                for (int j = 0; j < currentLine.Count; j++)
                {
                    if (i - 2 == 0 && j - 2 == 0)
                        continue;

                    currentLine[j].Location = new Vector3(location.X + (i - 2) * boundingSphere.Radius * 2,
                                                          location.Y + (j - 2) * boundingSphere.Radius * 2, 0);
                    currentLine[j].Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Tiles are placed in polar form around Location: Distance is the radius and Offset the Z
        /// rotation in radians. Distance grows while expanding and shrinks by the same amounts
        /// while contracting. Both halves cover half the trip at one speed, so Distance ends up
        /// about where it began.
        /// </summary>
        private void UpdateOmniShatterState(GameTime gameTime)
        {
            switch (omniShatterState)
            {
                case OmniShatter.EXPANDING:

                    currentDistance += expansionSpeed;

                    for (int i = 0; i < armourStructure.Count; i++)
                    {
                        for (int j = 0; j < armourStructure[i].Count; j++)
                        {
                            if (i - 2 == 0 && j - 2 == 0)
                                continue;

                            BossArmour bArmour = armourStructure[i][j];
                            bArmour.Distance += FetchOffset(expansionSpeed, i, j);
                            // Rotating (Distance, 0, 0) about Z by Offset gives the tile's offset
                            // from the boss.
                            bArmour.Location = Location + Vector3.Transform(new Vector3(bArmour.Distance, 0, 0), Matrix.CreateRotationZ(bArmour.Offset));
                            bArmour.Update(gameTime);
                        }
                    }

                    break;

                case OmniShatter.CONTRACTING:

                    currentDistance -= expansionSpeed;

                    for (int i = 0; i < armourStructure.Count; i++)
                    {
                        for (int j = 0; j < armourStructure[i].Count; j++)
                        {
                            if (i - 2 == 0 && j - 2 == 0)
                                continue;

                            BossArmour bArmour = armourStructure[i][j];
                            bArmour.Distance -= FetchOffset(expansionSpeed, i, j);
                            bArmour.Location = Location + Vector3.Transform(new Vector3(bArmour.Distance, 0, 0), Matrix.CreateRotationZ(bArmour.Offset));
                            bArmour.Update(gameTime);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Converts slot indices to distances from the centre. With expansion 1, inner-ring tiles
        /// get 2 per update and outer-ring tiles get 3. For example, (1, 1) returns 1 + 1 = 2, (0,
        /// 2) returns 1 + 2 + 0 = 3, and (0, 0) returns 1 + 2 = 3.
        /// </summary>
        private int FetchOffset(int expansion, int i, int j)
        {
            i = Math.Abs(i - 2);
            j = Math.Abs(j - 2);

            if (i == 0 || j == 0)
                return (expansion + i + j);

            if (i == 1 && j == 1)
                return (expansion + 1);

            return (expansion + 2);
        }

        #endregion

        #region Collision-Handling

        public override bool HandleCollision(GameObject collidingObject)
        {
            // The boss body is tested first; tiles are only checked if it reports no hit.
            bool returnVal = base.HandleCollision(collidingObject);
            if (returnVal == true)
                return returnVal;

            for (int i = 0; i < armourStructure.Count; i++)
            {
                for (int j = 0; j < armourStructure[i].Count; j++)
                {
                    if (i - 2 == 0 && j - 2 == 0)
                        continue;

                    BossArmour bArmour = armourStructure[i][j];

                    // Each tile gets a 40-unit box with zero depth at Z = 0.
                    BoundingBox structureBox = BoundingBox.CreateFromSphere(new BoundingSphere(armourStructure[i][j].Location,
                                                                                                40.0f));
                    structureBox.Max.Z = structureBox.Min.Z = 0;

                    if (structureBox.Intersects(collidingObject.BoundingSphere))
                    {
                        if (collidingObject.TypeOfObject == ObjectType.PLAYER)
                        {
                            // A tile that already struck the player ends the scan and reports no
                            // collision, so the player takes its damage only once.
                            if (bArmour.StruckThePlayer)
                                return false;

                            GameObjectManager.PlayerShip.ModifyVitality(-collisionDamage);
                            bArmour.StruckThePlayer = true;
                            GameObjectManager.TheRumbler.RequestRumble(RumbleHandler.RumbleIntensity.LIGHT, 250.0f);

                        }

                        if (collidingObject.TypeOfObject == ObjectType.BASICLASER)
                        {
                            collidingObject.IsBeingUsed = false;
                        }

                        // The first intersecting tile decides the result; the remaining tiles are
                        // not checked.
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Assembly-Helpers

        private BossArmour FetchNextArmourPieceToMove(out bool isCore, out int icoord, out int jcoord)
        {
            isCore = false;
            BossArmour move;

            bool structureAvailable = false;

            // This scan makes sure an unflagged tile exists, so the random loop below is certain
            // to terminate.
            for (int i = 0; i < armourStructure.Count; i++)
            {
                for (int j = 0; j < armourStructure[i].Count; j++)
                {
                    if (armourStructure[i][j].MovementCycleComplete == false)
                    {
                        structureAvailable = true;
                        break;
                    }
                }

                if (structureAvailable == true)
                    break;
            }

            if (structureAvailable == false)
            {
                icoord = 0;
                jcoord = 0;
                return null;
            }

            int row = 0, column = 0;

            do
            {
                row = theRandom.Next(BOSS_ROWS);
                column = theRandom.Next(BOSS_COLUMNS);
                move = armourStructure[row][column];

                // Row and column become offsets from -2 to 2. The core is taken only while
                // coreMoved is false, and it is flagged immediately so it cannot be picked again.
                row -= BOSS_ROWS / 2;
                column -= BOSS_COLUMNS / 2;

                if (row == 0 && column == 0 && coreMoved == false)
                {
                    isCore = true;
                    armourStructure[row + (BOSS_ROWS / 2)][column + (BOSS_COLUMNS / 2)].MovementCycleComplete = true;
                    break;
                }
            } while (move.MovementCycleComplete);

            // The first stop avoids both the current destination and the point just left. Five
            // targets leave at least three candidates.
            int nexttarget = currentTargetIndex;
            while (nexttarget == currentTargetIndex || nexttarget == previousTargetIndex)
            {
                nexttarget = theRandom.Next(targets.Count);
            }
            // The first stop is the tile's own grid slot around that third target.
            move.Destination = new Vector3(targets[nexttarget].X + (row * boundingSphere.Radius * 2),
                                                targets[nexttarget].Y + (column * boundingSphere.Radius * 2), 0);

            icoord = row;
            jcoord = column;
            move.trajectory = Vector3.Subtract(move.Destination, move.Location);
            move.trajectory.Normalize();
            // Tiles use the same 16-unit step as the scatter core.
            move.Speed = Vector3.Multiply(move.trajectory, scatterSpeed);

            return move;
        }

        #endregion

        #region Armour-State-Update-Methods

        /// <summary>
        /// Installed as the shared BossArmour callback when omni shatter starts. Tile motion for
        /// that pattern comes from UpdateOmniShatterState.
        /// </summary>
        private void UpdateArmourOmniShatter(GameTime gameTime, BossArmour armourToUpdate)
        {
        }

        private void UpdateArmourFocusedScatter(GameTime gameTime, BossArmour armourToUpdate)
        {
        }

        /// <summary>
        /// The constructor and ramming install this as the shared BossArmour callback.
        /// </summary>
        public void UpdateArmourState(GameTime gameTime, BossArmour armourToUpdate)
        {
        }

        #endregion

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < armourStructure.Count; i++)
            {
                for (int j = 0; j < armourStructure[i].Count; j++)
                {
                    if (i - 2 == 0 && j - 2 == 0)
                        continue;

                    // Tiles are drawn first, then base.Draw draws the boss body.
                    armourStructure[i][j].Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }

        #region Armour-Methods

        /// <summary>
        /// Focused scatter needs nothing here, because UpdateFocusedScatter moves its tiles
        /// directly.
        /// </summary>
        public void UpdateArmourParameters(GameTime gameTime)
        {
            switch (bossState)
            {
                case State.RAMMING:
                    UpdateRammingState(gameTime);
                    break;
                case State.OMNI_SHATTER:
                    UpdateOmniShatterState(gameTime);
                    break;
                case State.FOCUSED_SCATTER:
                    break;
            }
        }

        /// <summary>
        /// Resets the count to 25 and discards the row list the constructor left in ArmourPieces.
        /// </summary>
        public void InitializeArmourParameters()
        {
            TotalArmourPieces = 25;
            ArmourPieces = new List<BossArmour>();
        }

        public void DestroyArmour()
        {
            for (int i = 0; i < armourStructure.Count; i++)
            {
                for (int j = 0; j < armourStructure[i].Count; j++)
                {
                    // Every slot explodes, the centre included, with a 40-unit explosion each.
                    ExplosionHandler.CreateNewExplosion(armourStructure[i][j].Location, 40.0f);
                }
            }

            // Once cleared, the grid loops in drawing, collision and updates do nothing.
            // FetchNextArmourPieceToMove then returns null, so scatter goes straight to DONE.
            armourStructure.Clear();
        }

        #endregion
    }
}
