/*
 * Spawns a ring of Rusher enemies around a provider and hands each one to
 * GameObjectManager.ReleaseTheHounds. The provider must also be an EnemyObject, or the cast used
 * to read its location fails.
 */
namespace Ascension.GameObjects.Enemies
{
    using Microsoft.Xna.Framework;

    internal abstract class IRusherProviderMethods
    {
        public static void ReleaseRushers(IRusherProvider parent)
        {
            int numRushers = parent.RusherCapacity;

            int dist = parent.Distance;
            // Float division spaces the rushers evenly: 7 rushers gives 51.43 degrees; with zero
            // capacity the loop below releases none.
            float progression = 360f / numRushers;
            float rotStamp = 0;

            for (int i = 0; i < numRushers; i++)
            {
                Vector3 spawnLoc;
                Rusher theBadGuy;

                // The offset (dist, dist, 0) starts at 45 degrees and has length dist·√2, so a
                // Distance of 10 spawns rushers about 14.14 from the centre.
                spawnLoc = ((EnemyObject)parent).Location + 
                    Vector3.Transform(new Vector3(dist, dist, 0),
                    Matrix.CreateRotationZ(MathHelper.ToRadians(rotStamp)));
                theBadGuy = new Rusher(new EnemyObject.EnemyParameters()
                { EnemyType = ObjectType.RUSHER });
                theBadGuy.Location = spawnLoc;
                GameObjectManager.ReleaseTheHounds(theBadGuy);
                rotStamp += progression;
            }
        }


    }
}
