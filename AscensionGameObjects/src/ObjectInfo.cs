/*
 * Describes one object type: its collision sphere, speed, vitality and collision damage. The
 * parameterless constructor serves XmlSerializer. The others take the sphere from a model's first
 * mesh scaled by S, or from half a texture's width, and always zero speed's Z so movement stays in
 * the XY plane. Vitality and damage are bytes, limited to 0 to 255.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects
{
    /// <summary>
    /// Information about each object type.
    /// </summary>
    public class ObjectInfo
    {
        ///<summary>
        ///A reference to the objecttype.
        ///</summary>
        public ObjectType objectType;
        ///<summary>
        ///The bounding sphere of this object type.
        ///</summary>
        public BoundingSphere boundingSphere;
        ///<summary>
        ///The speed parameter for this object
        ///</summary>
        public Vector3 speed;
        ///<summary>
        ///The object's total vitality.
        ///</summary>
        public byte totalVitality;
        ///<summary>
        ///How much damage the object does if it collides with the player.
        ///</summary>
        public byte collisionDamage;

        public ObjectInfo()
        {
            speed = new Vector3();
        }

        /// <summary>
        /// Applied only by the model constructors; left at its default of 0, every model-derived
        /// radius becomes 0.
        /// </summary>
        public static float S { get; set; } //Scale

        public ObjectInfo(ObjectType objType, Model modelToParse): this()
        {
            // Uses only the first mesh's sphere, and throws if the model has no meshes.
            boundingSphere = modelToParse.Meshes[0].BoundingSphere;
            boundingSphere.Radius *= S;
            objectType = objType;
        }

        public ObjectInfo(ObjectType objType, Texture2D texToUse): this()
        {
            // Centred at the origin; a 64-pixel-wide texture gives radius 32.
            boundingSphere = new BoundingSphere(Vector3.Zero, texToUse.Width / 2f);
            objectType = objType;
        }

        public ObjectInfo(ObjectType objType, Model modelToParse, float speed, byte totalVitality, byte collisionDamage):
            this(objType, modelToParse)
        {
            this.totalVitality = totalVitality;
            this.collisionDamage = collisionDamage;
            // A scalar speed s becomes (s, s, 0), so 2.5 yields (2.5, 2.5, 0).
            this.speed = Vector3.Multiply(Vector3.One, speed);
            this.speed.Z = 0f;
        }

        public ObjectInfo(ObjectType objType, Texture2D texToUse, float speed, byte totalVitality, byte collisionDamage) :
            this(objType, texToUse)
        {
            this.totalVitality = totalVitality;
            this.collisionDamage = collisionDamage;
            this.speed = Vector3.Multiply(Vector3.One, speed);
            this.speed.Z = 0f;
        }

        public ObjectInfo(ObjectType objType, Model modelToParse, Vector3 speed, byte totalVitality, byte collisionDamage) :
            this(objType, modelToParse)
        {
            this.totalVitality = totalVitality;
            this.collisionDamage = collisionDamage;
            // The vector is copied as given, except Z, which is zeroed on the next line.
            this.speed = speed;
            this.speed.Z = 0f;
        }

        public ObjectInfo(ObjectType objType, Texture2D texToUse, Vector3 speed, byte totalVitality, byte collisionDamage) :
            this(objType, texToUse)
        {
            this.totalVitality = totalVitality;
            this.collisionDamage = collisionDamage;
            this.speed = speed;
            this.speed.Z = 0f;
        }
    }
}
