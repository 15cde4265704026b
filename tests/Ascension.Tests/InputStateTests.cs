/*
 * Checks InputState's new-press and menu-direction rules and a MenuScreen's selection moves, using
 * hand-built GamePadState values with no game running. Pad builds a state with the given buttons
 * and left stick and everything else at rest.
 */
using Ascension.MenuSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Ascension.Tests
{
    public class InputStateTests
    {
        static GamePadState Pad(Buttons buttons, Vector2 leftStick = default)
        {
            return new GamePadState(new GamePadThumbSticks(leftStick, Vector2.Zero), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad());
        }

        [Fact]
        public void Only_a_button_that_went_down_this_frame_is_a_new_press_and_any_player_says_who()
        {
            var input = new InputState();
            // Pad three held A last frame and now holds A and Start, so A is not a new press but
            // Start counts as menu select; pad four's B is a new cancel. A null player matches any
            // pad and reports which one pressed, while naming a pad that did not press gives
            // false.
            input.LastGamePadStates[2] = Pad(Buttons.A);
            input.CurrentGamePadStates[2] = Pad(Buttons.A | Buttons.Start);
            input.CurrentGamePadStates[3] = Pad(Buttons.B);
            PlayerIndex who;

            Assert.False(input.IsNewButtonPress(Buttons.A, null, out who));
            Assert.True(input.IsMenuSelect(null, out who));
            Assert.Equal(PlayerIndex.Three, who);
            Assert.False(input.IsMenuSelect(PlayerIndex.One, out who));
            Assert.True(input.IsMenuCancel(null, out who));
            Assert.Equal(PlayerIndex.Four, who);
            Assert.False(input.IsMenuCancel(PlayerIndex.Three, out who));
        }

        /// <summary>
        /// A bare menu with three entries, built without a running game.
        /// </summary>
        sealed class ThreeEntries : MenuScreen
        {
            public ThreeEntries() : base("menu", false)
            {
                for (int i = 0; i < 3; i++)
                    menuEntries.Add(new MenuEntry("entry " + i, "entry"));
            }
        }

        [Fact]
        public void A_menu_move_past_an_entry_that_cannot_be_chosen_stays_in_the_list()
        {
            var menu = new ThreeEntries();
            var entries = GameScript.Field<System.Collections.Generic.List<MenuEntry>>(menu, "menuEntries");
            // With both end entries unselectable and the middle one selected, both up and down
            // must leave the selection on entry 1. Each move gets a fresh InputState, whose empty
            // last state makes the press new.
            foreach (var end in new[] { entries[0], entries[2] })
                GameScript.SetField(end, "isSelectable", false);
            GameScript.SetField(menu, "selectedEntry", 1);
            foreach (var move in new[] { Buttons.DPadUp, Buttons.DPadDown })
            {
                var input = new InputState();
                input.CurrentGamePadStates[0] = Pad(move);
                menu.HandleInput(input);
                Assert.Equal(1, GameScript.Field<int>(menu, "selectedEntry"));
            }
        }

        [Fact]
        public void Menus_move_with_the_dpad_or_the_left_stick()
        {
            var input = new InputState();
            input.CurrentGamePadStates[0] = Pad(Buttons.DPadUp);
            // A left stick at y = -1 counts as menu down; a null player means any pad.
            input.CurrentGamePadStates[1] = Pad(0, new Vector2(0, -1));
            Assert.True(input.IsMenuUp(PlayerIndex.One));
            Assert.False(input.IsMenuDown(PlayerIndex.One));
            Assert.True(input.IsMenuDown(PlayerIndex.Two));
            Assert.True(input.IsMenuUp(null));
        }
    }
}
