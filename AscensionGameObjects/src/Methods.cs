using System;
using System.Collections.Generic;

using GameLibrary.Audio;

using Ascension.GameObjects.Enemies;

namespace Ascension.GameObjects
{
    internal static class Methods
    {
        private const int STRONG_FACTOR = 2;
        /// <summary>
        /// Applies one special-weapon hit; always returns true.
        /// </summary>
        private static bool ProcessSpecialWeaponCollision(GameObject theObject)
        {
            // Enemy lasers are simply switched off; everything else is cast to EnemyObject, so any
            // other type must be an enemy.
            if (theObject.TypeOfObject == ObjectType.ENEMY_LASER)
            {
                theObject.IsBeingUsed = false;
                return true;
            }
            EnemyObject theEnemy = (EnemyObject)theObject;

            ISatelliteProvider iSat = theObject as ISatelliteProvider;
            if (iSat != null && iSat.MySatellites.Count > 0)
            {
                // A non-boss enemy with satellites loses all of its satellites and takes no damage
                // from this hit.
                if (theEnemy.Tier != EnemyObject.Toughness.BOSS)
                {
                    iSat.DestroyAllSatellites();
                    return true;
                }
            }           

            switch (theEnemy.Tier)
            {
                case EnemyObject.Toughness.WEAK:
                    theObject.Vitality = 0;
                    break;
                case EnemyObject.Toughness.REGULAR:
                    theObject.Vitality = 0;
                    break;
                case EnemyObject.Toughness.STRONG:
                    theObject.Vitality = 0;
                    break;
                case EnemyObject.Toughness.BOSS:
                    int damage = 0;
                    if ((theObject as Enemies.Boss.Boss).IsVulnerable)
                    {
                        // A vulnerable boss loses a quarter of its total vitality per hit, e.g.
                        // 1000 total costs 250; an invulnerable boss takes 0.
                        damage = (int)(theObject.TotalVitality * .25f);
                    }
                    theObject.Vitality -= damage;
                    break;
                case EnemyObject.Toughness.SPECIAL:
                    break;
            }          
           
            return true;
        }

        /// <summary>
        /// Verifies that the incoming enemy object is not already included in the list of those being
        /// collided with prior to completing the list...
        /// </summary>
        /// <param name="theEnemy">The object hit by the special weapon</param>
        /// <param name="collidedEnemies">The objects already hit by the special weapon</param>
        /// <returns>Whether the collision was new and has been processed</returns>
        internal static bool VerifyNewCollisionAndProcess(GameObject theEnemy, ref List<GameObject> collidedEnemies)
        {
            // Each object is processed at most once per list, so one firing hits each enemy only
            // once.
            if (collidedEnemies.Contains(theEnemy))
            {
                return false;
            }
            
            collidedEnemies.Add(theEnemy);
            return ProcessSpecialWeaponCollision(theEnemy);
           
        }
    }
}
