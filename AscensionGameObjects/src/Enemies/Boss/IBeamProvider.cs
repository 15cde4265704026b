/*
 * Contract for bosses that own beams: set them up, update them each frame, and report when
 * disposing of them has finished.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace Ascension.GameObjects.Enemies.Boss
{
    internal interface IBeamProvider
    {
        List<Beam> Beams { get; set; }

        void UpdateBeams(GameTime gameTime);

        void InitializeBeamComponents();

        bool BeamDisposalComplete(GameTime gameTime);
    
    }
}
