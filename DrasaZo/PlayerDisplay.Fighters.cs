/*
 * Runs the four-way split-screen fighter selection display. DrawPlayerPositions must come after
 * LoadContent, because it uses the graphics device and textures stored there. Each screen quarter
 * is a PlayerPosition slot holding its input source, connection state and chosen fighter, and
 * callers change these through AdvanceFighter and SaveGamepadState. When drawing, the player
 * collection decides whether a connected slot shows its fighter or a prompt.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    partial class PlayerDisplay
    {

        Texture2D[] fighterTextures;
        public Fighter[] fighters;
        /// <summary>
        /// Fighters are numbered 0 to fighterCount-1, and both the fighter data and the texture
        /// folders use that same number.
        /// </summary>
        int fighterCount;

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
        public void SaveGamepadState(int positionNumber, GamePadState padState)
        {
            positions[positionNumber].oldPadState = padState;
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
                        // in it: a 640x360 quarter at (0,0) gives side = 270 and a frame at (185, 45,
                        // 270, 270).
                        int side = (int)(pos.viewPort.Height * 0.75f);
                        int halfSide = side / 2;

                        int centreX = pos.viewPort.X + pos.viewPort.Width / 2;
                        int centreY = pos.viewPort.Y + pos.viewPort.Height / 2;

                        Rectangle fighterFrame = new Rectangle(centreX - halfSide, centreY - halfSide, side, side);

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
