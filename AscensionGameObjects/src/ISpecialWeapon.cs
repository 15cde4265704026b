/*
 * Contract for a special weapon that updates and draws itself each frame, resolves its hits on
 * enemies and reports how far it has progressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ascension.GameObjects
{
    interface ISpecialWeapon
    {
        void Draw(GameTime gameTime);

        void Update(GameTime gameTime);

        bool HandleCollisionOnEnemy(GameObject enemyObject);

        #region Members
        float PercentageComplete { get; }
        #endregion
    }
}
