/*
 * Runs the fighter-select screen for the four seats shown by PlayerDisplay. Each frame, a
 * plugged-in seat can join by pressing A and, once joined, cycle its fighter with left and right,
 * while an unplugged seat is marked out of the game. Starting the game copies every seat's input
 * index, control type and fighter into the matching PlayerObject in colMan, then hands over to
 * LoadingScreen, which later calls LoadGameplayScreen. Draw shows the seats and, for joined seats,
 * the chosen fighter's name.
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
    class PlayerSelectScreen:GameScreen
    {
        #region Fields

        ContentManager content;

        PlayerDisplay playersDisplay;

        #endregion

        #region Initialization


        /// <summary>
        /// Sets up the screen transitions and the player display.
        /// </summary>
        public PlayerSelectScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            playersDisplay = new PlayerDisplay();
        }


        /// <summary>
        /// Loads graphics content for the player display.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // The content manager is created once and reused on later loads.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            playersDisplay.LoadContent(content, ScreenManager.GraphicsDevice);
        }


        /// <summary>
        /// Frees graphics content.
        /// </summary>
        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Content is kept when only part of the graphics is unloaded.
            if (unloadAllContent)
                content.Unload();
        }


        #endregion

        #region Update


        /// <summary>
        /// Updates the screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
            bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {

            }
        }


        /// <summary>
        /// Responds to input.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if(input == null)
                throw new ArgumentNullException("input");

            // Pause exits the screen but does not return, so start and seat input are still
            // processed in the same frame.
            if (input.PauseGame)
            {
                ExitScreen();
            }
            
            if(input.StartGame)
            {
                // Selections must be copied before LoadingScreen.Load, because that call tells
                // this screen to exit.
                PreloadPlayers();
                LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadGameplayScreen), true);
            }

            playersDisplay.GetXboxStates();

            HandlePositionInput(input);
        }

        private void PreloadPlayers()
        {
            foreach (PlayerPosition p in playersDisplay.positions)
            {
                // Each seat maps to a player slot through playerObjectIndex. Every seat is copied,
                // whether it joined or not.
                PlayerObject playerObject = ScreenManager.colMan.players.objects[p.playerObjectIndex] as PlayerObject;
                
                playerObject.inputIndex = p.playerInputIndex;
                playerObject.controlType = p.control;
                playerObject.fighterNumber = p.fighterNumber;
            }
        }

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
                        GamePadState g = GamePad.GetState(p.playerInputIndex);

                        if ((colMan.players.objects[p.playerObjectIndex] as PlayerObject).inGame)
                        {
                            // A press registers only on the frame the button goes from released to
                            // pressed, so holding the D-pad moves one fighter, not one per frame.
                            if (g.DPad.Left == ButtonState.Pressed && p.oldGamePadState.DPad.Left == ButtonState.Released)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelectMove");
                                playersDisplay.AdvanceFighter(i, -1);
                            }
                            else if (g.DPad.Right == ButtonState.Pressed && p.oldGamePadState.DPad.Right == ButtonState.Released)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelectMove");
                                playersDisplay.AdvanceFighter(i, 1);
                            }
                        }
                        else
                        {
                            if (g.Buttons.A == ButtonState.Pressed && p.oldGamePadState.Buttons.A == ButtonState.Released)
                            {
                                ScreenManager.colMan.soundBank.PlayCue("PlayerSelect");
                                (colMan.players.objects[p.playerObjectIndex] as PlayerObject).inGame = true;
                            }
                        }

                        // Stored after the checks, so the next frame's comparison sees this
                        // frame's buttons.
                        playersDisplay.SaveGamepadState(i, g);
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


        /// <summary>
        /// Draws the player select screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Using TransitionAlpha as the colour's alpha fades the seats and names in and out
            // with the screen transition.
            byte fade = TransitionAlpha;

            Color c = new Color(255, 255, 255, fade);

            ScreenManager.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            playersDisplay.DrawPlayerPositions(ScreenManager.SpriteBatch, c, ScreenManager.colMan);

            //draw player select names
            foreach (PlayerPosition p in playersDisplay.positions)
            {
                if (p.pluggedIn)
                {
                    if ((ScreenManager.colMan.players.objects[p.playerObjectIndex] as PlayerObject).inGame)
                    {
                        Fighter fighter = playersDisplay.fighters[p.fighterNumber];
                        Rectangle vp = p.viewPort;
                        Vector2 size = new Vector2(vp.Width, 0);
                        Vector2 offset = new Vector2(vp.Left, vp.Top + vp.Height * 0.9f);

                        Vector2 temp = ScreenManager.Font.MeasureString(fighter.name);
                        Vector2 position = (size - temp) / 2 + offset;

                        ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, fighter.name, position, c,
                            0, Vector2.Zero, 1,
                            SpriteEffects.None, 0);
                    }
                }
            }

            ScreenManager.SpriteBatch.End();
        }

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
