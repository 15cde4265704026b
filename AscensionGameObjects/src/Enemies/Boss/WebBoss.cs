/*
 * Drives a boss that first builds a list of beams and then keeps riding along them. Process runs a
 * state machine: the boss starts invulnerable and moves along +Y while AddInitialBeam adds a beam
 * every 150 ms until there are 30. Once the list is full and the boss has reached the title-safe
 * top, it fades in the first few beams. From then on it repeatedly jumps to the last beam's start,
 * becomes vulnerable and moves at a fixed speed to that beam's stopping point. After beam
 * processing starts, UpdateBeams runs every frame to drop finished beams, top up the list and keep
 * a difficulty-based number active.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ascension.ExtensionMethods;

using Microsoft.Xna.Framework;

namespace Ascension.GameObjects.Enemies.Boss
{
    internal class WebBoss : Boss, IBeamProvider
    {
        #region Properties and Fields
        /// <summary>
        /// Capacity of the beam list, used both by the initial fill and by UpdateBeams' top-up.
        /// </summary>
        const int MAX_BEAMS = 30;
        /// <summary>
        /// Milliseconds between beam additions while retreating and between removals during
        /// disposal.
        /// </summary>
        const int BEAM_DELAY = 150;
        private const int HARD_MODE_BEAMS = 5;
        private const int EASY_MODE_BEAMS = 2;

        const float baseSpeed = 6.0f;
       

        /// <summary>
        /// Shared by every WebBoss instance.
        /// </summary>
        static Random theRandom = new Random();

        enum BossState
        {
            INITIALIZING,
            RETREATING,
            SELECTING_START,
            RIDING_BEAM,
            STOPPING,
            FAKING_DEATH
        }

        BossState state;

        /// <summary>
        /// Counts the beams added by ProcessBeamTimer.
        /// </summary>
        int currentBeams;

        /// <summary>
        /// One ticker serves AddInitialBeam, ProcessBeamTimer and BeamDisposalComplete, so each
        /// path resets it before handing over.
        /// </summary>
        int beamTicker;

        /// <summary>
        /// Cap on beams outside the INITIAL state at one time: 5 in hard mode, 2 otherwise.
        /// </summary>
        readonly int maxActiveBeams;

        /// <summary>
        /// End of the current ride, copied from the chosen beam.
        /// </summary>
        Vector3 stoppingPoint;

        /// <summary>
        /// Stays false until the initial fill finishes and the top bound is reached; after that
        /// beams update on every Process call.
        /// </summary>
        bool shouldProcessBeams;
        #endregion

        public WebBoss(EnemyParameters theParams) : base(theParams) 
        {
            // Difficulty is read once at construction, so this boss keeps its beam cap if the
            // setting changes later.
            if (GameObjectManager.isHardMode)
            {
                maxActiveBeams = HARD_MODE_BEAMS;
            }
            else
            {
                maxActiveBeams = EASY_MODE_BEAMS;
            }
        }

        private bool AddInitialBeam(GameTime gameTime)
        {
            // The ticker resets only when a beam is added. With 16 ms frames a beam appears every
            // 10th frame (160 ms), so 30 beams take about 300 frames.
            beamTicker += gameTime.ElapsedGameTime.Milliseconds;
            if (beamTicker > BEAM_DELAY)
            {
                if (Beams.Count < MAX_BEAMS)
                {
                    beamTicker = 0;
                    Beams.Add(new Beam());
                }
            }

            // Clearing the ticker here gives the later disposal timing a fresh start.
            if (Beams.Count >= MAX_BEAMS)
            {
                beamTicker = 0;
                return true;
            }

            return false;
        }

        protected override void EasyMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        protected override void HardMode(GameTime gameTime)
        {
            Process(gameTime);
        }

        private void Process(GameTime gameTime)
        {
            switch (state)
            {
                case BossState.INITIALIZING:
                    isVulnerable = false;
                    state = BossState.RETREATING;
                    break;
                case BossState.RETREATING:
                    // Movement continues while beams are still being added. The state changes only
                    // when both the list is full and Y has reached titleSafeBoundings.Top,
                    // whichever happens later.
                    location.Y += baseSpeed;
                    bool isFinished = AddInitialBeam(gameTime);
                    if (isFinished)
                    {
                        if (location.Y >= titleSafeBoundings.Top)
                        {
                            shouldProcessBeams = true;
                            // Fades in the first maxActiveBeams beams of the list that are still
                            // INITIAL.
                            ActivateSequentialBeams(maxActiveBeams);
                            state = BossState.SELECTING_START;
                        }
                    }
                    break;
                case BossState.SELECTING_START:
                    CalculateStartParameters();
                    isVulnerable = true;
                    state = BossState.RIDING_BEAM;
                    break;
                case BossState.RIDING_BEAM:
                    // speed is the unit trajectory scaled by baseSpeed, so each frame moves 6
                    // units along the beam.
                    location += speed;
                    // Each step covers 6 units in a straight line, so the remaining distance
                    // always drops to 6 or less before the boss can pass the target.
                    if (Vector3.Distance(location, stoppingPoint) <= baseSpeed)
                    {
                        state = BossState.STOPPING;
                    }
                    break;
                // STOPPING lasts a single frame before a new beam is chosen.
                case BossState.STOPPING:                    
                    state = BossState.SELECTING_START;                  
                    break;
            }

            // Runs after the state step, in every state once it is enabled.
            if (shouldProcessBeams)
            {
               UpdateBeams(gameTime);
            }
        }        

        private void CalculateStartParameters()
        {
            // Always rides the last beam in the list, so Beams must not be empty here.
            Beam nextBeam = Beams[Beams.Count - 1];
            location = nextBeam.StartingPoint;
            trajectory = Vector3.Subtract(nextBeam.StoppingPoint, nextBeam.StartingPoint);
            trajectory.Normalize();
            stoppingPoint = nextBeam.StoppingPoint;
            speed = Vector3.Multiply(trajectory, baseSpeed);
        }        

        public override bool HandleCollision(GameObject collidingObject)
        {
            // A hit on the boss body takes priority. Beams are checked only if the body was not
            // hit.
            bool hasCollided = base.HandleCollision(collidingObject);
            if (hasCollided)
            {
                return hasCollided;
            }
            
            if (Beams.Count > 0)
            {
                for (int i = 0; i < Beams.Count; i++)
                {
                    // Only DAMAGING beams count. The result comes from the first beam whose ray
                    // meets the object's bounding sphere.
                    if (Beams[i].Status == Beam.BeamState.DAMAGING)
                    {
                        if (collidingObject.BoundingSphere.Intersects(Beams[i].BeamRay).HasValue)
                        {
                            return Beams[i].HandleCollision(collidingObject);                           
                        }
                    }
                }
            }
            
            return false;
        }

        private void ActivateSequentialBeams(int count)
        {
            // Clamps the count to the list size so indexing stays in range.
            int iterations = count;
            if (Beams.Count < count)
            {
                iterations = Beams.Count;
            }

            for (int i = 0; i < iterations; i++)
            {
                if (Beams[i].Status == Beam.BeamState.INITIAL)
                {
                    Beams[i].Status = Beam.BeamState.FADING_IN;
                }
            }
        }

        private void ActivateNextAvailableBeam()
        {
            Beam nextAvailable = ListExtensions.Find(Beams, beam => beam.Status == Beam.BeamState.INITIAL);
            nextAvailable.Status = Beam.BeamState.FADING_IN;
        }

        private void ActivateSpecificBeam(int index)
        {
            if (Beams.Count > 0)
            {
                if (Beams[index].Status == Beam.BeamState.INITIAL)
                {
                    Beams[index].Status = Beam.BeamState.FADING_IN;
                }
            }
        }

        private void ActivateRandomBeams(int count)
        {
            // When asked for at least as many beams as are still INITIAL, every beam in the list
            // is set FADING_IN.
            int finalBeams = Beams.Count(beam => beam.Status == Beam.BeamState.INITIAL);
            if (count >= finalBeams)
            {
                for (int i = 0; i < Beams.Count; i++)
                {
                    Beams[i].Status = Beam.BeamState.FADING_IN;
                }
                return;
            }

            Beam tempBeam = Beams[0];
            for (int i = 0; i < count; i++)
            {
                // Re-rolls until it finds a beam that is not already fading in. tempBeam carries
                // over between passes, so each pass marks another beam.
                while (tempBeam.Status == Beam.BeamState.FADING_IN)
                {
                    tempBeam = Beams[theRandom.Next(Beams.Count -1)];
                }
                tempBeam.Status = Beam.BeamState.FADING_IN;           
            }
        }

        private void ProcessBeamTimer(GameTime gameTime)
        {
            beamTicker += gameTime.ElapsedGameTime.Milliseconds;
            if (beamTicker > BEAM_DELAY)
            {
                beamTicker = 0;
                Beams.Add(new Beam());
                ++currentBeams;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < Beams.Count; i++)
            {
                Beams[i].Draw(gameTime);
            }
            base.Draw(gameTime);
        }


        /// <summary>
        /// Every beam method reads this list, so InitializeBeamComponents must have assigned it
        /// before Process or Draw runs.
        /// </summary>
        public List<Beam> Beams
        {
            get;
            set;
        }

        #region Beam Control
        public void UpdateBeams(GameTime gameTime)
        {
            // Removing at i shifts the next beam into slot i, so i steps back to update that beam
            // too.
            for (int i = 0; i < Beams.Count; i++)
            {
                Beams[i].Update(gameTime);
                if (Beams[i].Status == Beam.BeamState.DONE)
                {
                    Beams.RemoveAt(i--);
                }
            }


            // Tops the list up by at most one beam per frame.
            if (Beams.Count < MAX_BEAMS)
            {
                Beams.Add(new Beam());
            }

            // Any beam not in INITIAL counts as active. For example, in easy mode with one active
            // beam left after a removal, the next INITIAL beam fades in this frame.
            int currentActiveBeams = Beams.Count(beam => beam.Status != Beam.BeamState.INITIAL);
            if (currentActiveBeams < maxActiveBeams)
            {
                ActivateNextAvailableBeam();
            }
        }

        public void InitializeBeamComponents()
        {
            Beams = new List<Beam>();
        }

        public bool BeamDisposalComplete(GameTime gameTime)
        {
            // An empty list completes at once. Otherwise one front beam is removed per 150 ms, so
            // 30 beams take a little over 4.5 seconds.
            if (Beams.Count == 0)
            {
                return true;
            }
            beamTicker += gameTime.ElapsedGameTime.Milliseconds;
            if (beamTicker > BEAM_DELAY)
            {
                beamTicker = 0;
                Beams.RemoveAt(0);
            }

            return false;
        }
        #endregion
    }
}
