/*
 * Runs the fighter-select screen for the four seats shown by PlayerDisplay. Each frame, a
 * plugged-in seat can join by pressing A and, once joined, cycle its fighter with left and right,
 * while an unplugged seat is marked out of the game.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using DrasaZo;
#endregion

namespace GameStateManagement
{
    partial class PlayerSelectScreen:GameScreen
    {
        #region Fields

        #endregion

        #region Initialization


        #endregion

        #region Update

        private void HandlePositionInput(InputState input)
        {
            CollectionManager colMan = ScreenManager.colMan;

            for (int i = 0; i < 4; i++)
            {
                PlayerPosition p = playersDisplay.positions[i];

                // Keyboard seats rely on the per-frame flags in InputState, while gamepad seats
                // compare against the state saved for that seat on the previous frame.
                if (p.pluggedIn)
                {
                    if (p.control == ControlType.Keys)
                    {
                        KeyboardState k = Keyboard.GetState();

                        // A joined seat can only change fighter and an unjoined seat can only
                        // join, so the A press that joins does not also move the selection.
                        if ((colMan.players.objects[p.playerObjectIndex] as PlayerObject).inGame)
                        {
                            if (input.KeyboardLeft)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelectMove");
                                playersDisplay.AdvanceFighter(i, -1);
                            }
                            else if (input.KeyboardRight)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelectMove");
                                playersDisplay.AdvanceFighter(i, 1);
                            }
                        }
                        else
                        {
                            if (input.KeyBoardA)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelect");
                                (colMan.players.objects[p.playerObjectIndex] as PlayerObject).inGame = true;
                            }
                        }
                    }
                    else
                    {
                        GamePadState padState = GamePad.GetState(p.playerInputIndex);

                        if ((colMan.players.objects[p.playerObjectIndex] as PlayerObject).inGame)
                        {
                            // A press registers only on the frame the button goes from released to
                            // pressed, so holding the D-pad moves one fighter, not one per frame.
                            if (padState.DPad.Left == ButtonState.Pressed && p.oldPadState.DPad.Left == ButtonState.Released)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelectMove");
                                playersDisplay.AdvanceFighter(i, -1);
                            }
                            else if (padState.DPad.Right == ButtonState.Pressed && p.oldPadState.DPad.Right == ButtonState.Released)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelectMove");
                                playersDisplay.AdvanceFighter(i, 1);
                            }
                        }
                        else
                        {
                            if (padState.Buttons.A == ButtonState.Pressed && p.oldPadState.Buttons.A == ButtonState.Released)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelect");
                                (colMan.players.objects[p.playerObjectIndex] as PlayerObject).inGame = true;
                            }
                        }

                        // Stored after the checks, so the next frame's comparison sees this
                        // frame's buttons.
                        playersDisplay.SaveGamepadState(i, padState);
                    }
                }
                else
                {
                    (colMan.players.objects[p.playerObjectIndex] as PlayerObject).inGame = false;
                }
            }
        }

        #endregion

        #region Draw

        #endregion

        #region Other

        /// <summary>
        /// Called by LoadingScreen once the other screens have gone.
        /// </summary>
        void LoadGameplayScreen(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new GameplayScreen());
        }

        #endregion
    }
}
