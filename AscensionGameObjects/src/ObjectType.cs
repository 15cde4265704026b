using System.Collections.Generic;

namespace Ascension.GameObjects
{
    /// <summary>
    /// Used to identify the objecttype used in the Dictionary of <see cref="GameObjectSettings"/>
    /// </summary>
    public enum ObjectType
    {
        PLAYER, RETICLE, BASICLASER, DESTRUCTION_POD, DEATHBLOSSOM, 
        #region Satellites
        /// <summary>
        /// Enemy lasers and satellites are grouped here, separate from the enemy types.
        /// </summary>
        ENEMY_LASER, SATELLITE,
        #endregion
        #region Enemies
        /// <summary>
        /// LINKER is the key for the Linker's settings in GameObjectSettings.ObjectParameters.
        /// </summary>
        GLIDER, RIDER, PINCER, STEALTH_FIGHTER, RUSHER, STRAFER, PULSAR, TANK, LINKER,
        #endregion
        BOSS
    }
}
