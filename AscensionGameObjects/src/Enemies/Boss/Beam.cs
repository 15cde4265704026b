/*
 * Builds and animates one boss beam: a six-vertex triangle strip whose center line runs from a
 * start point to a stop point, with transparent edge vertices on either side so the colour fades
 * outward. One constructor joins random points on two different walls; the other fans beams out
 * from a location, taking angle offsets from a static list shared by all beams, so a volley
 * repeats none until the owner clears it. Update walks FADING_IN, DAMAGING, FADING_OUT and DONE by
 * recolouring the two center vertices. INITIAL and DONE do nothing, so the owner starts a beam by
 * setting Status to FADING_IN, and Draw renders it with a BasicEffect shared by every beam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects.Enemies.Boss
{
    class Beam
    {
        /// <summary>
        /// Update moves a beam forward only from FADING_IN, DAMAGING or FADING_OUT, and
        /// HandleCollision jumps it straight to FADING_OUT.
        /// </summary>
        internal enum BeamState
        {
            INITIAL,
            FADING_IN,
            DAMAGING,
            FADING_OUT,
            DONE
        }

        internal enum Wall
        {
            NORTH,
            SOUTH,
            EAST,
            WEST
        }

        private const int WALLCOUNT = 4;
        /// <summary>
        /// Each edge vertex sits this far from the center line, perpendicular to it, so the strip
        /// is 16 units wide.
        /// </summary>
        private const int BEAM_WIDTH = 8;
        private const int BEAMDAMAGE = 5;
        private const int MIN_BOUNDARY = 0;
        private const int MAX_BOUNDARY = 0;
        /// <summary>
        /// These are per-Update drops in the center vertices' blue byte (fade in) and alpha byte
        /// (fade out); from 255, blue reaches 0 on the 26th Update and alpha on the 17th.
        /// </summary>
        private const int FADE_IN_RATE = 10;
        private const int FADE_OUT_RATE = 15;
        private const int OFFSET = 200;
        /// <summary>
        /// Milliseconds of game time the beam stays in DAMAGING before it starts fading out.
        /// </summary>
        private const int DAMAGE_TIMER = 250;
                                          
        private BeamState beamState;
        private static Color outerTransparentColour = Color.Transparent;
        private static Color innerInitialColour = Color.White;
        private static Color innerSwitchingColour = Color.OrangeRed;
        private static Color innerFinalColour = Color.Red;

        private static GraphicsDevice device;
        private static BasicEffect effect;

        private Vector3 startingPoint;
        internal Vector3 stoppingPoint;
        private Ray beamRay;

        /// <summary>
        /// The strip order is outer0, outer1, central2, central3, outer4, outer5, so indexes 2 and
        /// 3 form the center line that Update recolours, with one edge pair on each side of it.
        /// </summary>
        private VertexPositionColor[] RenderBolt;
        private VertexPositionColor central2;
        private VertexPositionColor outer0;
        private VertexPositionColor outer4;
        private VertexPositionColor central3;
        private VertexPositionColor outer1;
        private VertexPositionColor outer5;

        /// <summary>
        /// Angle offsets already taken by the fanning constructor; the list is static, so it is
        /// shared by every beam until the owner clears it.
        /// </summary>
        private static List<float> usedAngles = new List<float>();

        private int damageTicker;

        internal BeamState Status
        {
            get
            {
                return beamState;
            }
            set
            {
                beamState = value;
            }
        }

        internal Ray BeamRay
        {
            get { return beamRay; }
        }

        internal Vector3 StartingPoint
        {
            get { return startingPoint; }
        }

        internal Vector3 StoppingPoint
        {
            get { return stoppingPoint; }
            set { stoppingPoint = value; }
        }

        /// <summary>
        /// Runs once, before the first Beam is made, so GameObjectManager's device and camera must
        /// already be set; View and Projection are copied here and nothing in this class sets them
        /// again.
        /// </summary>
        static Beam()
        {
            device = GameObjectManager.graphicsDevice;

            effect = new BasicEffect(device);
            effect.World = Matrix.Identity;
            effect.View = GameObjectManager.camera.View;
            effect.Projection = GameObjectManager.camera.Projection;
            effect.VertexColorEnabled = true;
        }

        Random theRandom = new Random();

        public Beam()
        {                          
            Wall startWall = (Wall) theRandom.Next(WALLCOUNT);
            Wall endWall = startWall;

            // Redraws the end wall until it differs from the start wall, so the beam always spans
            // two distinct walls.
            while (startWall == endWall)
            {
                endWall = (Wall)theRandom.Next(WALLCOUNT);
            }

            startingPoint = GetRandomPositionOnWall(startWall);
            stoppingPoint = GetRandomPositionOnWall(endWall);

            SetParams(startingPoint, stoppingPoint);
            beamState = BeamState.INITIAL;
        }

        public void SetParams(Vector3 startingPoint, Vector3 stoppingPoint)
        {
            // Gives the angle of the start-to-stop line in radians; e.g. start (0,0) and stop
            // (10,10) give π/4, so the edge vertices go at π/4 ± π/2, perpendicular to the beam.
            float angle = (float)Math.Atan2(stoppingPoint.Y - startingPoint.Y, stoppingPoint.X - startingPoint.X);
                
            // Subtracting stop from start and then negating gives the unit vector from start
            // toward stop, which becomes the ray used for hit tests.
            Vector3 direction = Vector3.Subtract(startingPoint, stoppingPoint);
            direction.Normalize();
            direction = Vector3.Negate(direction);

            InitializeStartingPoint(startingPoint, angle);
            InitializeStoppingPoint(stoppingPoint, angle);

            beamRay = new Ray(startingPoint, direction);
            
            // The array is rebuilt after the vertex fields change because it holds copies of those
            // struct values.
            InitializeArray();
        }

        private void InitializeStoppingPoint(Vector3 stop, float beamAngle)
        {
            central3 = new VertexPositionColor(stop, innerInitialColour);
            outer1 = new VertexPositionColor(GetPointAlongHypotenuse(stop, beamAngle - MathHelper.PiOver2, BEAM_WIDTH), outerTransparentColour);
            outer5 = new VertexPositionColor(GetPointAlongHypotenuse(stop, beamAngle + MathHelper.PiOver2, BEAM_WIDTH), outerTransparentColour);
        }

        private void InitializeStartingPoint(Vector3 start, float angle)
        {
            central2 = new VertexPositionColor(start, innerInitialColour);
            outer0 = new VertexPositionColor(GetPointAlongHypotenuse(start, angle - MathHelper.PiOver2,BEAM_WIDTH), outerTransparentColour);
            outer4 = new VertexPositionColor(GetPointAlongHypotenuse(start, angle + MathHelper.PiOver2, BEAM_WIDTH), outerTransparentColour);
        }

        private void SwapIfNecessary()
        {
            Vector3 min = Vector3.Min(startingPoint, stoppingPoint);
            Vector3 max = Vector3.Max(startingPoint, stoppingPoint);

            startingPoint = min;
            stoppingPoint = max;
        }

        public static List<float> UsedAngles
        {
            get { return usedAngles; }
            set { usedAngles = value; }
        }

        /// <summary>
        /// Fans a beam out from location: it picks an unused whole-degree offset within ±range/2
        /// and adds it to angle, and the beam then runs from location in the direction opposite to
        /// that sum.
        /// </summary>
        public Beam(Vector3 location, float angle, float range)
        {
            startingPoint = location;

            // The cast applies to range before the halving, so this is whole-number division:
            // range 90 gives 45, and so does range 91.5.
            int absoluteRange = (int) range / 2;
            float newAngle = 0;

            // newAngle starts at 0, so the first beam after a Clear keeps offset 0 without a draw,
            // and later beams redraw until they find an unused value. Next(-45, 45) yields only
            // -45..44, so range 90 allows at most 90 beams between clears.
            while (usedAngles.Contains(newAngle))
            {
                newAngle = theRandom.Next(absoluteRange * -1, absoluteRange);
            }

            usedAngles.Add(newAngle);
            newAngle = newAngle + angle;

            // Here newAngle is in degrees; the stop point and the edge vertices take it in radians.
            float radians = MathHelper.ToRadians(newAngle);
            // The stop point lies one full screen width from the source, so the beam is that long.
            Vector3 stop = GetPointAlongHypotenuse(startingPoint, radians,
                GameObject.AbsoluteScreenBoundings.Width);
            
            // The point is mirrored about location, so the beam runs from location away from it.
            stoppingPoint = Vector3.Subtract(startingPoint, Vector3.Subtract(stop, startingPoint));

            // Both ends use the unmirrored angle. Offsets at that angle ± π/2 give the same two
            // edge lines the reversed direction would, only on swapped sides, so the strip stays
            // consistent.
            InitializeStartingPoint(startingPoint, radians);
            InitializeStoppingPoint(stoppingPoint, radians);
            InitializeArray();

            // Ray direction from the start point toward the mirrored stop point.
            Vector3 finalDirectionalAngle = Vector3.Subtract(startingPoint, stoppingPoint);
            finalDirectionalAngle.Normalize();
            finalDirectionalAngle = Vector3.Negate(finalDirectionalAngle);

            beamRay = new Ray(startingPoint, finalDirectionalAngle);
            beamState = BeamState.INITIAL;
        }

        /// <summary>
        /// North and south pick a random X across the title-safe width (upper bound exclusive) and
        /// move Y OFFSET units in from the top or bottom edge. East and west fix X OFFSET units
        /// beyond the left or right edge and pick a random Y.
        /// </summary>
        private Vector3 GetRandomPositionOnWall(Wall wall)
        {
            Vector3 vertex = Vector3.Zero;

            switch (wall)
            {
                case Wall.NORTH:
                    vertex.X = theRandom.Next(GameObject.TitleSafeBoundings.Left, GameObject.TitleSafeBoundings.Right);
                    vertex.Y = GameObject.TitleSafeBoundings.Top + OFFSET;
                    break;
                case Wall.SOUTH:
                    vertex.X = theRandom.Next(GameObject.TitleSafeBoundings.Left, GameObject.TitleSafeBoundings.Right);
                    vertex.Y = GameObject.TitleSafeBoundings.Bottom - OFFSET;
                    break;
                case Wall.EAST:
                    vertex.X = GameObject.TitleSafeBoundings.Left - OFFSET;
                    vertex.Y = theRandom.Next(GameObject.TitleSafeBoundings.Bottom, GameObject.TitleSafeBoundings.Top);
                    break;
                case Wall.WEST:
                    vertex.X = GameObject.TitleSafeBoundings.Right + OFFSET;
                    vertex.Y = theRandom.Next(GameObject.TitleSafeBoundings.Bottom, GameObject.TitleSafeBoundings.Top);
                    break;
            }

            return vertex;
        }

        private void InitializeArray()
        {
            RenderBolt = new VertexPositionColor[] { outer0, outer1, central2, central3, outer4, outer5 };
        }

        /// <summary>
        /// Places the edge vertices diagonally, BEAM_WIDTH on both axes, rather than perpendicular
        /// to the beam; it writes the fields but does not rebuild RenderBolt.
        /// </summary>
        private void InitializeVertices()
        {
            central2 = new VertexPositionColor(startingPoint, innerInitialColour);
            central3 = new VertexPositionColor(stoppingPoint, innerInitialColour);

            outer0 = new VertexPositionColor(new Vector3(startingPoint.X - BEAM_WIDTH, startingPoint.Y - BEAM_WIDTH, 0), outerTransparentColour);
            outer4 = new VertexPositionColor(new Vector3(startingPoint.X + BEAM_WIDTH, startingPoint.Y + BEAM_WIDTH, 0), outerTransparentColour);

            outer1 = new VertexPositionColor(new Vector3(stoppingPoint.X - BEAM_WIDTH, stoppingPoint.Y - BEAM_WIDTH, 0), outerTransparentColour);
            outer5 = new VertexPositionColor(new Vector3(stoppingPoint.X + BEAM_WIDTH, stoppingPoint.Y + BEAM_WIDTH, 0), outerTransparentColour);
        }

        internal void Update(GameTime gameTime)
        {
            // Colours change only in RenderBolt; the separate vertex fields keep their first
            // colours.
            switch (beamState)
            {
                case BeamState.FADING_IN:
                    // Blue falls by 10 per Update, turning the white center toward yellow, and
                    // once it hits 0 the beam starts damaging.
                    RenderBolt[2].Color.B = (byte)MathHelper.Clamp(RenderBolt[2].Color.B - FADE_IN_RATE, 0, 255);
                    RenderBolt[3].Color.B = RenderBolt[2].Color.B;

                    if (RenderBolt[2].Color.B == 0)
                        beamState = BeamState.DAMAGING;
                    break;
                case BeamState.DAMAGING:
                    // The center is forced to red on each Update here. The beam leaves DAMAGING on
                    // the first Update where the accumulated time passes 250 ms, e.g. the 16th at
                    // 16 ms per frame (256 ms).
                    RenderBolt[2].Color = innerFinalColour;
                    RenderBolt[3].Color = innerFinalColour;

                    damageTicker += gameTime.ElapsedGameTime.Milliseconds;
                    if (damageTicker > DAMAGE_TIMER)
                        beamState = BeamState.FADING_OUT;
                    break;
                case BeamState.FADING_OUT:
                    // Only alpha falls, 15 per Update, so the red center clears in 17 Updates; the
                    // edges are already transparent.
                    RenderBolt[2].Color.A = (byte)MathHelper.Clamp(RenderBolt[2].Color.A - FADE_OUT_RATE, 0, 255);
                    RenderBolt[3].Color.A = RenderBolt[2].Color.A;

                    if (RenderBolt[2].Color.A == 0)
                        beamState = BeamState.DONE;
                    break;
            }
        }

        /// <summary>
        /// Sets both center vertices in the strip array to one colour.
        /// </summary>
        private void UpdateCentralVerticeColour(Color newColour)
        {
            RenderBolt[2].Color = newColour;
            RenderBolt[3].Color = newColour;
        }

        internal void Draw (GameTime gameTime)
        {
            // Culling is off so the strip shows whichever way its triangles wind, which depends on
            // the beam's direction.
            device.RasterizerState = RasterizerState.CullNone;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // A strip of n vertices makes n - 2 triangles, so six vertices give four.
                device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleStrip,
                    RenderBolt, 0, RenderBolt.Length - 2);
            }
        }

        /// <summary>
        /// Turns an angle and a distance into an offset from origin: theta 0 and distance 8 give
        /// origin + (8, 0), and the result's Z is always 0.
        /// </summary>
        private static Vector3 GetPointAlongHypotenuse(Vector3 origin, float theta, float diagonalFromOrigin)
        {
            float YVertex = (float)Math.Sin(theta) * diagonalFromOrigin;

            float XVertex = (float)Math.Cos(theta) * diagonalFromOrigin;

            return new Vector3(origin.X + XVertex, origin.Y + YVertex, 0);
        }

        /// <summary>
        /// Whatever the beam handles sends it to FADING_OUT and returns true; lasers are switched
        /// off and the player loses BEAMDAMAGE vitality. RayBoss tests only DAMAGING beams, so a
        /// beam that has hit something stops registering hits there.
        /// </summary>
        internal bool HandleCollision(GameObject collidingObject)
        {
            if (collidingObject.TypeOfObject == ObjectType.BASICLASER)
                collidingObject.IsBeingUsed = false;
            if (collidingObject.TypeOfObject == ObjectType.PLAYER)
            {
                GameObjectManager.PlayerShip.ModifyVitality(-BEAMDAMAGE);
            }

            beamState = BeamState.FADING_OUT;
            return true;
        }
    }
}
