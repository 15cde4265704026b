/*
 * A special weapon that heals the player one vitality point at a time over roughly five seconds
 * and doubles the player's speed while it runs. PlayerObject calls Update each frame. Once the
 * heal count is reached, it clears SpecialActive and restores the saved speed, which ends the
 * special. It never affects enemies.
 */
using GameLibrary.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects
{
    public class Regenerator : ISpecialWeapon
    {
        static Vector3 initialParentSpeed = Vector3.Zero;
        static Vector3 initialParentReticleSpeed = Vector3.Zero;
        PlayerObject parent;

        int regenCap;
        float regenDelay;
        float regenElapsed;
        float regenTicker;
        int amountToRegen;
        int amountRegenerated;
        bool isTerminal;
        bool audioQueued;
        const float DURATION = 5000;
        const float regenSpeedScaler = 2.0f;

        public bool IsTerminal
        {
            get { return isTerminal; }
        }

        public int AmountToRegen
        {
            get { return amountToRegen; }
        }

        public int AmountRegenerated
        {
            get { return amountRegenerated; }
        }

        public Regenerator(PlayerObject theParent)
        {
            parent = theParent;
            // The heal amount is a third of total vitality plus one, so 30 total heals 11 points,
            // with one tick every 5000 / 11 ≈ 454.5 ms.
            amountToRegen = (int)(parent.TotalVitality / 3f) + 1;
            regenCap = (int)MathHelper.Clamp(regenCap, parent.Vitality + amountToRegen, parent.TotalVitality);
            regenDelay = DURATION / amountToRegen;

            initialParentSpeed = parent.Speed;
            initialParentReticleSpeed = parent.Target.Speed;
            parent.Speed *= regenSpeedScaler;
        }

        public void Draw(GameTime gameTime)
        {
        }

        public void Update(GameTime gameTime)
        {
            if (!audioQueued)
            {
                GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.SPECIAL_REGEN, GameObjectManager.Settings.SFXVolume);
                audioQueued = !audioQueued;
            }

            regenElapsed += gameTime.ElapsedGameTime.Milliseconds;
            regenTicker += gameTime.ElapsedGameTime.Milliseconds;

            if (regenTicker > regenDelay)
            {
                // ModifyVitality clamps at the maximum, so ticks at full health still count toward
                // completion.
                parent.ModifyVitality(1);
                amountRegenerated++;
                // Resetting to 0 drops the overshoot, so with 16 ms frames each tick takes 29
                // frames (464 ms), and 11 ticks take about 5.1 s.
                regenTicker = 0;
            }

            parent.SpecialActive = amountRegenerated < amountToRegen;
            if (!parent.SpecialActive)
                parent.Speed = initialParentSpeed;
        }

        public bool HandleCollisionOnEnemy(GameObject enemyObject)
        {
            return false;
        }

        public float PercentageComplete
        {
            // This is based on elapsed time, while completion is counted in ticks, so the value
            // can go past 1.
            get { return regenElapsed / DURATION; }
        }


    }


}
