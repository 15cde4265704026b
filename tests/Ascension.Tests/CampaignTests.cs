/*
 * Drives the whole game through menus, waves, bosses, death and pause with GameScript, a chain of
 * waits, presses and actions that ends in Run. Between the steps, the tests assert on the game's
 * static managers. Campaign brings every test to a running level 1. WavesCleared and BossDefeated
 * are polled conditions that also force state each time they are checked: they kill enemies and
 * top up the ship. Several tests also build objects by hand and step them with the fixed Frame
 * time inside a Do action. Tests run one at a time, because the assembly disables test
 * parallelisation.
 */
using System.Collections.Generic;
using System.Linq;
using Ascension.GameObjects;
using Ascension.GameObjects.Enemies.Boss;
using Ascension.Levels;
using Ascension.GameObjects.Enemies;
using Ascension.MenuSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Progress = Ascension.MainGame.MainGame.GameProgress;
using Status = Ascension.GameManager.GameManager.GameStatus;

namespace Ascension.Tests
{
    public class CampaignTests
    {
        /// <summary>
        /// Frames let pass on the level-complete and win screens before A is pressed.
        /// </summary>
        const int FADE_FRAMES = 260;

        /// <summary>
        /// Play Game, Normal, until level 1 is running.
        /// </summary>
        static GameScript Campaign(bool fullVersion = false)
        {
            // fullVersion goes to GameScript.Start; only the full-run test passes true.
            GameScript script = GameScript.Start(fullVersion);
            // Level 1 counts as running only once the manager status is GAME and the level state
            // is STANDARD.
            return script.ToMainMenu().Choose("Play Game").Choose("Normal")
                .Until("level 1", () => Ascension.GameManager.GameManager.Status == Status.GAME && script.Levels.LevelStatus == LevelManager.LevelState.STANDARD);
        }

        /// <summary>
        /// Destroys every enemy of the waves as it comes (the ship kept whole meanwhile); holds once
        /// the level's boss is there.
        /// </summary>
        static bool WavesCleared()
        {
            // Until checks this repeatedly. Refilling the ship on each check keeps collisions with
            // incoming waves from ending the run.
            GameObjectManager.PlayerShip.Vitality = GameObjectManager.PlayerShip.TotalVitality;
            // Zeroing vitality on each check also kills enemies that spawned since the last check.
            foreach (EnemyObject enemy in GameObjectManager.EnemyObjects)
                enemy.Vitality = 0;
            // True as soon as the factory reports any boss style, which ends the wait.
            return BossFactory.TheFactory.BossIsActive != BossFactory.BossStyle.NONE;
        }

        /// <summary>
        /// Takes the fighting boss (or the final boss's current part) down to no health, noting
        /// each boss seen, the ship kept whole; holds once the factory has no boss left.
        /// </summary>
        static bool BossDefeated(List<string> seen)
        {
            GameObjectManager.PlayerShip.Vitality = GameObjectManager.PlayerShip.TotalVitality;
            // Checked first, so the call after the boss has gone returns true before currentBoss
            // is read.
            if (BossFactory.TheFactory.BossIsActive == BossFactory.BossStyle.NONE) return true;
            // currentBoss is private, so GameScript.Field reads it by reflection.
            Boss boss = GameScript.Field<Boss>(BossFactory.TheFactory, "currentBoss");
            // The final boss is fought part by part: rayBoss while in PHASE_ONE and webBoss after
            // that. This way each part is hit and recorded.
            if (boss is FinalBoss final)
                boss = GameScript.Field<Boss>(final, final.finalState == FinalBoss.FinalBossState.PHASE_ONE ? "rayBoss" : "webBoss");
            // A name is added only when it differs from the last entry, so each boss is recorded
            // once across many checks; a level 1 run yields just ArmouredBoss.
            if (seen.LastOrDefault() != boss.GetType().Name) seen.Add(boss.GetType().Name);
            // Only a boss in its STANDARD baseline behaviour is hit; a boss in any other behaviour
            // is left for a later check.
            if (boss.baseLineBehavior == Boss.BaselineBehavior.STANDARD && boss.Vitality > 0) boss.Vitality = 0;
            // The wait ends only on a later call that finds no active boss.
            return false;
        }

        [Fact]
        public void A_laser_destroys_an_enemy()
        {
            GameScript.Isolated(() =>
            {
                EnemyObject target = null;
                Campaign()
                    .Until("a glider", () => GameObjectManager.EnemyObjects.Count > 0)
                    .Do(() =>
                    {
                        // Takes the enemy with the smallest absolute X. From here on the right
                        // trigger stays fully down for the rest of the test.
                        target = GameObjectManager.EnemyObjects.OrderBy(e => System.Math.Abs(e.Location.X)).First();
                        GameScript.Current.Pad.RightTrigger = 1;
                    })
                    .Until("the glider above the ship shot down", () => target.Vitality <= 0 && GameObjectManager.PlayerShip.FlatScore > 0)
                    .Run();
                // A nonzero accuracy shows that a shot was counted as a hit.
                Assert.True(GameObjectManager.PlayerShip.Accuracy > 0);
                // The glider died well above the ship, so it was brought down at range and not on
                // contact.
                Assert.True(target.Location.Y > GameObjectManager.PlayerShip.Location.Y + 100);
            });
        }

        [Fact]
        public void Shoulders_pick_the_special_weapon_and_the_left_trigger_fires_it_with_full_energy()
        {
            GameScript.Isolated(() =>
            {
                PlayerObject ship = null;
                GameScript script = Campaign();
                // The three shoulder presses must end on DEATHBLOSSOM. The first left trigger,
                // with the ship's starting energy, must leave the special inactive. Setting points
                // to MaxWeaponEnergy lets the second press fire it, and that shot is expected to
                // spend every point and start the rumble.
                script.Do(() => ship = GameObjectManager.PlayerShip)
                    .Press(Buttons.RightShoulder).Press(Buttons.RightShoulder).Press(Buttons.LeftShoulder)
                    .Until("death blossom picked", () => ship.CurrentWeapon == PlayerObject.ActiveWeapon.DEATHBLOSSOM)
                    .Press(Buttons.LeftTrigger)
                    .Until("not without energy", () => !ship.SpecialActive)
                    .Do(() => ship.points = ship.MaxWeaponEnergy)
                    .Press(Buttons.LeftTrigger)
                    .Until("death blossom fired", () => ship.SpecialActive && ship.specialWeapon is DeathBlossom && ship.Points == 0
                        && GameObjectManager.TheRumbler.IsRumbling)
                    .Run();
            });
        }

        [Fact]
        public void An_enemy_that_rams_the_ship_hurts_it_and_one_that_leaves_the_field_is_dropped()
        {
            GameScript.Isolated(() =>
            {
                EnemyObject rammer = null, leaver = null;
                Campaign()
                    .Until("two enemies", () => GameObjectManager.EnemyObjects.Count >= 2)
                    .Do(() =>
                    {
                        rammer = GameObjectManager.EnemyObjects[0];
                        leaver = GameObjectManager.EnemyObjects[1];
                        // Placing the rammer on the ship forces a collision.
                        rammer.Location = GameObjectManager.PlayerShip.Location;
                        // Y = -5000 is far below the field, so the leaver is dropped for leaving
                        // it.
                        leaver.Location = new Microsoft.Xna.Framework.Vector3(0, -5000, 0);
                    })
                    .Until("both gone", () => !GameObjectManager.EnemyObjects.Contains(rammer) && !GameObjectManager.EnemyObjects.Contains(leaver))
                    .Run();
                // The ship lost at least the rammer's collision damage.
                Assert.True(GameObjectManager.PlayerShip.Vitality <= GameObjectManager.PlayerShip.TotalVitality - rammer.CollisionDamage);
                // The leaver still has vitality, so it was removed for leaving the field and not
                // for being destroyed.
                Assert.True(leaver.Vitality > 0);
            });
        }

        [Fact]
        public void Level_end_offers_the_purchase_prompt_in_trial()
        {
            GameScript.Isolated(() =>
            {
                var seen = new List<string>();
                GameScript script = Campaign();
                // Trial run: after the first level's boss, pressing A on the results screen leads
                // to the purchase prompt, and pressing B there returns to the title.
                script.Until("boss after the last wave", WavesCleared)
                    .Until("boss defeated", () => BossDefeated(seen))
                    .Until("level complete", () => script.MainGame.Progress == Progress.LEVELCOMPLETED)
                    .Frames(FADE_FRAMES).Press(Buttons.A)
                    .Until("purchase prompt", () => script.MainGame.Progress == Progress.MIDGAMEPURCHASE)
                    .Press(Buttons.B).Until("title screen", GameScript.AtTheTitle)
                    .Run();
                // Only the first level's boss is fought before the prompt.
                Assert.Equal(new[] { "ArmouredBoss" }, seen);
            });
        }

        [Fact]
        public void Full_version_plays_every_level_and_boss_to_the_win_screen()
        {
            GameScript.Isolated(() =>
            {
                var seen = new List<string>();
                GameScript script = Campaign(fullVersion: true);
                // Four levels, each ending in waves, a boss and a results screen.
                for (int level = 0; level < 4; level++)
                {
                    // A fresh local on each pass, so each queued lambda compares against its own
                    // level number. The for loop's variable is shared, and a lambda that captured
                    // it would see its last value, 4.
                    int next = level + 1;
                    script.Until("boss after the last wave", WavesCleared)
                        .Until("boss defeated", () => BossDefeated(seen))
                        .Until("level complete", () => script.MainGame.Progress == Progress.LEVELCOMPLETED)
                        .Frames(FADE_FRAMES).Press(Buttons.A);
                    // After the fourth level, A leads to the win screen instead, so no next-level
                    // wait is queued.
                    if (next < 4)
                        script.Until("next level", () => script.Levels.CurrentLevel == next && script.MainGame.Progress == Progress.STANDARD);
                }
                script.Until("you win", () => script.MainGame.Progress == Progress.GAMECOMPLETED)
                    .Frames(FADE_FRAMES).Press(Buttons.A).Until("title screen", GameScript.AtTheTitle)
                    .Run();
                // Five names for four levels, because BossDefeated records the final boss's two
                // parts, RayBoss and WebBoss, separately.
                Assert.Equal(new[] { "ArmouredBoss", "SatelliteBoss", "AssembleBoss", "RayBoss", "WebBoss" }, seen);
            });
        }

        /// <summary>
        /// A fixed 16 ms step for updating objects directly, outside the game's own loop.
        /// </summary>
        static readonly Microsoft.Xna.Framework.GameTime Frame =
            new Microsoft.Xna.Framework.GameTime(System.TimeSpan.Zero, System.TimeSpan.FromMilliseconds(16));

        /// <summary>
        /// Shared spawn parameters with EnemyType BOSS, used for bosses built by hand.
        /// </summary>
        static readonly EnemyObject.EnemyParameters BossSpawn = new EnemyObject.EnemyParameters { EnemyType = ObjectType.BOSS };

        [Fact]
        public void Bosses_keep_their_rules_in_play()
        {
            GameScript.Isolated(() =>
            {
                // Everything runs inside one Do while level 1 is live, so the managers and the
                // ship exist.
                Campaign().Do(() =>
                {
                    PlayerObject ship = GameObjectManager.PlayerShip;

                    // A boss whose last hit took it below zero is defeated: the ship no longer hurts it or itself on it.
                    var defeated = new Boss(BossSpawn) { Vitality = -1, Location = ship.Location };
                    // One Update runs with vitality below zero before the collision is tested.
                    defeated.Update(Frame);
                    int vitality = ship.Vitality;
                    Assert.False(defeated.HandleCollision(ship));
                    Assert.Equal(vitality, ship.Vitality);

                    // The final boss's second part starts where its first part was defeated.
                    var final = new FinalBoss(BossSpawn);
                    var ray = GameScript.Field<RayBoss>(final, "rayBoss");
                    ray.Location = new Vector3(200, -100, 0);
                    ray.Vitality = 0;
                    // With the ray part at zero vitality, one Update of the final boss switches to
                    // the web part.
                    final.Update(Frame);
                    Assert.Equal(new Vector3(200, -100, 0), GameScript.Field<WebBoss>(final, "webBoss").Location);

                    // A beam aimed from a point runs from it, away from the angle, with its edges across it.
                    Beam.UsedAngles.Clear();
                    // UsedAngles is static and was cleared first, so angles from earlier beams do
                    // not carry over.
                    var from = new Vector3(100, 50, 0);
                    var beam = new Beam(from, 30, 0);
                    // Here 30 is taken as 30 degrees: away is the unit vector opposite π/6, about
                    // (-0.866, -0.5, 0).
                    var away = -new Vector3((float)System.Math.Cos(MathHelper.Pi / 6), (float)System.Math.Sin(MathHelper.Pi / 6), 0);
                    // The beam must stop one screen width from its start along away, within half a
                    // unit.
                    Assert.True(Vector3.Distance(from + away * GameObject.AbsoluteScreenBoundings.Width, beam.StoppingPoint) < 0.5f);
                    Vector3 edge = GameScript.Field<VertexPositionColor[]>(beam, "RenderBolt")[0].Position - from;
                    // A dot product near zero means the first vertex lies across the beam's
                    // direction.
                    Assert.True(System.Math.Abs(Vector3.Dot(edge, away)) < 0.01f);

                    // A satellite boss whose ring has been shot away holds its fire.
                    var satellites = new SatelliteBoss(BossSpawn) { baseLineBehavior = Boss.BaselineBehavior.STANDARD };
                    satellites.MySatellites.ForEach(satellite => satellite.IsBeingUsed = false);
                    // No assertion follows; these 60 frames pass if the boss updates without
                    // throwing while none of its satellites is in use.
                    for (int i = 0; i < 60; i++)
                        satellites.Update(Frame);

                    // The assembly boss's next scatter can still move its core, though the last one left its slot marked.
                    var assembly = new AssembleBoss(BossSpawn);
                    var grid = GameScript.Field<List<List<BossArmour>>>(assembly, "armourStructure");
                    // The centre tile is marked complete before FetchNextOverallState runs. Every
                    // other tile is marked afterwards, so all tiles end up complete.
                    grid[2][2].MovementCycleComplete = true;
                    GameScript.Call(assembly, "FetchNextOverallState");
                    grid.ForEach(line => line.ForEach(tile => tile.MovementCycleComplete |= tile != grid[2][2]));
                    // pick holds the method's by-reference arguments. Reflection copies the values
                    // the method writes back into this array, so pick[0] reads the flag it set.
                    var pick = new object[] { false, 0, 0 };
                    Assert.NotNull(GameScript.Call(assembly, "FetchNextArmourPieceToMove", pick));
                    Assert.True((bool)pick[0]);
                }).Run();
            });
        }

        [Fact]
        public void The_ship_its_weapons_and_the_enemies_keep_their_rules_in_play()
        {
            GameScript.Isolated(() =>
            {
                GameScript script = Campaign();
                // Ten frames with the stick straight up, then ten straight right; the stick is
                // released afterwards.
                script.Do(() => script.Pad.LeftStick = Vector2.UnitY).Frames(10)
                    .Do(() => script.Pad.LeftStick = Vector2.UnitX).Frames(10)
                    .Do(() =>
                    {
                        PlayerObject ship = GameObjectManager.PlayerShip;
                        script.Pad.LeftStick = Vector2.Zero;

                        // The heading follows the stick from straight up to straight right, halfway on the first frame.
                        Assert.Equal(3 * MathHelper.PiOver4, ship.Orientation.Z, 3);

                        // The hyper laser charges for a while before it fires.
                        var laser = new HyperLaser(GameObjectManager.graphicsDevice);
                        laser.Update(Frame);
                        // Two 16 ms updates must still leave the laser in its charging state.
                        laser.Update(Frame);
                        Assert.Equal("CHARGING", GameScript.Field<object>(laser, "theState").ToString());

                        // A tank that escapes below the field in hard mode is dropped, with no rushers or points.
                        GameObjectManager.IsHardMode = true;
                        // The tank is built while hard mode is on, and the flag is restored
                        // straight after.
                        var tank = new Tank(new EnemyObject.EnemyParameters { EnemyType = ObjectType.TANK });
                        GameObjectManager.IsHardMode = false;
                        // One unit below MaxBoundings.Bottom, so two updates see the tank outside
                        // the field.
                        tank.Location = new Vector3(0, GameObject.MaxBoundings.Bottom - 1, 0);
                        // Snapshots that prove the tank's removal gives no points and adds no
                        // enemies.
                        int score = ship.FlatScore, enemies = GameObjectManager.EnemyObjects.Count;
                        tank.Update(Frame);
                        tank.Update(Frame);
                        Assert.False(tank.IsBeingUsed);
                        Assert.Equal(score, ship.FlatScore);
                        Assert.Equal(enemies, GameObjectManager.EnemyObjects.Count);

                        // Destroying every enemy passes over a boss in the list and reaches those after it.
                        var glider = new Glider(new EnemyObject.EnemyParameters { EnemyType = ObjectType.GLIDER });
                        // A boss at the front and the glider at the end: the glider's vitality
                        // shows whether DestroyAllEnemies went past the boss.
                        GameObjectManager.EnemyObjects.Insert(0, new Boss(BossSpawn));
                        GameObjectManager.EnemyObjects.Add(glider);
                        GameObjectManager.DestroyAllEnemies();
                        // Removes the inserted boss again, so it does not stay in the live list.
                        GameObjectManager.EnemyObjects.RemoveAt(0);
                        Assert.Equal(0, glider.Vitality);
                    }).Run();
            });
        }

        [Fact]
        public void Death_offers_a_continue_then_game_over()
        {
            GameScript.Isolated(() =>
            {
                GameScript script = Campaign();
                int count = 0;
                // The first death is continued with A, which restarts the level. The second death
                // records continueTime, so B's effect on it can be measured.
                script.Do(() => GameObjectManager.PlayerShip.Vitality = 0)
                    .Until("continue?", () => script.MainGame.Progress == Progress.PLAYERISDEAD)
                    .Press(Buttons.A)
                    .Until("level restarted", () => script.MainGame.Progress == Progress.STANDARD && GameObjectManager.PlayerShip.IsAlive)
                    .Do(() => GameObjectManager.PlayerShip.Vitality = 0)
                    .Until("continue? again", () => script.MainGame.Progress == Progress.PLAYERISDEAD)
                    .Do(() => count = GameScript.Field<int>(script.MainGame, "continueTime"))
                    .Press(Buttons.B)
                    .Until("B counts down", () => GameScript.Field<int>(script.MainGame, "continueTime") < count)
                    .Do(() =>
                    {
                        // B on the frame of the timed tick that leaves one second: one tick only.
                        GameScript.SetField(script.MainGame, "continueTime", 1);
                        // The next Until waits for exactly 0, so more than one decrement while B
                        // is held would leave the script waiting.
                        GameScript.SetField(script.MainGame, "timer", 1001);
                        // B is held for three frames and then released.
                        script.Pad.Hold(Buttons.B, true);
                    })
                    .Frames(3).Do(() => script.Pad.Hold(Buttons.B, false))
                    .Until("game over", () => GameScript.Field<int>(script.MainGame, "continueTime") == 0)
                    .Frames(5).Press(Buttons.A).Until("title screen", GameScript.AtTheTitle)
                    .Run();
            });
        }

        [Fact]
        public void Pause_resumes_or_returns_to_the_menu()
        {
            GameScript.Isolated(() =>
            {
                // Start pauses the game twice. The first time it resumes, checking both the
                // manager status and MenuSystemManager.IsPaused; the second time it returns to the
                // title.
                Campaign()
                    .Press(Buttons.Start)
                    .Until("paused", () => Ascension.GameManager.GameManager.Status == Status.PAUSED && GameScript.TopScreen is PauseScreen)
                    .Choose("Resume Game")
                    .Until("playing", () => Ascension.GameManager.GameManager.Status == Status.GAME && !MenuSystemManager.IsPaused)
                    .Press(Buttons.Start)
                    .Until("paused", () => GameScript.TopScreen is PauseScreen)
                    .Choose("Return to Main Menu").Until("title screen", GameScript.AtTheTitle)
                    .Run();
            });
        }
    }
}
