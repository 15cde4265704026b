/*
 * Contract for gamepad-driven objects: UpdateInput keeps the previous state next to the new one,
 * so UpdateLocation can detect the frame a button is pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Ascension.GameObjects
{
    interface IControllableObject
    {
        GamePadState CurrentState { get; set; }

        GamePadState PreviousState { get; set; }

        void UpdateInput(GamePadState newInput);

        void UpdateLocation();
    }
}
