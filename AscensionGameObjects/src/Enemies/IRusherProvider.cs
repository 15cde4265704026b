/*
 * Contract for enemies that hold a capacity of rushers and release them.
 */
using Microsoft.Xna.Framework;

namespace Ascension.GameObjects.Enemies
{
  interface IRusherProvider
    {
      int RusherCapacity { get; set; }

      int Distance { get; set; }

      void ReleaseRushers();
        
    }
}
