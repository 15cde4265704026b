using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Ascension.MenuSystem
{
    /// <summary>
    /// Reads every player's gamepad once per frame and keeps the previous frame's state, so the
    /// menus can ask for new presses. A null controlling player accepts input from any player and
    /// reports which one pressed.
    /// </summary>
    public class InputState
    {
        const int MAX_INPUTS = 4;

        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MAX_INPUTS];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MAX_INPUTS];

        public void Update()
        {
            for (int i = 0; i < MAX_INPUTS; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// True when the button went down this frame for the controlling player, or for any
        /// player when that is null.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;
                return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
            }
            for (int i = 0; i < MAX_INPUTS; i++)
            {
                if (IsNewButtonPress(button, (PlayerIndex)i, out playerIndex))
                    return true;
            }
            playerIndex = PlayerIndex.One;
            return false;
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }
    }
}
