/*
 * Runs the four-way split-screen fighter selection display. The constructor loads every fighter
 * through Loader, and LoadContent then loads the textures and lays out the slots.
 * DrawPlayerPositions must come after LoadContent, because it uses the graphics device and
 * textures stored there. Each screen quarter is a PlayerPosition slot holding its input source,
 * connection state and chosen fighter, and callers change these through GetXboxStates,
 * AdvanceFighter and SaveGamepadState. When drawing, the player collection decides whether a
 * connected slot shows its fighter or a prompt.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    class PlayerDisplay
    {
        Texture2D backgroundTexture;

        Texture2D plugTexture;
        Texture2D pressTexture;

        /// <summary>
        /// One slot per screen quarter, filled in by initPositions; each slot's playerObjectIndex
        /// (0 to 3) picks its entry in the player object collection.
        /// </summary>
        public PlayerPosition[] positions;

        Texture2D[] fighterTextures;
        public Fighter[] fighters;
        /// <summary>
        /// Fighters are numbered 0 to fighterCount-1, and both the fighter data and the texture
        /// folders use that same number.
        /// </summary>
        int fighterCount;

        GraphicsDevice graphicsDevice;

        public PlayerDisplay()
        {
            positions = new PlayerPosition[4];
            //Load the fighter count so that fighters aren't hard coded here
            fighterCount = Loader.LoadFighterCount(); 

            fighterTextures = new Texture2D[fighterCount];

            fighters = new Fighter[fighterCount];

            for(int i=0; i<fighterCount; i++)
            {
                fighters[i]=Loader.LoadFighter(i);
            }
            
        }

        public void LoadContent(ContentManager content, GraphicsDevice graphics)
        {
            graphicsDevice = graphics;

            initPositions(graphics.Viewport);

            backgroundTexture = content.Load<Texture2D>("Content/PlayerSelect/Background");

            plugTexture = content.Load<Texture2D>("Content/PlayerSelect/Plug");
            pressTexture = content.Load<Texture2D>("Content/PlayerSelect/Press");

            //Load the fighter textures for each fighter
            //This should be setup such that fighter 0 is "content/Fighters/0/Charge"
            //and so on...
            for (int i = 0; i < fighterCount; i++)
            {
                fighterTextures[i] = content.Load<Texture2D>(@"Content\Fighters\"+i+@"\Charge");
            }

        }

        /// <summary>
        /// Splits the viewport into quarters in reading order: slot 0 top-left, 1 top-right, 2
        /// bottom-left, 3 bottom-right. With a 1280x720 viewport each quarter is 640x360 and slot 3
        /// starts at (640, 360).
        /// </summary>
        private void initPositions(Viewport v)
        {
            int halfX = v.Width / 2;
            int halfY = v.Height / 2;

            positions[0].viewPort = new Rectangle(0, 0, halfX, halfY);
            positions[0].control = ControlType.Xbox;
            positions[0].playerInputIndex = PlayerIndex.One;
            positions[0].pluggedIn = false;
            positions[0].playerObjectIndex = 0;
            positions[0].fighterNumber = 0;

            positions[1].viewPort = new Rectangle(halfX, 0, halfX, halfY);
            positions[1].control = ControlType.Xbox;
            positions[1].playerInputIndex = PlayerIndex.Two;
            positions[1].pluggedIn = false;
            positions[1].playerObjectIndex = 1;
            positions[1].fighterNumber = 1;

            positions[2].viewPort = new Rectangle(0, halfY, halfX, halfY);
            positions[2].control = ControlType.Xbox;
            positions[2].playerInputIndex = PlayerIndex.Three;
            positions[2].pluggedIn = false;
            positions[2].playerObjectIndex = 2;
            positions[2].fighterNumber = 2;

            // The last slot is the keyboard player, so it is marked connected from the start and
            // GetXboxStates never changes it; its PlayerIndex.One is the same index as the first
            // gamepad slot.
            positions[3].viewPort = new Rectangle(halfX, halfY, halfX, halfY);
            positions[3].control = ControlType.Keys;
            positions[3].pluggedIn = true;
            positions[3].playerInputIndex = PlayerIndex.One;
            positions[3].playerObjectIndex = 3;
            positions[3].fighterNumber = 3;

            // Replaces the false pluggedIn values set above with the real gamepad connection
            // state.
            GetXboxStates();
        }

        /// <summary>
        /// Polls only the three gamepad slots; call it again to pick up controllers connected or
        /// removed after start.
        /// </summary>
        public void GetXboxStates()
        {
            positions[0].pluggedIn = GamePad.GetState(positions[0].playerInputIndex).IsConnected;
            positions[1].pluggedIn = GamePad.GetState(positions[1].playerInputIndex).IsConnected;
            positions[2].pluggedIn = GamePad.GetState(positions[2].playerInputIndex).IsConnected;
        }

        /// <summary>
        /// Steps a slot's fighter by inc and wraps once: with 4 fighters, 3 + 1 becomes 0 and 0 - 1
        /// becomes 3. Any value past the end resets to 0 rather than wrapping by the remainder, so
        /// 2 + 5 also gives 0.
        /// </summary>
        public void AdvanceFighter(int positionNumber, int inc)
        {
            positions[positionNumber].fighterNumber+=inc;
            if (positions[positionNumber].fighterNumber > fighterCount - 1)
            {
                positions[positionNumber].fighterNumber = 0;
            }
            else if (positions[positionNumber].fighterNumber < 0)
            {
                positions[positionNumber].fighterNumber = fighterCount - 1;
            }
        }

        /// <summary>
        /// Stores the given state on the slot; nothing in this class reads it back.
        /// </summary>
        public void SaveGamepadState(int positionNumber, GamePadState gState)
        {
            positions[positionNumber].oldGamePadState = gState;
        }

        public void DrawPlayerPositions(SpriteBatch spriteBatch, Color col,CollectionManager colMan)
        {
            // The background stretches over the whole current viewport, not just one quarter.
            Viewport vp = graphicsDevice.Viewport;
            Rectangle viewFrame=new Rectangle(0,0,vp.Width,vp.Height);
            spriteBatch.Draw(backgroundTexture, viewFrame, col);

            // pos is a copy of each slot and is only read here.
            foreach (PlayerPosition pos in positions)
            {
                // A connected slot shows its fighter only once its PlayerObject is in the game;
                // until then it shows the press prompt.
                if (pos.pluggedIn)
                {
                    //If the player has already been connected this game, then
                    //display what fighter they are controlling.
                    if ((colMan.players.objects[pos.playerObjectIndex] as PlayerObject).inGame)
                    {
                        // The fighter is a square three quarters of the quarter's height, centered
                        // in it: a 640x360 quarter at (0,0) gives w = 270 and a frame at (185, 45,
                        // 270, 270).
                        int w = (int)(pos.viewPort.Height * 0.75f);
                        int hW = w / 2;

                        int bX = pos.viewPort.X + pos.viewPort.Width / 2;
                        int bY = pos.viewPort.Y + pos.viewPort.Height / 2;

                        Rectangle fighterFrame = new Rectangle(bX - hW, bY - hW, w, w);

                        spriteBatch.Draw(fighterTextures[pos.fighterNumber], fighterFrame, col);
                    }
                    else
                    {
                        spriteBatch.Draw(pressTexture, pos.viewPort, col);
                    }
                }
                else
                {
                    // Disconnected slots show the plug prompt stretched over their whole quarter.
                    spriteBatch.Draw(plugTexture, pos.viewPort, col);
                }
            }
        }

    }
}
