/*
 * The player ship. Each frame, UpdateInput must hand in the new gamepad state before Update runs.
 * Update then plays out the death delay, updates any active special weapon and the HUD, and reads
 * input to fire lasers, switch or fire specials, move within the title-safe area and turn the
 * ship. Landed lasers fill a points meter, scaled by a static multiplier shared across all
 * instances; once the meter reaches maxWeaponEnergy, the left trigger spends it on the selected
 * special, which runs until it clears SpecialActive. The score from kills, the shot counts and the
 * accuracy are kept separately from the meter.
 */
using System;
using System.Collections.Generic;
using GameLibrary.Audio;
using GameLibrary.Rumble;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ascension.GameObjects
{
    public class PlayerObject : GameObject, IControllableObject
    {
        public enum ActiveWeapon { REGENERATE, DEATHBLOSSOM, MISSILEPOD, HYPERLASER };
        private ActiveWeapon currentWeapon;

        private byte totalWeapons = 4;
        internal float points;
        internal float firingEnergy;
        private int maxWeaponEnergy = 40;
        private float startingOffset = 0.75f;

        private int regenRate = 10;
        private int regenScale = 5;

        private bool specialActive;
        private bool specialHasPriority;
        private bool dying;
        private HeadsUpDisplay hud;
        private Reticle target = new Reticle();
        internal ISpecialWeapon specialWeapon;

        internal PlayerIndex player;
        private Turret turret;

        /// <summary>
        /// These are the combo steps: each point-earning hit moves up one step and the top step
        /// stays at 10, and PlayerLaser resets to the first step when a laser leaves the play area.
        /// From an empty meter, seven hits without a reset fill it: 1+2+4+6+10+10+10 = 43, which is
        /// clamped to 40.
        /// </summary>
        private static int[] multiplierValues = { 1, 2, 4, 6, 10 };
        private static int currentMultiplierIndex = 0;
        private static int multiplier = multiplierValues[currentMultiplierIndex];

        private float deathClock;
        private float shotClock;
        private float regenClock;
        private float specialClock;

        private float deathDelay = 1250;
        private float shotDelay = 400;
        private float regenDelay = 250;
        private float specialDelay = 2000;

        public ActiveWeapon CurrentWeapon { get { return currentWeapon; } }
        public float Points
        {
            get { return points; }
            private set { }
        }
        public float MaxWeaponEnergy
        {
            get { return maxWeaponEnergy; }
        }
        public int Multiplier
        {
            get { return multiplier; }
            private set { }
        }
        public bool IsAlive
        {
            get { return isAlive; }
            set { isAlive = value; }
        }
        public Reticle Target { get { return target; } set { target = value; } }
        internal Turret Cannon { get { return turret; } set { } }
        public bool SpecialActive { get { return specialActive; } set { specialActive = value; } }
        public bool SpecialHasPriority { get { return specialHasPriority; } set { specialHasPriority = value; } }
        public HeadsUpDisplay HUD { get { return hud; } }

        private static Model shipModel;

        int totalShotsFired;
        int totalLandedShots;
        /// <summary>
        /// Uses the standard percent format, so 6 landed of 8 fired gives 0.75, shown as a
        /// percentage with two decimals.
        /// </summary>
        public string AccuracyPercentage { get { return Accuracy.ToString("p"); } }
        public float Accuracy
        {
            get
            {
                float accuracy = 0;
                // When no shots have been fired, accuracy stays 0 instead of dividing by zero.
                if (totalShotsFired != 0)
                    accuracy = totalLandedShots / (totalShotsFired * 1f);
                return accuracy;
            }
        }

        private static Dictionary<EnemyObject.Toughness, int> pointValues = new Dictionary<EnemyObject.Toughness, int>();
        int score;

        public int FlatScore { get { return score; } }
        /// <summary>
        /// The cast truncates, so a score of 205 at 0.75 accuracy gives 153.
        /// </summary>
        public int ScoreAsPercentageOfAccuracy { get { return (int)(score * Accuracy); } }

        bool isAlive = true;

        public PlayerObject(PlayerIndex activePlayer) :
            base(GameObjectSettings.ObjectParameters[ObjectType.PLAYER])
        {
            // Starts at 30 of the 40 maximum.
            firingEnergy = maxWeaponEnergy * 0.75f;
            player = activePlayer;
            turret = new Turret(this);
            
            points = 0;

            // Height / 2 is integer division before the 0.75 scale is applied, so a 600-unit
            // height puts the ship at Y = 225.
            location.Y = GameObject.titleSafeBoundings.Height / 2 * startingOffset;
            location.X = 0;

            hud = new HeadsUpDisplay(GameObjectManager.contentManager, GameObjectManager.graphicsDevice, this);

            // The table is static and every constructor rebuilds it; clearing it first keeps the
            // repeated Add calls from throwing on duplicate keys.
            pointValues.Clear();
            pointValues.Add(EnemyObject.Toughness.WEAK, 5);
            pointValues.Add(EnemyObject.Toughness.REGULAR, 10);
            pointValues.Add(EnemyObject.Toughness.STRONG, 15);
            pointValues.Add(EnemyObject.Toughness.BOSS, 75);
            pointValues.Add(EnemyObject.Toughness.SPECIAL, 5);
        }

        internal void ResetToDefaults()
        {
        }

        public override void Update(GameTime gameTime)
        {
            //handles death states
            dying = vitality <= 0;
            // While dying, an explosion is spawned on every update, sized by deathClock / 20 so it
            // grows over time (50 at 1000 ms). The early return blocks input until deathDelay
            // passes. After that, isAlive turns false, and every later update still spawns an
            // explosion but then stops at the isAlive check.
            if (dying)
            {
                ExplosionHandler.CreateNewExplosion(location, deathClock / 20f);

                deathClock += gameTime.ElapsedGameTime.Milliseconds;
                if (deathClock > deathDelay)
                {
                    isAlive = false;
                }

                else
                    return;
            }

            if (!isAlive)
                return;

            //If we're firing a special, do an update for the special weapon
            if (specialActive)
            {
                specialWeapon.Update(gameTime);
            }
            hud.Update(gameTime);

            // With a priority special running, the ship skips input, movement and turning, while
            // the special and the HUD above still update. The special's Update can clear
            // SpecialActive, so the ship is released in the same frame the special finishes.
            if (specialActive && specialHasPriority)
                return;

            //processes input for movement, firing, etc.
            ProcessInput(gameTime);

            //handles movment of the ship around the screen
            UpdateLocation();


            UpdateRotation();

            target.Update(gameTime);
            turret.Update(gameTime);

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            GameObjectManager.DrawUninstancedModel(World, shipModel, true);
            GameObjectManager.DrawUninstancedModel(turret.World, Turret.TurretModel, true);
            hud.Draw();

            if (specialActive)
                specialWeapon.Draw(gameTime);
        }

        private void ProcessInput(GameTime gameTime)
        {
            shotClock += gameTime.ElapsedGameTime.Milliseconds;
            // Clamping keeps the clock from banking time, so after a pause the trigger fires at
            // most one laser every 400 ms.
            shotClock = MathHelper.Clamp(shotClock, 0, shotDelay);
            bool shouldFire = shotClock >= shotDelay;

            // Comparing with the previous frame means a held shoulder button switches weapons only
            // once per press.
            if (CurrentState.Buttons.LeftShoulder == ButtonState.Pressed &&
                PreviousState.Buttons.LeftShoulder == ButtonState.Released)
                CycleSpecialWeapon(-1);
            if (CurrentState.Buttons.RightShoulder == ButtonState.Pressed &&
                PreviousState.Buttons.RightShoulder == ButtonState.Released)
                CycleSpecialWeapon(1);
            if (CurrentState.Triggers.Right > 0)
            {
                if (shouldFire)
                {
                    FireBasicLaser();
                    shotClock = 0;
                }
            }

            // Runs on every frame the left trigger is held; FireSpecialWeapon itself refuses until
            // the meter is full and no special is running.
            if (CurrentState.Triggers.Left > 0)
            {
                FireSpecialWeapon();
                specialClock = 0;
            }
        }

        private void FireBasicLaser()
        {
            totalShotsFired++;
            PlayerLaser.AddNew(this, location, target.Location);
        }

        private void CycleSpecialWeapon(int direction)
        {
            currentWeapon += direction;

            // Wraps the enum both ways: HYPERLASER + 1 becomes REGENERATE, and REGENERATE - 1
            // becomes HYPERLASER.
            if ((int)currentWeapon >= totalWeapons)
                currentWeapon = ActiveWeapon.REGENERATE;

            if ((int)currentWeapon < 0)
                currentWeapon = (ActiveWeapon)(totalWeapons - 1);
        }

        private void FireSpecialWeapon()
        {
            // points doubles as the special meter and must reach the 40 cap before any special
            // fires.
            if (points < maxWeaponEnergy)
                return;

            if (specialActive)
                return;

            switch (currentWeapon)
            {
                default:
                    break;
                case ActiveWeapon.REGENERATE:
                    ActivateRegenerate();
                    break;
                case ActiveWeapon.DEATHBLOSSOM:
                    ActivateDeathBlossom();
                    break;
                case ActiveWeapon.MISSILEPOD:
                    ActivateDestructionField();
                    break;
                case ActiveWeapon.HYPERLASER:
                    ActivateHyperLaser();
                    break;
            }

            // Firing empties the meter and starts a rumble. ActivateSpecial below does neither,
            // and it also skips the meter check.
            points = 0;
            specialActive = true;
            GameObjectManager.TheRumbler.RequestRumble(RumbleHandler.RumbleIntensity.HIGH, 1000);
        }

        public void ActivateSpecial(ActiveWeapon activeWeapon)
        {
            if (specialActive)
                return;

            switch (activeWeapon)
            {
                default:
                    break;
                case ActiveWeapon.REGENERATE:
                    ActivateRegenerate();
                    break;
                case ActiveWeapon.DEATHBLOSSOM:
                    ActivateDeathBlossom();
                    break;
                case ActiveWeapon.MISSILEPOD:
                    ActivateDestructionField();
                    break;
                case ActiveWeapon.HYPERLASER:
                    ActivateHyperLaser();
                    break;
            }
            specialActive = true;
        }

        private void ActivateHyperLaser()
        {
            specialWeapon = new HyperLaser(GameObjectManager.graphicsDevice);
        }

        private void ActivateDestructionField()
        {
            specialWeapon = new DestructionField(this, location, target.Location);
        }

        private void ActivateDeathBlossom()
        {
            specialWeapon = new DeathBlossom(this);
        }

        private void ActivateRegenerate()
        {
            specialWeapon = new Regenerator(this);
        }

        public void AwardPoints(bool shouldAwardPoints, bool isWorthPoints)
        {
            totalLandedShots++;
            if (shouldAwardPoints)
            {
                // Every call counts as a landed shot for accuracy. The meter and multiplier
                // advance only for a laser that is still worth points while no special is active.
                if (isWorthPoints && !specialActive)
                {
                    // The compound assignment adds the multiplier before clamping, so the result
                    // is capped at maxWeaponEnergy.
                    points = MathHelper.Clamp(points += multiplier, 0, maxWeaponEnergy);
                    IncrementMultiplier();
                }
            }
        }

        public static void IncrementMultiplier()
        {
            if (currentMultiplierIndex < multiplierValues.Length - 1)
                currentMultiplierIndex++;

            multiplier = multiplierValues[currentMultiplierIndex];
        }

        public static void ResetMultiplier()
        {
            currentMultiplierIndex = 0;
            multiplier = multiplierValues[currentMultiplierIndex];
        }

        internal void AwardScore(EnemyObject.Toughness toughness)
        {
            score += pointValues[toughness];
        }

        public void UpdateLocation()
        {
            
            // Stick values are scaled component-wise by speed, and Z stays 0, so the ship never
            // moves in depth.
            Vector3 movement = new Vector3(CurrentState.ThumbSticks.Left, 0);
            movement = Vector3.Multiply(movement, speed);

            Vector3 newLocation = Vector3.Add(location, movement);

            // Each axis is rejected on its own, so pushing diagonally into an edge still slides
            // the ship along it.
            if (!GameObject.IsWithinBoundaries(newLocation.X, titleSafeBoundings.Left, titleSafeBoundings.Right))
                newLocation.X = location.X;


            if (!GameObject.IsWithinBoundaries(newLocation.Y, titleSafeBoundings.Bottom, titleSafeBoundings.Top))
                newLocation.Y = location.Y;

            location = newLocation;
        }

        private void UpdateRotation()
        {
            // With the stick centred, the last heading is kept instead of snapping to atan2(0, 0).
            if (CurrentState.ThumbSticks.Left.Y == 0 && CurrentState.ThumbSticks.Left.X == 0)
                return;

            if (!(CurrentState.ThumbSticks.Equals(PreviousState.ThumbSticks)))
            {
                // Adds the current and previous stick vectors to smooth the heading, then adds a
                // quarter turn. For example, current (0, 1) and previous (1, 0) give atan2(1, 1) =
                // π/4, so orientation.Z = 3π/4.
                orientation.Z = (float)Math.Atan2(CurrentState.ThumbSticks.Left.Y + PreviousState.ThumbSticks.Left.Y, CurrentState.ThumbSticks.Left.X + PreviousState.ThumbSticks.Left.X);
                orientation.Z += MathHelper.PiOver2;
            }
        }

        public void UpdateInput(GamePadState newState)
        {
            // Shifting the old state before storing the new one gives the one-frame history that
            // the button edge checks and rotation smoothing rely on, so this must be called once
            // per frame.
            PreviousState = CurrentState;
            CurrentState = newState;
            target.UpdateInput(newState);
        }

        public GamePadState CurrentState { get; set; }
        public GamePadState PreviousState { get; set; }

        internal static void LoadModels(Model player, Model turret)
        {
            shipModel = player;
            Turret.TurretModel = turret;
        }

        internal void ModifyVitality(int adjustmentValue)
        {
            if (adjustmentValue == 0)
                return;

            else if (adjustmentValue < 0)
            {
                // Damage larger than the remaining vitality sets vitality to 0 instead of letting
                // it go negative.
                if (Math.Abs(adjustmentValue) > vitality)
                    vitality = 0;
                else
                    vitality -= Math.Abs(adjustmentValue);
            }

            else
            {
                // Healing stops at totalVitality: with 10 total and 8 current, +5 is cut back to
                // 10, while +1 gives 9.
                byte differenceVitality = (byte)(totalVitality - vitality);
                if (adjustmentValue > differenceVitality)
                    vitality = totalVitality;
                else
                    vitality += adjustmentValue;
            }


        }

    }
}
