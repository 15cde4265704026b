/*
 * Contract for enemies that own satellites: set up the list and its cap, prune it each frame,
 * report whether any remain and destroy them all.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace Ascension.GameObjects.Enemies
{
   interface ISatelliteProvider
    {
       List<Satellite> MySatellites { get; set; }

       int MaxSatellites { get; set; }

       void UpdateSatellites(GameTime gameTime);

       void InitializeSatelliteParameters();

       bool HasSatellites();

       void DestroyAllSatellites();
    }
}
