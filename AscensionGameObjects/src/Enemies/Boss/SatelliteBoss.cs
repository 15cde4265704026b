/*
 * A boss is surrounded by two rings of satellites that shoot at the player, and it answers each
 * hit by throwing its satellites at the player and detonating them. EasyMode and HardMode run the
 * same state machine. Every 2000 ms the rings switch between a double orbit (inner ring clockwise,
 * outer ring counterclockwise) and a single inner orbit. Satellites move 2.5 units per update
 * between innerDistance and outerDistance. A hit in HandleCollision starts LAUNCHING_SATELLITES;
 * the launched satellites are then detonated one at a time, RECREATING generates new ones, and
 * orbiting resumes. In those three states the boss cannot be damaged and Fire does not shoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ascension.ExtensionMethods;
using Microsoft.Xna.Framework;

namespace Ascension.GameObjects.Enemies.Boss
{
    public class SatelliteBoss : Boss, ISatelliteProvider
    {
        /// <summary>
        /// Distance units a satellite moves toward its target ring on each update.
        /// </summary>
        private const float RADIUS_CHANGE_RATE = 2.5f;
        private const int HARD_MODE_SATELLITES = 5;
        private const int EASY_MODE_SATELLITES = 4;
        /// <summary>
        /// Milliseconds spent in each orbit layout before it changes.
        /// </summary>
        private const int MAX_ORBIT_TIME = 2000;
        /// <summary>
        /// Gap between launches, and between detonations in easy mode.
        /// </summary>
        private const int SATELLITE_LAUNCH_DELAY = 250;
        private const int FIRE_DELAY = 500;
        /// <summary>
        /// Gap between detonations in hard mode.
        /// </summary>
        private const int SATELLITE_DETONATE_DELAY = 100;

        private enum SatelliteBossStatus
        {
            DOUBLE_ORBIT, SINGLE_ORBIT, COLLAPSING_TO_SINGLE, EXPANDING_TO_DOUBLE, LAUNCHING_SATELLITES, RECREATING, DETONATING_SATELLITES
        };

        /// <summary>
        /// Static, so every boss instance shares one generator for picking the satellite that
        /// fires.
        /// </summary>
        private static Random            theRandom = new Random();
        /// <summary>
        /// The inner ring is twice the boss's sphere radius and the outer ring five times it; a
        /// radius of 10 gives 20 and 50.
        /// </summary>
        private readonly float           innerDistance;
        private readonly float           outerDistance;
        /// <summary>
        /// Satellite count just after construction; it caps the number of launches in each attack.
        /// </summary>
        private readonly int             totalSatellites;
        private          SatelliteBossStatus theStatus;
        /// <summary>
        /// Time spent in the current orbit layout; reset on every layout change.
        /// </summary>
        private          int                 elapsedOrbitTime;
        /// <summary>
        /// Shared by launching and detonating to space out their steps.
        /// </summary>
        private          int                 satLaunchTime;
        private          int                 fireTime;
        /// <summary>
        /// Launches in the current attack; each vulnerable hit resets it to 0.
        /// </summary>
        private          int                 satellitesLaunched;

        /// <summary>
        /// Launched satellites in launch order. Detonation always takes index 0, so they explode in
        /// the order they were launched.
        /// </summary>
        private List<Satellite> launchedSatellites = new List<Satellite>();


        /// <summary>
        /// MaxSatellites and the two distances are assigned before CreateSatellites, which reads
        /// them. MySatellites must already be non-null here, because CreateSatellites calls Clear
        /// on it.
        /// </summary>
        public SatelliteBoss(EnemyParameters theParams) : base(theParams)
        {
            //Default starting amount
            if (GameObjectManager.isHardMode)
            {
                MaxSatellites = HARD_MODE_SATELLITES;
            }
            else
            {
                MaxSatellites = EASY_MODE_SATELLITES;
            }

            innerDistance = (boundingSphere.Radius * 2);
            outerDistance = (boundingSphere.Radius * 5);

            CreateSatellites();

            totalSatellites = MySatellites.Count;

            theStatus = SatelliteBossStatus.DOUBLE_ORBIT;

            vitality = 10;
            totalVitality = 10;
        }

        /// <summary>
        /// Passed to Satellite.ChangeSatelliteTypeToHoming on each hard-mode launch.
        /// </summary>
        private int HOMING_DURATION = 5000;

        /// <summary>
        /// Builds the starting double layout: one batch on the inner ring going clockwise and one
        /// on the outer ring going counterclockwise, each generated with MaxSatellites as the
        /// count.
        /// </summary>
        private void CreateSatellites()
        {
            MySatellites.Clear();
            MySatellites.AddRange(Satellite.GenerateSatellites(this, innerDistance,
                                                               MaxSatellites, Satellite.Behavior.ORBITING_CLOCKWISE));
            MySatellites.AddRange(Satellite.GenerateSatellites(this, outerDistance,
                                                               MaxSatellites,
                                                               Satellite.Behavior.ORBITING_COUNTERCLOCKWISE));
        }

        /// <summary>
        /// Rebuilds after an attack with both batches on the inner ring going clockwise, the second
        /// taking the extra argument 45. This matches the layout that SINGLE_ORBIT expects.
        /// </summary>
        private void RecreateSatellites()
        {
            MySatellites.Clear();
            MySatellites.AddRange(Satellite.GenerateSatellites(this, innerDistance,
                                                               MaxSatellites,
                                                               Satellite.Behavior.ORBITING_CLOCKWISE));
            MySatellites.AddRange(Satellite.GenerateSatellites(this, innerDistance,
                                                               MaxSatellites,
                                                               Satellite.Behavior.ORBITING_CLOCKWISE, 45));
        }

        protected override void EasyMode(GameTime gameTime)
        {
            // Recomputed from the state on every update. A hit stops vulnerability from the next
            // update, and it returns once the rings are rebuilt.
            isVulnerable = (theStatus != SatelliteBossStatus.LAUNCHING_SATELLITES) &&
                           (theStatus != SatelliteBossStatus.RECREATING) &&
                           (theStatus != SatelliteBossStatus.DETONATING_SATELLITES);

            // Pruning happens before the switch, so satellites marked unused earlier, detonated
            // ones included, are gone before the ring code and Fire go through MySatellites.
            UpdateSatellites(gameTime);
            Fire(gameTime);

            // Stays true only if no satellite moved this update, which marks a ring transition as
            // complete.
            bool done = true;
            switch (theStatus)
            {
                case SatelliteBossStatus.DOUBLE_ORBIT:
                    elapsedOrbitTime += gameTime.ElapsedGameTime.Milliseconds;

                    if (elapsedOrbitTime > MAX_ORBIT_TIME)
                    {
                        theStatus = SatelliteBossStatus.COLLAPSING_TO_SINGLE;
                        elapsedOrbitTime = 0;
                    }

                    break;
                case SatelliteBossStatus.SINGLE_ORBIT:
                    elapsedOrbitTime += gameTime.ElapsedGameTime.Milliseconds;

                    if (elapsedOrbitTime > MAX_ORBIT_TIME)
                    {
                        // Turns the second half of the list counterclockwise; with 8 satellites
                        // that is indices 4 to 7. These are the satellites that
                        // EXPANDING_TO_DOUBLE pushes outward.
                        for (int i = (MySatellites.Count/2); i < MySatellites.Count; i++)
                        {
                            MySatellites[i].ChangeOrbitToCounterClockwise();
                        }

                        theStatus = SatelliteBossStatus.EXPANDING_TO_DOUBLE;
                        elapsedOrbitTime = 0;
                    }

                    break;
                case SatelliteBossStatus.COLLAPSING_TO_SINGLE:
                    foreach (Satellite sat in MySatellites)
                    {
                        // Pulls every satellite inward by 2.5 per update; moving from 50 to an
                        // inner ring at 20 takes 12 updates.
                        if (sat.DistanceFromParent > innerDistance)
                        {
                            sat.DistanceFromParent -= RADIUS_CHANGE_RATE;
                            done = false;
                        }
                    }

                    if (done)
                    {
                        for (int i = 0; i < MySatellites.Count; i++)
                        {
                            MySatellites[i].ChangeOrbitToClockwise();
                        }

                        theStatus = SatelliteBossStatus.SINGLE_ORBIT;
                    }

                    break;
                case SatelliteBossStatus.EXPANDING_TO_DOUBLE:
                    foreach (Satellite sat in MySatellites)
                    {
                        // Only counterclockwise satellites move, so the clockwise half stays on
                        // the inner ring.
                        if (sat.DistanceFromParent < outerDistance && sat.SatelliteType ==
                            Satellite.Behavior.ORBITING_COUNTERCLOCKWISE)
                        {
                            sat.DistanceFromParent += RADIUS_CHANGE_RATE;
                            done = false;
                        }
                    }

                    if (done)
                    {
                        theStatus = SatelliteBossStatus.DOUBLE_ORBIT;
                    }

                    break;
                case SatelliteBossStatus.LAUNCHING_SATELLITES:

                    // Each time the 250 ms timer passes, one more satellite is launched while
                    // fewer than totalSatellites have gone. Once that limit is reached and at
                    // least MaxSatellites have been launched, the next tick moves on to
                    // detonation.
                    satLaunchTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (satellitesLaunched < totalSatellites &&
                        satLaunchTime > SATELLITE_LAUNCH_DELAY)
                    {
                        // The satellite that GetNearestOrbitingSatellite picks for the player ship
                        // is turned into a launched one and queued for detonation.
                        Satellite launchedSatellite = Satellite.GetNearestOrbitingSatellite(this, GameObjectManager.PlayerShip);
                        launchedSatellite = Satellite.ChangeSatelliteTypeToLaunched(launchedSatellite, GameObjectManager.PlayerShip);
                        satLaunchTime = 0;
                        satellitesLaunched++;
                        launchedSatellites.Add(launchedSatellite);
                    }
                    else if (satellitesLaunched >= MaxSatellites &&
                        satLaunchTime > SATELLITE_LAUNCH_DELAY)
                    {
                        satLaunchTime = 0;
                        elapsedOrbitTime = 0;
                        theStatus = SatelliteBossStatus.DETONATING_SATELLITES;
                    }

                    break;
                case SatelliteBossStatus.DETONATING_SATELLITES:

                    // An empty queue ends the attack, and RECREATING runs on the next update.
                    if (launchedSatellites.Count == 0)
                    {
                        theStatus = SatelliteBossStatus.RECREATING;
                    }

                        satLaunchTime += gameTime.ElapsedGameTime.Milliseconds;
                    // Every 250 ms the oldest launched satellite is marked unused, fires one
                    // projectile at the player from its position, explodes, and leaves the queue.
                    // Being marked unused makes UpdateSatellites drop it from MySatellites.
                    if (satLaunchTime > SATELLITE_LAUNCH_DELAY)
                    {
                        satLaunchTime = 0;
                        Satellite detonatedSatellite = launchedSatellites[0];
                        detonatedSatellite.IsBeingUsed = false;
                        BasicEnemyProjectile.AddNew(detonatedSatellite, BasicEnemyProjectile.GetAngleFacingPlayer(detonatedSatellite.Location));
                        ExplosionHandler.CreateNewExplosion(detonatedSatellite);
                        launchedSatellites.Remove(detonatedSatellite);
                    }

                    break;
                case SatelliteBossStatus.RECREATING:

                    // RECREATING lasts a single update: the rings are rebuilt and orbiting resumes
                    // in the single layout.
                    RecreateSatellites();
                    theStatus = SatelliteBossStatus.SINGLE_ORBIT;
                    break;
            }

            // Once vitality reaches zero, the satellite list is replaced with the result of
            // Methods.DestroyAllSatellites.
            if (vitality <= 0)
            {
                DestroyAllSatellites();
            }
        }

        /// <summary>
        /// Runs the same state machine as EasyMode with three differences. Launches make satellites
        /// homing for HOMING_DURATION, elapsedOrbitTime is reset on every launch, and detonations
        /// are spaced by the shorter 100 ms delay.
        /// </summary>
        protected override void HardMode(GameTime gameTime)
        {
            isVulnerable = (theStatus != SatelliteBossStatus.LAUNCHING_SATELLITES) &&
                           (theStatus != SatelliteBossStatus.RECREATING) &&
                           (theStatus != SatelliteBossStatus.DETONATING_SATELLITES);

            UpdateSatellites(gameTime);
            Fire(gameTime);

            bool done = true;
            switch (theStatus)
            {
                case SatelliteBossStatus.DOUBLE_ORBIT:
                    elapsedOrbitTime += gameTime.ElapsedGameTime.Milliseconds;

                    if (elapsedOrbitTime > MAX_ORBIT_TIME)
                    {
                        theStatus = SatelliteBossStatus.COLLAPSING_TO_SINGLE;
                        elapsedOrbitTime = 0;
                    }

                    break;
                case SatelliteBossStatus.SINGLE_ORBIT:
                    elapsedOrbitTime += gameTime.ElapsedGameTime.Milliseconds;

                    if (elapsedOrbitTime > MAX_ORBIT_TIME)
                    {
                        for (int i = (MySatellites.Count / 2); i < MySatellites.Count; i++)
                        {
                            MySatellites[i].ChangeOrbitToCounterClockwise();
                        }

                        theStatus = SatelliteBossStatus.EXPANDING_TO_DOUBLE;
                        elapsedOrbitTime = 0;
                    }

                    break;
                case SatelliteBossStatus.COLLAPSING_TO_SINGLE:
                    foreach (Satellite sat in MySatellites)
                    {
                        if (sat.DistanceFromParent > innerDistance)
                        {
                            sat.DistanceFromParent -= RADIUS_CHANGE_RATE;
                            done = false;
                        }
                    }

                    if (done)
                    {
                        for (int i = 0; i < MySatellites.Count; i++)
                        {
                            MySatellites[i].ChangeOrbitToClockwise();
                        }

                        theStatus = SatelliteBossStatus.SINGLE_ORBIT;
                    }

                    break;
                case SatelliteBossStatus.EXPANDING_TO_DOUBLE:
                    foreach (Satellite sat in MySatellites)
                    {
                        if (sat.DistanceFromParent < outerDistance && sat.SatelliteType ==
                            Satellite.Behavior.ORBITING_COUNTERCLOCKWISE)
                        {
                            sat.DistanceFromParent += RADIUS_CHANGE_RATE;
                            done = false;
                        }
                    }

                    if (done)
                    {
                        theStatus = SatelliteBossStatus.DOUBLE_ORBIT;
                    }

                    break;

                case SatelliteBossStatus.LAUNCHING_SATELLITES:

                    satLaunchTime += gameTime.ElapsedGameTime.Milliseconds;
                    if (satellitesLaunched < totalSatellites &&
                        satLaunchTime > SATELLITE_LAUNCH_DELAY)
                    {
                        Satellite launchedSatellite = Satellite.GetNearestOrbitingSatellite(this, GameObjectManager.PlayerShip);
                        launchedSatellite = Satellite.ChangeSatelliteTypeToHoming(launchedSatellite, GameObjectManager.PlayerShip, HOMING_DURATION);
                        launchedSatellites.Add(launchedSatellite);
                        satLaunchTime = 0;
                        satellitesLaunched++;
                        elapsedOrbitTime = 0;
                    }
                    else if (satellitesLaunched >= MaxSatellites &&
                        satLaunchTime > SATELLITE_LAUNCH_DELAY)
                    {
                        satLaunchTime = 0;
                        theStatus = SatelliteBossStatus.DETONATING_SATELLITES;
                    }

                    break;
                case SatelliteBossStatus.DETONATING_SATELLITES:

                    if (launchedSatellites.Count == 0)
                    {
                        theStatus = SatelliteBossStatus.RECREATING;
                    }

                    satLaunchTime += gameTime.ElapsedGameTime.Milliseconds;
                    // One detonation every 100 ms instead of 250 ms.
                    if (satLaunchTime > SATELLITE_DETONATE_DELAY)
                    {
                        satLaunchTime = 0;
                        Satellite detonatedSatellite = launchedSatellites[0];
                        detonatedSatellite.IsBeingUsed = false;
                        BasicEnemyProjectile.AddNew(detonatedSatellite, BasicEnemyProjectile.GetAngleFacingPlayer(detonatedSatellite.Location));
                        ExplosionHandler.CreateNewExplosion(detonatedSatellite);
                        launchedSatellites.Remove(detonatedSatellite);
                    }

                    break;
                case SatelliteBossStatus.RECREATING:

                    RecreateSatellites();
                    theStatus = SatelliteBossStatus.SINGLE_ORBIT;
                    break;
            }


            if (vitality <= 0)
            {
                DestroyAllSatellites();
            }
        }

        /// <summary>
        /// Shoots only in the orbit states. fireTime keeps its value through the attack states, so
        /// shooting can resume soon after orbiting restarts.
        /// </summary>
        private void Fire(GameTime gameTime)
        {
            if (theStatus == SatelliteBossStatus.RECREATING || theStatus == SatelliteBossStatus.LAUNCHING_SATELLITES || theStatus ==
                SatelliteBossStatus.DETONATING_SATELLITES)
            {
                return;
            }
            fireTime += gameTime.ElapsedGameTime.Milliseconds;

            // Every 500 ms a random satellite shoots at the player, while any is left in the ring.
            if (fireTime > FIRE_DELAY && MySatellites.Count > 0)
            {
                Satellite sat = MySatellites[theRandom.Next(MySatellites.Count)];

                BasicEnemyProjectile.AddNew(sat, BasicEnemyProjectile.GetAngleFacingPlayer(sat.Location));

                fireTime = 0;
            }
        }

        public override bool HandleCollision(GameObject collidingObject)
        {
            // While invulnerable, contact still matters: a touching player loses collisionDamage,
            // and a touching basic laser is used up without harming the boss. Either way the
            // method returns false.
            if (!isVulnerable)
            {
                if (boundingSphere.Intersects(collidingObject.BoundingSphere))
                {
                    if (collidingObject.TypeOfObject == ObjectType.PLAYER)
                    {
                        GameObjectManager.PlayerShip.ModifyVitality(-collisionDamage);
                    }
                    else if (collidingObject.TypeOfObject == ObjectType.BASICLASER)
                    {
                        collidingObject.IsBeingUsed = false;
                    }
                }

                return false;
            }

            // When vulnerable, the base class decides whether it is a hit. A hit resets the launch
            // count and begins an attack, and that makes the boss invulnerable from the next
            // update.
            bool hit = base.HandleCollision(collidingObject);

            if (hit)
            {
                satellitesLaunched = 0;

                theStatus = SatelliteBossStatus.LAUNCHING_SATELLITES;
            }

            return hit;
        }

        public override void Draw(GameTime gameTime)
        {
            // The satellites are drawn before the boss itself.
            Satellite.Draw(gameTime, this.MySatellites);

            base.Draw(gameTime);
        }

        #region ISatelliteProvider Members

        public List<Satellite> MySatellites { get; set; }
        public int MaxSatellites { get; set; }

        /// <summary>
        /// Takes no timing into account; it removes every satellite whose IsBeingUsed is false.
        /// </summary>
        public void UpdateSatellites(GameTime gameTime)
        {
            ListExtensions.RemoveAll(MySatellites, sat => sat.IsBeingUsed == false);
        }

        /// <summary>
        /// Creates the empty list that CreateSatellites and the mode updates depend on.
        /// </summary>
        public void InitializeSatelliteParameters()
        {
            MySatellites = new List<Satellite>();
        }

        public bool HasSatellites()
        {
            return MySatellites.Count > 0;
        }

        /// <summary>
        /// Replaces the list with whatever Methods.DestroyAllSatellites returns.
        /// </summary>
        public void DestroyAllSatellites()
        {
            MySatellites = Methods.DestroyAllSatellites(MySatellites);
        }

        #endregion
    }
}
