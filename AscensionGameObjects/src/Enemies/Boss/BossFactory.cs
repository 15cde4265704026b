/*
 * Runs one boss encounter at a time through a singleton created on first access. CreateBoss or
 * CreateRandomBoss picks a type, and SetBoss builds that boss and places it above the top of the
 * play bounds; Update and Draw then drive it each frame. The bossIsActive style is also the on/off
 * switch: Update and Draw do nothing while it is NONE, and it goes back to NONE on Reset or when
 * the boss reports FINISHED. For the final boss, Update copies its phase into the style, so
 * BossIsActive tells phase one from phase two, and Draw adds a row of health pellets sized to
 * remaining vitality.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static GameLibrary.Rumble.RumbleHandler;

namespace Ascension.GameObjects.Enemies.Boss
{
    public class BossFactory
    {
        /// <summary>
        /// Counts the enum members ahead of FINAL_BOSS, so random picks fall in 0 to 4 and never
        /// pick the final boss.
        /// </summary>
        private const int TOTAL_ACTUAL_BOSSES = 5;
        /// <summary>
        /// Pixel width of each health pellet, and also the step between pellets in Draw.
        /// </summary>
        private const int BOSS_HEALTH_WIDTH = 15;

        public enum BossType { ARMOURED_BOSS, SATELLITE_BOSS, ASSEMBLY_BOSS, RAY_BOSS, WEB_BOSS, FINAL_BOSS }
        public enum BossStyle { NONE, STANDARD, FINAL_PHASE_ONE, FINAL_PHASE_TWO}

        private static BossFactory theFactory;
        private Texture2D bossHealth;

        private BossType bossToCreate;
        private Boss currentBoss;
        private BossStyle bossIsActive;

        /// <summary>
        /// Created on first access; the constructor loads the pellet texture, so the content
        /// manager must be ready before this is first read.
        /// </summary>
        public static BossFactory TheFactory { get { 
                if (theFactory == null) theFactory = new BossFactory(); 
                return theFactory; 
        } }
        public BossStyle BossIsActive { get => bossIsActive; }

        public int Vital
        {
            get => currentBoss.Vitality;
            set
            {
                // Writes are ignored until a boss has been created, and again after Reset.
                if (currentBoss == null)
                        return;

                currentBoss.Vitality = value;
            }
        }

        private BossFactory()
        {
            this.currentBoss = null;

            /* Settings for bosses. */
            EnemyObject.EnemyParameters boss = new EnemyObject.EnemyParameters();
            boss.EnemyType = ObjectType.BOSS;
            boss.XPos = 0;

            bossHealth = GameObjectManager.contentManager.Load<Texture2D>("HudAssets\\health_pellet");
        }

        // Intended to be used externally of the game objects manager
        // to manage things based on Boss Maintainance.
        public void CreateBoss(BossType bossIndex)
        {
            bossToCreate = bossIndex;
            // Every type but the final boss runs in STANDARD style; the final boss starts in phase
            // one.
            bossIsActive = BossStyle.STANDARD;

            // Override Enum index
            if (bossToCreate == BossType.FINAL_BOSS)
                bossIsActive = BossStyle.FINAL_PHASE_ONE;

            SetBoss();
        }

        public void CreateRandomBoss()
        {
            Random rand = new Random();
            // Next(5) returns 0 to 4, which cast to ARMOURED_BOSS through WEB_BOSS.
            int rng = rand.Next(TOTAL_ACTUAL_BOSSES);

            BossType randomBoss = (BossType)rng;
            CreateBoss(randomBoss);
        }

        private void SetBoss()
        {
            /* Settings for bosses. */
            EnemyObject.EnemyParameters boss = new EnemyObject.EnemyParameters();
            boss.EnemyType = ObjectType.BOSS;

            switch (bossToCreate)
            {
                case BossType.SATELLITE_BOSS:
                    currentBoss = new SatelliteBoss(boss);
                    break;
                case BossType.ARMOURED_BOSS:
                    currentBoss = new ArmouredBoss(boss);
                    break;
                case BossType.ASSEMBLY_BOSS:
                    currentBoss = new AssembleBoss(boss);
                    break;
                case BossType.FINAL_BOSS:
                    currentBoss = new FinalBoss(boss);
                    break;
                case BossType.WEB_BOSS:
                    currentBoss = new WebBoss(boss);
                    break;
                case BossType.RAY_BOSS:
                    currentBoss = new RayBoss(boss);
                    break;
                default:
                    break;
            }

            // Spawn height is the top of the play bounds plus seven core radii; X comes from the
            // parameters, which are left at 0 here.
            currentBoss.Location = new Vector3(
                boss.XPos, GameObject.MaxBoundings.Top + 
                (Boss.CoreRadius * 7), 0 );
        }
        
        public void Reset()
        {
            // Setting NONE makes Update and Draw skip the boss, so the cleared reference is never
            // dereferenced there.
            this.bossIsActive = BossStyle.NONE;
            this.currentBoss = null;
        }

        public void Update(GameTime gameTime)
        {
            if (bossIsActive != BossStyle.NONE)
            {
                /* Update boss states */
                currentBoss.Update(gameTime);

                /* Respond to interactions */
                if (currentBoss.HandleCollision(GameObjectManager.PlayerShip))
                    GameObjectManager.TheRumbler.RequestRumble(
                        RumbleIntensity.LIGHT_PULSE, 250f);

                // Every live player laser is tested, but only contact with the player ship
                // triggers a rumble.
                for (int i = 0; i < PlayerLaser.TheLasers.Count; i++)
                    currentBoss.HandleCollision(PlayerLaser.TheLasers[i]);

                // Check the boss state for level completion
                if (bossToCreate == BossType.FINAL_BOSS)
                {
                    // The cast relies on SetBoss having built a FinalBoss for this type. DESTROYED
                    // keeps the phase-two style, so the encounter stays active until the FINISHED
                    // check below clears it.
                    switch (((FinalBoss)currentBoss).finalState)
                    {
                        case FinalBoss.FinalBossState.PHASE_ONE:
                            bossIsActive = BossStyle.FINAL_PHASE_ONE;
                            break;
                        case FinalBoss.FinalBossState.PHASE_TWO:
                            bossIsActive = BossStyle.FINAL_PHASE_TWO;
                            break;
                        case FinalBoss.FinalBossState.DESTROYED:
                            bossIsActive = BossStyle.FINAL_PHASE_TWO;
                            break;
                        default:
                            break;
                    }
                }

                // Handle when the level is over
                if (currentBoss.baseLineBehavior == Boss.BaselineBehavior.FINISHED)
                {
                    bossIsActive = BossStyle.NONE;
                }
            }
        }
       
        public void Draw(GameTime gameTime)
        {
            if (bossIsActive != BossStyle.NONE)
            {
                currentBoss.Draw(gameTime);

                if (currentBoss.baseLineBehavior
                    != Boss.BaselineBehavior.FINISHED)
                {
                    // A destroyed final boss returns here, which also skips the health bar below.
                    if ((currentBoss is FinalBoss
                        && ((FinalBoss)currentBoss).finalState
                        == FinalBoss.FinalBossState.DESTROYED))
                        return;

                    Boss.Draw(gameTime,
                        currentBoss.IsVulnerable,
                        currentBoss.World);
                }

                // Pellets are red normally; while the boss is vulnerable they are cornflower blue
                // with green zeroed.
                Color normalRed = Color.Red;
                if (currentBoss.IsVulnerable)
                {
                    normalRed = Color.CornflowerBlue;
                    normalRed.G = 0;
                }
                GameObjectManager.spriteBatch.Begin();
                for (int i = 0; i < currentBoss.Vitality; i++)
                {
                    // The blue channel ramps with pellet index: with TotalVitality 20, pellet 10
                    // gives 10/20 = 0.5 and B = 127, so the tint shifts from left to right.
                    float percent = (float)i / ((float)currentBoss.TotalVitality);
                    byte calculatedColor = (byte)(percent * 255);
                    normalRed.B = calculatedColor;

                    Viewport viewPort = GameObjectManager.graphicsDevice.Viewport;
                    Rectangle viewRec = viewPort.TitleSafeArea;

                    // The bar starts left of centre by half its full length: with TotalVitality 20
                    // the first pellet sits at Center.X − 150 and each next one 15 pixels right.
                    // The start stays fixed, so lost vitality removes pellets from the right.
                    Rectangle renderTarget = new Rectangle(
                        viewRec.Center.X - ( (currentBoss.TotalVitality / 2) * BOSS_HEALTH_WIDTH) + i * BOSS_HEALTH_WIDTH,
                        GameObjectManager.graphicsDevice.Viewport.TitleSafeArea.Top,
                        BOSS_HEALTH_WIDTH,
                        HeadsUpDisplay.PELLET_HEIGHT);

                    GameObjectManager.spriteBatch.Draw(
                        bossHealth,
                        renderTarget,
                        normalRed);
                }
                GameObjectManager.spriteBatch.End();
            }
        }
    }
}
