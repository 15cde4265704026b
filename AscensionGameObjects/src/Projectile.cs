/*
 * Abstract base for shots: it places the object at the start point and keeps the target point for
 * subclasses' movement and hit logic. It also seeds Damage from the collision damage in the
 * settings.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects
{
    public abstract class Projectile : GameObject
    {
        protected Vector3 destination;
        protected bool piercing;
        protected int damage;

        public int Damage
        {
            get { return damage; }
            set { damage = value; }
        }

        public Projectile(Vector3 origin, Vector3 destination, ObjectInfo info) :
            base(info)
        {
            location = origin;
            this.destination = destination;
            damage = collisionDamage;
        }
    }

}
