/*
 * Runs endless mode. It picks one level flavour's background textures and a different flavour's
 * song, changes the background scroll speed at random intervals, and spawns random enemies in
 * seven fixed columns. Each Update first adjusts scroll speed through the level manager's
 * BackgroundManager, then handles bosses: one is queued each time the score passes another
 * 1000-point mark, waits for the screen to clear, and blocks regular spawns while active.
 * Otherwise, after an initial 1000 ms and then every 100 ms, it picks an enemy type and a column
 * whose occupants allow it, records the enemy in that column's list and passes it to
 * GameObjectManager. The column lists are pruned before each spawn attempt, so only enemies still
 * in use limit column choice.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

using Ascension.GameObjects;
using Ascension.GameObjects.Enemies;
using Ascension.GameObjects.Enemies.Boss;
using Ascension.ExtensionMethods;
using GameLibrary.Audio;

using System;

namespace Ascension.Levels
{
    class Endless
    {
        #region private const

        private const int MAX_DELAY = 5;
        private const int TOTAL_COLUMNS = 7;
        private const float THRESHOLD = 0.0f;
        /// <summary>
        /// Score step between bosses. scoreTicker starts at this value.
        /// </summary>
        private const int BOSS_POINT_THRESHOLD = 1000;

        #endregion

        #region private members

        ContentManager localManager;
        Song endlessLevelTrack;

        List<Texture2D> endlessTextures;
        LevelManager levelManager;
        GraphicsDevice graphicsDevice;
        List<LightweightLevelFlavour> levelFlavours;

        /// <summary>
        /// Static and recreated by each constructor, so all instances share the most recent
        /// generator.
        /// </summary>
        static Random theRandom;

        /// <summary>
        /// Milliseconds to wait before the next spawn attempt. It is 1000 only for the first
        /// attempt and is then reset to 100.
        /// </summary>
        private float ticker = 1000f;
        private float elapsed;
        /// <summary>
        /// Score that must be exceeded to queue the next boss.
        /// </summary>
        private int scoreTicker;

        /// <summary>
        /// Horizontal offsets of the columns, centered on 0.
        /// </summary>
        private int[] xLocations = new int[TOTAL_COLUMNS];
        /// <summary>
        /// One list per column of the enemies placed there, which IsValid uses to decide whether a
        /// new enemy fits.
        /// </summary>
        private List<EnemyObject>[] columnEnemies = new List<EnemyObject>[TOTAL_COLUMNS];

        /// <summary>
        /// Set when the score threshold is passed and held until the enemy count drops to zero.
        /// </summary>
        private bool waitingOnBoss;
        private bool bossActive;

        /// <summary>
        /// Milliseconds spent in REGULAR motion since the last speed change. screenDuration starts
        /// at 0, so the first Update with nonzero elapsed time picks a new speed.
        /// </summary>
        private float screenTicker;
        private float screenDuration;

        #endregion

        #region public properties

        internal List<Texture2D> EndlessTextures
        {
            get { return endlessTextures; }
        }
        internal Song EndlessSong
        {
            get { return endlessLevelTrack; }
        }

        #endregion

        #region constructors
        /// <summary>
        /// Sets up endless play functionality with a given level manager
        /// and screen width.
        /// </summary>
        public Endless(LevelManager levelManager, int width, ContentManager localManager, 
                                            List<LightweightLevelFlavour> levelFlavours)
        {
            this.levelManager = levelManager;
            this.localManager = localManager;
            this.levelFlavours = levelFlavours;

            // Must be created before LoadEndlessContent, which draws from it.
            theRandom = new Random();
            // The first boss becomes due once the score passes 1000.
            scoreTicker += BOSS_POINT_THRESHOLD;

            LoadEndlessContent(this.localManager);
            SetUpLists();
            SetUpArray(width);
        }

        #endregion

        #region list manip functions

        private void SetUpLists()
        {
            for (int i = 0; i < columnEnemies.Length; i++)
            {
                columnEnemies[i] = new List<EnemyObject>();
            }
        }
        private void SetUpArray(int width)
        {
            // Uses integer division, so a width of 1280 gives 182 and places the columns at -546,
            // -364, -182, 0, 182, 364 and 546.
            int increment = width / TOTAL_COLUMNS;

            xLocations[3] = 0;

            xLocations[2] = -increment;
            xLocations[4] = increment;

            xLocations[1] = -increment*2;
            xLocations[5] = increment*2;

            xLocations[0] = -increment*3;
            xLocations[6] = increment*3;
        }
        #endregion

        #region public update functions

        public void Update(GameTime gameTime)
        {
            // Update scroll speed:
            UpdateScreenScrollSpeed(gameTime);

            // Check against boss spawn points:
            elapsed += gameTime.ElapsedGameTime.Milliseconds;

            #region Bosses

            // Check if boss should spawn:
            if (GameObjectManager.PlayerShip.FlatScore > scoreTicker)
            {
                // Only one step is added per Update, so a score that jumps several marks at once
                // queues further bosses on later Updates.
                waitingOnBoss = true;
                scoreTicker += BOSS_POINT_THRESHOLD;
            }

            // Spawn boss if we can
            if (waitingOnBoss)
            {
                // Returning here also skips regular spawning, but elapsed keeps growing, so the
                // next Update that reaches the spawn code spawns at once.
                if (GameObjectManager.EnemyObjects.Count > 0)
                {
                    // Don't spawn boss yet, wait for other enemies to clear:
                    return;
                }
                else
                {
                    waitingOnBoss = false;
                    bossActive = true;
                    BossFactory.TheFactory.CreateRandomBoss();
                }
            }

            // Check for active boss:
            if (bossActive)
            {
                // bossActive is cleared only when the factory reports NONE, which lets regular
                // spawning resume in the same Update.
                if (BossFactory.TheFactory.BossIsActive != BossFactory.BossStyle.NONE)
                {
                    // Boss is active, don't spawn anything else:
                    return;
                }
                else
                {
                    bossActive = false;
                }
            }
            #endregion

            #region Standard Enemies

            if (elapsed > ticker)
            {
                // Pruning first lets columns whose enemies are gone accept new ones.
                DoColumnCleanup();

                elapsed = 0f;
                // The timer resets before the column check, so a failed placement waits another
                // 100 ms rather than retrying on the next frame.
                ticker = 100f;

                EnemyObject current = FetchRandomEnemy();
                bool suitable = false;
                int column = GetColumn(current.Speed.Y, out suitable);

                // The fetched enemy is discarded when no column fits.
                if (!suitable) return;

                Vector3 theLocation = current.Location;
                theLocation.X = xLocations[column];
                current.Location = theLocation;

                // Recording the enemy in its column lets later IsValid calls take it into account
                // until it stops being used.
                columnEnemies[column].Add(current);
                GameObjectManager.ReleaseTheHounds(current);
            }
            #endregion
        }

        /// <summary>
        /// Goes through each list in the array and culls dead enemies.
        /// </summary>
        private void DoColumnCleanup()
        {
            for (int i = 0; i < columnEnemies.Length; i++)
			{
			    // Drops each enemy whose IsBeingUsed is false from every column list.
			    ListExtensions.RemoveAll(columnEnemies[i], delegate(EnemyObject toCheck)
                {
                    return !toCheck.IsBeingUsed;
                });
			}
        }
        /// <summary>
        /// Tries columns in random order without repeats, up to all seven, and returns the first
        /// one IsValid accepts with suitable set to true. Once all seven are in searched, the inner
        /// loop stops picking, the last column stays, and suitable remains false.
        /// </summary>
        private int GetColumn(float vertSpeed, out bool suitable)
        {
            int column = theRandom.Next(TOTAL_COLUMNS);
            suitable = false;
            List<int> searched = new List<int>();
            searched.Add(column);

            for (int i = 0; i < TOTAL_COLUMNS; i++)
            {
                if (IsValid(column, vertSpeed))
                {
                    suitable = true;
                    break;
                }

                // If we haven't already found an acceptable column, and one is still untried:
                while (searched.Contains(column) && searched.Count < TOTAL_COLUMNS)
                {
                    #region loop its just random generation
                    // Child loop
                    column = theRandom.Next(TOTAL_COLUMNS);
                    #endregion
                }
                searched.Add(column);
            }

            return column;
        }
        /// <summary>
        /// An empty column always fits. Otherwise every enemy already in it must have a Speed.Y at
        /// least the newcomer's and a Location.Y at or below 0, and a single failing enemy rejects
        /// the column.
        /// </summary>
        private bool IsValid(int targetColumn, float vertSpeed)
        {
            if (columnEnemies[targetColumn].Count == 0)
            {
                return true;
            }

            #region conditional statements
            foreach (EnemyObject current in columnEnemies[targetColumn])
            {
                // Speed Check:
                if (current.Speed.Y < vertSpeed)
                {
                    return false;
                }

                // Position Check:
                if (current.Location.Y > 0)
                {
                    return false;
                }
            }
            #endregion

            return true;
        }

        #endregion

        #region private helper functions

        private EnemyObject FetchRandomEnemy()
        {
            #region variable instantiation
            EnemyObject.EnemyParameters tempParams = new EnemyObject.EnemyParameters();
            // Next(9) yields 0 to 8, which is added to GLIDER's value, so the type is one of the
            // nine ObjectType values starting at GLIDER. This range depends on the enum's order.
            int number = theRandom.Next(9) + (int)ObjectType.GLIDER;
            ObjectType theType = (ObjectType)number;
            tempParams.EnemyType = theType;

            // A type not listed in the switch below keeps this Rider.
            EnemyObject toReturn = new Rider(tempParams);
            #endregion

            #region conditional statements
            switch (theType)
            {
                case ObjectType.GLIDER:
                    toReturn = new Glider(tempParams);
                    break;
                case ObjectType.RIDER:
                    toReturn = new Rider(tempParams);
                    break;
                case ObjectType.PINCER:
                    toReturn = new Pincer(tempParams);
                    break;
                case ObjectType.STEALTH_FIGHTER:
                    toReturn = new StealthFighter(tempParams);
                    break;
                case ObjectType.RUSHER:
                    toReturn = new Rusher(tempParams);
                    break;
                case ObjectType.STRAFER:
                    toReturn = new Strafer(tempParams);
                    break;
                case ObjectType.PULSAR:
                    toReturn = new Pulsar(tempParams);
                    break;
                case ObjectType.TANK:
                    toReturn = new Tank(tempParams);
                    break;
            }
            #endregion

            // Starts the enemy just above the top edge by its bounding radius.
            toReturn.Location = new Vector3(0, GameObject.AbsoluteScreenBoundings.Top + GameObjectSettings.ObjectParameters[theType].boundingSphere.Radius, 0);

            // X is left at 0, and Update replaces it with the chosen column's offset.
            return toReturn;
        }
        private void UpdateScreenScrollSpeed(GameTime gameTime)
        {
            // Reads and drives the level manager's BackgroundManager, so the changes made here
            // show in the level's background.
            BackgroundManager.ScrollMotion currentMotion = levelManager.backGroundManager.ScrollingMotion;

            // Determine if we're changing speed or trying to stop the screen:
            if (currentMotion == BackgroundManager.ScrollMotion.REGULAR)
            {
                // Time counts only while not easing, so each interval starts after a speed change
                // has settled.
                screenTicker += gameTime.ElapsedGameTime.Milliseconds;
            }

            if (screenTicker > screenDuration)
            {
                screenTicker = 0;
                // Next(10, 20) excludes 20, so the next interval is 10 to 19 whole seconds, stored
                // in milliseconds.
                screenDuration = theRandom.Next(10, 20) * 1000;
                // Determine if we're slowing down or speeding up
                BackgroundManager.ScrollSpeed targetSpeed = levelManager.backGroundManager.CurrentScrollStyle;
                // targetSpeed starts equal to the current style, so the loop always runs at least
                // once and ends on one of the other three speeds.
                while (targetSpeed == levelManager.backGroundManager.CurrentScrollStyle)
                {
                    // Loop until we go a different speed
                    int number = theRandom.Next(4);
                    targetSpeed = (BackgroundManager.ScrollSpeed)number;
                }

                // Speed up if faster:
                if (targetSpeed > levelManager.backGroundManager.CurrentScrollStyle)
                {
                    // Only one step is taken whatever the target, so a SLOW ship aiming for FAST
                    // becomes MEDIUM. From STOPPED every target is higher, so this is the only
                    // branch that can run.
                    levelManager.backGroundManager.ScrollFaster();
                }
                else if (targetSpeed == BackgroundManager.ScrollSpeed.STOPPED)
                {
                    // Halt if stopped:
                    levelManager.backGroundManager.ScrollStop();
                }
                // Slow down if slower:
                else if (targetSpeed < levelManager.backGroundManager.CurrentScrollStyle)
                {
                    // A STOPPED target is caught earlier, so this branch steps down just one level
                    // and never goes below SLOW.
                    levelManager.backGroundManager.ScrollSlower();
                }
            }
        }

        private void LoadEndlessContent(ContentManager localManager)
        {
            // Background and music come from different flavours, so this loop needs at least two
            // flavours to finish.
            int backgroundIndex = theRandom.Next(levelFlavours.Count);
            int musicIndex = backgroundIndex;
            while (backgroundIndex == musicIndex)
            {
                musicIndex = theRandom.Next(levelFlavours.Count);
            }

            endlessTextures = new List<Texture2D>();
            endlessLevelTrack = localManager.Load<Song>(levelFlavours[musicIndex].BackgroundMusicPath);
            // The chosen song replaces the ENDLESS slot in the audio engine, so it plays
            // wherever that track is requested.
            GameObjectManager.TheAudioEngine.ReplaceSong(AudioEngine.AudioTrack.ENDLESS, endlessLevelTrack);

            LightweightLevelFlavour theLevelFlavour = levelFlavours[backgroundIndex];

            // Every texture path of the background flavour is loaded into endlessTextures in
            // listed order.
            foreach (String filePath in theLevelFlavour.TexturePaths)
            {
                endlessTextures.Add(localManager.Load<Texture2D>(filePath));
            }
        }

        #endregion
    }
}
