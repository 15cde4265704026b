/*
 * Runs a two-phase boss fight by handing work to an inner ray boss and then an inner web boss.
 * Each update copies the active inner boss's world matrix, vulnerability and vitality into this
 * object's own fields, so outside code sees a single enemy. Phase one ends when the ray boss's
 * vitality reaches zero, which creates the web boss at the same spot. Phase two ends once the web
 * boss is at zero vitality and all its beams are gone, which triggers an explosion. Collision and
 * drawing go to whichever inner boss matches the state, and after destruction a one-second timer
 * marks the boss finished.
 */
using Microsoft.Xna.Framework;


namespace Ascension.GameObjects.Enemies.Boss
{
    class FinalBoss : Boss
    {
        /// <summary>
        /// finalState is never assigned in the constructor, so it starts at the enum's default,
        /// PHASE_ONE.
        /// </summary>
        internal enum FinalBossState
        {
            PHASE_ONE,
            PHASE_TWO,
            DESTROYED
        }

        #region Properties
        RayBoss rayBoss;
        /// <summary>
        /// webBoss stays null until phase two begins in Update, so only PHASE_TWO branches may
        /// touch it.
        /// </summary>
        WebBoss webBoss;

        internal FinalBossState finalState;

        /// <summary>
        /// Milliseconds accumulated while DESTROYED, checked against destructionDelay.
        /// </summary>
        int destructionTicker;
        const int destructionDelay = 1000;
        #endregion

        public FinalBoss(EnemyParameters theParams) : base(theParams)
        {
            // Only the first-phase boss is built up front; the web boss is created at the phase
            // switch.
            rayBoss = new RayBoss(theParams);
        }

        public override void Update(GameTime gameTime)
        {
            switch (finalState)
            {
                case FinalBossState.PHASE_ONE:
                    // The switch is checked before rayBoss.Update, so on the switching frame the
                    // ray boss still updates once and its stats are copied; the web boss takes
                    // over on the next frame.
                    if (rayBoss.Vitality <= 0)
                    {
                        finalState = FinalBossState.PHASE_TWO;
                        // The web boss gets fresh parameters with only EnemyType set, not the
                        // parameters this boss was built with.
                        EnemyParameters theParams = new EnemyParameters()
                        {
                            EnemyType = ObjectType.BOSS
                        };                       
                        webBoss = new WebBoss(theParams);
                        // The web boss starts where the ray boss was defeated, so phase two
                        // begins in place.
                        webBoss.Location = rayBoss.Location;
                        webBoss.baseLineBehavior = BaselineBehavior.SWITCHING;
                    }
                    rayBoss.Update(gameTime);
                    // Mirroring the inner boss lets code reading this object's World, IsVulnerable
                    // and Vitality follow the active phase.
                    world = rayBoss.World;
                    isVulnerable = rayBoss.IsVulnerable;
                    vitality = rayBoss.Vitality;
                    totalVitality = rayBoss.TotalVitality;
                    break;
                case FinalBossState.PHASE_TWO:
                    // The && means BeamDisposalComplete runs only after the web boss is defeated;
                    // it removes beams one at a time, so this test is polled each frame until the
                    // list is empty.
                    if (webBoss.Vitality <= 0 && webBoss.BeamDisposalComplete(gameTime))
                    {
                        finalState = FinalBossState.DESTROYED;
                        // The explosion is created only once, on the frame that enters DESTROYED.
                        RunExplosionSequence(gameTime);
                    }

                    webBoss.Update(gameTime);
                    world = webBoss.World;
                    isVulnerable = webBoss.IsVulnerable;
                    vitality = webBoss.Vitality;
                    totalVitality = webBoss.TotalVitality;
                    break;

                case FinalBossState.DESTROYED:
                    // With 16 ms frames the ticker passes 1000 on the 63rd frame (1008 ms), then
                    // the boss is marked FINISHED.
                    destructionTicker += gameTime.ElapsedGameTime.Milliseconds;
                    if (destructionTicker > destructionDelay)
                    {
                        baseLineBehavior = BaselineBehavior.FINISHED;
                        destructionTicker = 0;
                    }
                    // Vitality is held at zero for the whole destroyed state.
                    vitality = 0;
                    break;
            }
        }

        private void RunExplosionSequence(GameTime gameTime)
        {
            ExplosionHandler.CreateNewExplosion(webBoss.Location, 160f);
        }

        public override bool HandleCollision(GameObject collidingObject)
        {
            bool result = false;
            switch (finalState)
            {
                case FinalBossState.PHASE_ONE:
                    result = rayBoss.HandleCollision(collidingObject);
                    break;
                case FinalBossState.PHASE_TWO:
                    // A defeated web boss takes no hits while its beams are still being removed.
                    if (webBoss.Vitality > 0)
                    {
                        result = webBoss.HandleCollision(collidingObject);
                    }
                    break;
                case FinalBossState.DESTROYED:
                    break;
            }
            return result;
        }

        public override void Draw(GameTime gameTime)
        {
            switch (finalState)
            {
                case FinalBossState.PHASE_ONE:
                    rayBoss.Draw(gameTime);
                    break;
                case FinalBossState.PHASE_TWO:
                    webBoss.Draw(gameTime);
                    break;
                case FinalBossState.DESTROYED:
                    break;
            }   
        }
    }
}
