/*
 * Contract for bosses that carry armour pieces: they keep the pieces and their count, set up
 * parameters, update each piece every frame and destroy them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ascension.GameObjects.Enemies.Boss
{
    interface IArmourProvider
    {
        List<BossArmour> ArmourPieces { get; set; }

        int TotalArmourPieces { get; set; }

        void UpdateArmourState(GameTime gameTime, BossArmour armourToUpdate);

        void UpdateArmourParameters(GameTime gameTime);

        void InitializeArmourParameters();

        void DestroyArmour();


    }
}
