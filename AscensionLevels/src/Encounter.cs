/*
 * Turns one deserialized LightweightEncounter into a live Encounter by constructing one enemy
 * object per parameter set, chosen by its EnemyType. LevelManager parses every encounter of a
 * level this way. It releases an Encounter's Enemies list once the level's elapsed time reaches
 * EncounterIndex seconds, and then nudges the background scroll toward ScreenSpeed.
 */
using System.Collections.Generic;
using Ascension.GameObjects;
using Ascension.GameObjects.Enemies;

namespace Ascension.Levels
{
    public class Encounter
    {
        /// <summary>
        /// Release time in seconds. LevelManager multiplies it by 1000 and compares it with the
        /// milliseconds accumulated since the level's encounters were loaded.
        /// </summary>
        private int encounterIndex;
        /// <summary>
        /// Target scroll style. LevelManager compares it with the current style by the enums'
        /// numeric order and moves at most one step per encounter.
        /// </summary>
        private BackgroundManager.ScrollSpeed screenSpeed;
        private List<EnemyObject> enemies = new List<EnemyObject>();

        public int EncounterIndex
        {
            get { return encounterIndex; }
            set { encounterIndex = value; }
        }

        public List<EnemyObject> Enemies
        {
            get { return enemies; }
            set { enemies = value; }
        }

        public BackgroundManager.ScrollSpeed ScreenSpeed
        {
            get { return screenSpeed; }
            set { screenSpeed = value; }
        }

        /// <summary>
        /// Each call builds new enemy instances, so parsing the same lightweight data twice yields
        /// two independent sets of enemies.
        /// </summary>
        public Encounter(LightweightEncounter newEncounter)
        {
            this.encounterIndex = newEncounter.EncounterTime;
            this.screenSpeed = newEncounter.ScreenSpeed;
            

            foreach (EnemyObject.EnemyParameters enemyParameters in newEncounter.Enemies)
            {
                switch (enemyParameters.EnemyType)
                {
                    case ObjectType.GLIDER:
                        enemies.Add(new Glider(enemyParameters));
                        break;
                    case ObjectType.RIDER:
                        enemies.Add(new Rider(enemyParameters));
                        break;
                    case ObjectType.PINCER:
                        enemies.Add(new Pincer(enemyParameters));
                        break;
                    case ObjectType.STEALTH_FIGHTER:
                        enemies.Add(new StealthFighter(enemyParameters));
                        break;
                    case ObjectType.RUSHER:
                        enemies.Add(new Rusher(enemyParameters));
                        break;
                    case ObjectType.STRAFER:
                        enemies.Add(new Strafer(enemyParameters));
                        break;
                    case ObjectType.PULSAR:
                        enemies.Add(new Pulsar(enemyParameters));
                        break;
                    case ObjectType.TANK:
                        enemies.Add(new Tank(enemyParameters));
                        break;
                    case ObjectType.LINKER:
                        enemies.Add(new Linker(enemyParameters));
                        break;
                    // An EnemyType with no case here adds nothing, and continue moves on to the
                    // next parameter set, so the encounter simply has fewer enemies.
                    default:
                        continue;
                }
            }
        }
    }
    /// <summary>
    /// XML-facing shape of an encounter. Its EncounterTime property reads and writes the same field
    /// that the Encounter constructor copies into EncounterIndex.
    /// </summary>
    public struct LightweightEncounter
    {
        private int encounterIndex;
        private List<EnemyObject.EnemyParameters> enemies;
        private BackgroundManager.ScrollSpeed screenSpeed;
        public BackgroundManager.ScrollSpeed ScreenSpeed
        {
            get { return screenSpeed; }
            set { screenSpeed = value; }
        }
        public int EncounterTime
        {
            get { return encounterIndex; }
            set { encounterIndex = value; }
        }
        public List<EnemyObject.EnemyParameters> Enemies
        {
            get { return enemies; }
            set { enemies = value; }
        }

        /// <summary>
        /// timeSpan is kept as the encounter time in seconds, the unit LevelManager assumes when it
        /// multiplies by 1000.
        /// </summary>
        public LightweightEncounter(int timeSpan, List<EnemyObject.EnemyParameters> enemiesToUse, BackgroundManager.ScrollSpeed speedToUse)
        {
            encounterIndex = timeSpan;
            enemies = enemiesToUse;
            screenSpeed = speedToUse;
        }

    }
}
