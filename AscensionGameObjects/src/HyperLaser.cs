/*
 * Charges, fires and fades a wide laser, drawn as colored triangle strips that run from the player
 * ship along the cannon's aim. The constructor builds an effect from the camera, sizes the beam
 * from the viewport width and lays out its vertices. Update steps through INIT, then CHARGING,
 * which re-aims and rebuilds the vertices each frame while the yellow interior fades in. FIRING
 * then lasts one frame and builds a chain of bounding spheres. COLLECTING processes each enemy in
 * those spheres once while the red band fades, and FADING fades the interior. GONE clears the
 * ship's special-active flag. After each step the current alphas are written into the vertex
 * arrays that Draw renders.
 */
using System;
using System.Collections.Generic;

using GameLibrary.Audio;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Ascension.GameObjects
{
    internal class HyperLaser : ISpecialWeapon
    {
        enum HyperLaserState
        {
            CHARGING,
            FIRING,
            COLLECTING,
            FADING,
            GONE,
            INIT
        }

        private const byte CENTRAL_FADE_RATE = 4;
        private const byte INTERIOR_FADE_RATE = 4;

        /// <summary>
        /// The charge lasts two seconds, while the beam's interior fades in.
        /// </summary>
        private const float CHARGE_TIME = 2000;
        /// <summary>
        /// Phase lengths in milliseconds. Together with CHARGE_TIME they make a 3500 ms total.
        /// </summary>
        private const float COLLECTION_TIME = 500;
        private const float FADE_TIME = 1000;

        GraphicsDevice device;
        HyperLaserState theState;        

        #region vertex Declarations
        /// <summary>
        /// central4 sits just ahead of the ship. central3 and central5 lie laserWidth to each side
        /// of it and laserWidth forward, and central2 and central6 carry those edges on by
        /// laserLength. The external vertices repeat this outline 1.25 × laserWidth out from the
        /// ship in a transparent color, and the two interior vertices mark the center line.
        /// </summary>
        VertexPositionColor interiorCentral0;
        VertexPositionColor interiorEnd1;
        VertexPositionColor central2;
        VertexPositionColor central3;
        VertexPositionColor central4;
        VertexPositionColor central5;
        VertexPositionColor central6;
        VertexPositionColor externalA;
        VertexPositionColor externalB;
        VertexPositionColor externalC;
        VertexPositionColor externalD;
        VertexPositionColor externalE;

        /// <summary>
        /// The central band starts opaque. interiorAlpha starts at 0 and rises during charging.
        /// </summary>
        byte centralAlpha = 255;
        byte interiorAlpha;
        #endregion

        float chargeTicker;
        float collectionTicker;
        float fadeTicker;

        Color interiorColor;
        Color centralColor;
        /// <summary>
        /// The external vertices use this color, so the exterior strip fades from the red edges to
        /// nothing.
        /// </summary>
        Color hiddenColor = Color.Transparent;

        float laserWidth;
        float laserLength;
        float centralVertexDistance;

        VertexPositionColor[] interiorUpperSegment;
        VertexPositionColor[] interiorLowerSegment;
        VertexPositionColor[] exteriorStrip;

        float directAngle;

        List<GameObject> collidedEnemies;

        BasicEffect effect;

        private BoundingSphere theSphere;

        private List<BoundingSphere> dangerZone = new List<BoundingSphere>();

        
        public HyperLaser(GraphicsDevice incomingDevice)
        {
            // The alpha of the arrayed copies of these colors is overwritten on every Update, so
            // drawing uses their RGB with the phase alphas.
            interiorColor = new Color(new Vector4(Color.Yellow.ToVector3(), 255));
            centralColor = new Color(new Vector4(Color.Red.ToVector3(), centralAlpha));

            device = incomingDevice;
            theState = HyperLaserState.INIT;
           
            effect = new BasicEffect(device);
            effect.World = Matrix.Identity;
            effect.View = GameObjectManager.camera.View;
            effect.Projection = GameObjectManager.camera.Projection;
            effect.VertexColorEnabled = true;
            
            // Integer division happens before the float store. A 1280-pixel viewport gives a width
            // of 160 and a length of 1280 + 640 = 1920.
            laserWidth = device.Viewport.Width / 8;
            laserLength = device.Viewport.Width + device.Viewport.Width / 2;

            // Gap between the front tip and the start of the interior line.
            centralVertexDistance = CalculateCentralVertexDistance(laserWidth);

            // The cannon's Z orientation minus a quarter turn gives the beam's heading in the XY
            // plane.
            directAngle = GameObjectManager.PlayerShip.Cannon.Orientation.Z - MathHelper.PiOver2;

            collidedEnemies = new List<GameObject>();

            InitializeVertices();
            InitializeLists();
            InitializeBoundingSphere();
        }

        private void InitializeBoundingSphere()
        {
            // Centered on the front tip central4, with radius laserWidth.
            theSphere = new BoundingSphere(central4.Position, laserWidth);
        }

        private void InitializeLists()
        {
            // Each 5-vertex array forms a 3-triangle strip that alternates between a red edge and
            // the center line. The 10-vertex exterior strip forms 8 triangles that alternate
            // between transparent outer points and red edge points. The arrays hold copies of the
            // vertex structs, so InitializeLists must follow InitializeVertices for new positions
            // to be drawn.
            interiorUpperSegment = new VertexPositionColor[] { central4, central5, interiorCentral0,
            central6, interiorEnd1};
            interiorLowerSegment = new VertexPositionColor[] { central4, central3, interiorCentral0, 
            central2, interiorEnd1};
            exteriorStrip = new VertexPositionColor[] 
            {externalA, central6, externalB, central5, externalC, central4, externalD, central3, externalE, central2};
        }

        private void InitializeVertices()
        {
            externalC = new VertexPositionColor(GameObjectManager.PlayerShip.Location, hiddenColor);


            central4 = new VertexPositionColor(GetPointAlongHypotenuse(GameObjectManager.PlayerShip.Location,
                directAngle,
                GameObjectManager.PlayerShip.BoundingSphere.Radius),
                centralColor);

            interiorCentral0 = new VertexPositionColor(GetPointAlongHypotenuse(central4.Position,
                directAngle,
                centralVertexDistance),
                interiorColor);

            interiorEnd1 = new VertexPositionColor(GetPointAlongHypotenuse(externalC.Position,
               directAngle,
               laserLength),
               interiorColor);


            // theta points a quarter turn one way from the heading and alpha points the other way.
            // They give the sideways offsets for the two edges.
            float theta = directAngle - MathHelper.PiOver2;
            var tempC4Pos = GetPointAlongHypotenuse(central4.Position, theta, laserWidth);
            central5 = new VertexPositionColor(GetPointAlongHypotenuse(tempC4Pos,
                directAngle,
               laserWidth),
                centralColor);

            central6 = new VertexPositionColor(GetPointAlongHypotenuse(central5.Position,
                directAngle,
                laserLength),
                centralColor);

            float alpha = directAngle + MathHelper.PiOver2;
            var tempA4Pos = GetPointAlongHypotenuse(central4.Position, alpha, laserWidth);
            central3 = new VertexPositionColor(GetPointAlongHypotenuse(tempA4Pos,
                 directAngle,
                laserWidth),
                 centralColor);

            central2 = new VertexPositionColor(GetPointAlongHypotenuse(central3.Position,
                directAngle,
                laserLength),
                centralColor);

            var tempB3Pos = GetPointAlongHypotenuse(externalC.Position, theta, laserWidth + (laserWidth / 4));
            externalB = new VertexPositionColor(GetPointAlongHypotenuse(tempB3Pos,
                 directAngle,
                laserWidth +(laserWidth / 4)),
                 hiddenColor);

            externalA = new VertexPositionColor(GetPointAlongHypotenuse(externalB.Position,
                 directAngle,
                laserLength),
                 hiddenColor);

            var tempD3Pos = GetPointAlongHypotenuse(externalC.Position, alpha, laserWidth + (laserWidth / 4));
            externalD = new VertexPositionColor(GetPointAlongHypotenuse(tempD3Pos,
                 directAngle,
                laserWidth + (laserWidth / 4)),
                 hiddenColor);

            externalE = new VertexPositionColor(GetPointAlongHypotenuse(externalD.Position,
                 directAngle,
                laserLength),
                 hiddenColor);
        }

        private Vector3 GetPointAlongHypotenuse(Vector3 origin, float theta, float diagonalFromOrigin)
        {
            // Polar offset in the XY plane, with Z set to 0. For example, origin (10, 20), theta 0
            // and distance 5 give (15, 20, 0).
            float y = (float)Math.Sin(theta) * diagonalFromOrigin;
            float x = (float)Math.Cos(theta) * diagonalFromOrigin;

            return new Vector3(origin.X + x,
                origin.Y + y, 0);
        }

        private float CalculateCentralVertexDistance(float laserWidth)
        {
            double radius = laserWidth / 2;
            // This is the diagonal of a square with side w/2, which equals w/√2. A width of 160
            // gives √12800 ≈ 113.1.
            return (float)Math.Sqrt(Math.Pow(radius, 2d) * 2d);
        }

        public void Update(GameTime gameTime)
        {
            switch (theState)
            {
                case HyperLaserState.INIT:
                    theState = HyperLaserState.CHARGING;
                    // The charge sound plays once. The heading is refreshed so the first charging
                    // frame aims at the current cannon angle.
                    GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.HYPER_CHARGE, GameObjectManager.Settings.SFXVolume);
                    directAngle = GameObjectManager.PlayerShip.Cannon.Orientation.Z - MathHelper.PiOver2;
                    break;

                case HyperLaserState.CHARGING:
                    {
                        directAngle = GameObjectManager.PlayerShip.Cannon.Orientation.Z - MathHelper.PiOver2;
                        // Rebuilding the vertices each charging frame keeps the beam on the ship
                        // and cannon. Once firing starts the geometry stays fixed.
                        InitializeVertices();
                        InitializeLists();
                        chargeTicker += gameTime.ElapsedGameTime.Milliseconds;

                        // At 1000 ms of 2000 the alpha is 127. On the frame that overshoots, the
                        // value is replaced by 255 just below.
                        interiorAlpha = (byte)((chargeTicker / CHARGE_TIME) * 255);
                        if (chargeTicker > CHARGE_TIME)
                        {
                            chargeTicker = 0;

                            interiorAlpha = 255;
                            theState = HyperLaserState.FIRING;
                        }
                    }
                    break;

                case HyperLaserState.FIRING:
                    GameObjectManager.PlayerShip.SpecialHasPriority = true;
                    GameObjectManager.TheAudioEngine.PlaySFX(AudioEngine.SFX.HYPER_FIRE, GameObjectManager.Settings.SFXVolume);
                    // The spheres are built once, from the geometry fixed at the end of charging.
                    GenerateDangerZone();
                    theState = HyperLaserState.COLLECTING;
                    break;

                case HyperLaserState.COLLECTING:
                    {
                        collectionTicker += gameTime.ElapsedGameTime.Milliseconds;

                        // At 250 ms of 500 the alpha is 127. It is forced to 0 when the phase
                        // ends.
                        centralAlpha = (byte)(255 - (collectionTicker / COLLECTION_TIME) * 255);
                        if (collectionTicker >= COLLECTION_TIME)
                        {
                            // The ticker is clamped so PercentageComplete does not exceed this
                            // phase's share.
                            collectionTicker = COLLECTION_TIME;
                            theState = HyperLaserState.FADING;
                            centralAlpha = 0;
                        }
                    }
                    break;

                case HyperLaserState.FADING:
                    // The priority flag set in FIRING is cleared on each fading frame.
                    GameObjectManager.PlayerShip.SpecialHasPriority = false;
                    fadeTicker += gameTime.ElapsedGameTime.Milliseconds;

                    interiorAlpha = (byte)(255 - (fadeTicker / FADE_TIME) * 255);
                    if (fadeTicker >= FADE_TIME)
                    {
                        fadeTicker = FADE_TIME;
                        interiorAlpha = 0;
                        theState = HyperLaserState.GONE;
                    }
                    break;

                case HyperLaserState.GONE:
                    // The laser stays in GONE and clears the flag on every later update.
                    GameObjectManager.PlayerShip.SpecialActive = false;
                    break;
            }

            // Alphas are written into the segment arrays after the state step, since charging
            // rebuilds those arrays at full alpha.
            AdjustCentralAlpha();
            AdjustInteriorAlpha();
        }

        private void AdjustInteriorAlpha()
        {
            // Indices 2 and 4 are interiorCentral0 and interiorEnd1 in both interior arrays.
            interiorUpperSegment[2].Color.A = interiorAlpha;
            interiorUpperSegment[4].Color.A = interiorAlpha;
            interiorLowerSegment[2].Color.A = interiorAlpha;
            interiorLowerSegment[4].Color.A = interiorAlpha;
        }

        private void AdjustCentralAlpha()
        {
            // Indices 0, 1 and 3 of the interior arrays, and the odd indices of the exterior
            // strip, are the red central vertices.
            interiorLowerSegment[0].Color.A = centralAlpha;
            interiorLowerSegment[1].Color.A = centralAlpha;
            interiorLowerSegment[3].Color.A = centralAlpha;
            interiorUpperSegment[0].Color.A = centralAlpha;
            interiorUpperSegment[1].Color.A = centralAlpha;
            interiorUpperSegment[3].Color.A = centralAlpha;
            exteriorStrip[1].Color.A = centralAlpha;
            exteriorStrip[3].Color.A = centralAlpha;
            exteriorStrip[5].Color.A = centralAlpha;
            exteriorStrip[7].Color.A = centralAlpha;
            exteriorStrip[9].Color.A = centralAlpha;
        }

        public void Draw(GameTime gameTime)
        {
            // Culling is off so the strip triangles are drawn whatever their winding.
            device.RasterizerState = RasterizerState.CullNone;

            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Primitive counts are the vertex count minus two: 10 vertices give 8 triangles
                // and 5 give 3.
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, exteriorStrip, 0, 8);
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, interiorLowerSegment, 0, 3);
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, interiorUpperSegment, 0, 3);
            }
        }



        public float PercentageComplete
        {
            // Progress fraction over the total of 2000 + 500 + 1000 ms.
            get { return (chargeTicker + collectionTicker + fadeTicker) / (CHARGE_TIME + COLLECTION_TIME + FADE_TIME); }
        }    

        public bool HandleCollisionOnEnemy(GameObject enemyObject)
        {
            // Hits count only during COLLECTING, and the method returns false in every case.
            if (theState == HyperLaserState.COLLECTING)
            {
                if (IsItemInDangerZone(enemyObject))
                {
                    // Enemies already in collidedEnemies are skipped, so each enemy is processed
                    // at most once per laser.
                    Methods.VerifyNewCollisionAndProcess(enemyObject, ref collidedEnemies);
                }
            }

            return false;            
        }

        private bool IsItemInDangerZone(GameObject enemyObject)
        {
            for (int i = 0; i < dangerZone.Count; i++)
            {
                if (dangerZone[i].Intersects(enemyObject.BoundingSphere))
                {
                    return true;
                }
            }
            return false;
        }

        private void GenerateDangerZone()
        {

            // The first sphere sits at interiorCentral0 with radius laserWidth, and each next
            // sphere is laserWidth further along the heading. The chain stops once the covered
            // distance reaches two thirds of laserLength. For example, a width of 160 and a length
            // of 1920 give a target of 1280, so 8 steps plus the first sphere make 9 spheres.
            float distance = laserWidth;
            float total = 0.0f;
            BoundingSphere pivot = new BoundingSphere(interiorCentral0.Position,
                laserWidth);
            dangerZone.Add(pivot);
            BoundingSphere newSphere;
            do
            {
                total += distance;
                newSphere = new BoundingSphere(GetPointAlongHypotenuse(
                    pivot.Center, directAngle, distance), pivot.Radius);

                dangerZone.Add(newSphere);
                pivot = new BoundingSphere(newSphere.Center, newSphere.Radius);

            } while (total < laserLength * (2.0f / 3.0f));

        }
    }
}
