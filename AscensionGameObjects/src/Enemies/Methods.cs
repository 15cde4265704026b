/*
 * Explodes each satellite and marks it unused, then empties the list and returns the same list
 * instance the caller passed in.
 */
using System.Collections.Generic;

namespace Ascension.GameObjects.Enemies
{
    internal static class Methods
    {
        internal static List<Satellite> DestroyAllSatellites(List<Satellite> MySatellites)
        {
            foreach (var satellite in MySatellites)
            {
                ExplosionHandler.CreateNewExplosion(satellite);
                satellite.IsBeingUsed = false;
            }
            MySatellites.Clear();
            return MySatellites;
        }
    }
}
