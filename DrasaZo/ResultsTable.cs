/*
 * Draws the round results board: a centred table texture, one numbered row per entry in
 * roundTypes, and each in-party player's PartyPoints on top. Update passes the frame time to those
 * same PartyPoints objects. LoadContent must run before Draw, because it loads both textures and
 * computes topLeft from the current viewport. DrawPartyControl eases a "has control" marker toward
 * a target position it is given on each call.
 */
using System.Collections.Generic;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using BloomPostprocess;

namespace DrasaZo
{
    public class ResultsTable
    {
        public Texture2D table;
        public Texture2D hasControlTexture;
        /// <summary>
        /// Each string becomes one numbered row, in list order, with numbers starting at 1.
        /// </summary>
        public List<string> roundTypes = new List<string>();
        Vector2 topLeft;
        Vector2 partyControlPos = Vector2.Zero;

        public ResultsTable()
        {
        }

        public void LoadContent(ContentManager content)
        {
            hasControlTexture = content.Load<Texture2D>("Content/PlayerSelect/HasControl");
            table = content.Load<Texture2D>("Content/Misc/RoundResultsTable");
            Viewport vp = ScreenManager.colMan.device.Viewport;
            // Centres the table using integer division and raises it 3 pixels. On a 1280×720
            // viewport, a 600-pixel-wide table gets X = 340.
            topLeft = new Vector2((vp.Width - table.Width) / 2, (vp.Height - table.Height) / 2 - 3);
        }

        public void Draw(SpriteBatch sBatch, Color c, Color sc)
        {
            sBatch.Draw(table, topLeft, c);
            int i = 1;
            // The text takes its alpha from c, so the rows fade in and out with the table.
            Color textColor = new Color(Color.LightGray, c.A);
            foreach (string rt in roundTypes)
            {
                // Row Y uses a fixed 468-pixel height, not table.Height, with rows 39 pixels
                // apart. At 720 pixels high, row 1 sits at 126 + 39 = 165 and row 2 at 204.
                Vector2 tPos = new Vector2(topLeft.X + 5, (ScreenManager.colMan.device.Viewport.Height - PartyPoints.listHeight) / 2 + PartyPoints.listItemHeight * (i));
                // The shadow is drawn first, at the shadow offset in colour sc, so the main text
                // lands on top of it.
                sBatch.DrawString(ScreenManager.FontSmall, i.ToString(), tPos + ScreenManager.ShadowOffset, sc);
                sBatch.DrawString(ScreenManager.FontSmall, i.ToString(), tPos, textColor);
                tPos = new Vector2(topLeft.X + 30, (ScreenManager.colMan.device.Viewport.Height - PartyPoints.listHeight) / 2 + PartyPoints.listItemHeight * (i));
                sBatch.DrawString(ScreenManager.FontSmall, rt, tPos + ScreenManager.ShadowOffset, sc);
                sBatch.DrawString(ScreenManager.FontSmall, rt, tPos, textColor);

                i++;
            }
            foreach (PlayerObject p in ScreenManager.colMan.players.InPartyPlayers)
            {
                p.PartyPoints.Draw(sBatch, p, c, sc);
            }
        }

        internal void Update(float deltaTime)
        {
            foreach (PlayerObject p in ScreenManager.colMan.players.InPartyPlayers)
            {
                p.PartyPoints.Update(deltaTime);
            }
        }

        public void DrawPartyControl(SpriteBatch sBatch, Vector2 pos)
        {
            // Each call closes 25% of the remaining gap, with no scaling by frame time. The marker
            // starts at (0,0), so it first slides in from the top-left. For a target X of 100, X
            // goes 25, 43.75, 57.8 and so on.
            partyControlPos -= (partyControlPos - pos) * .25f;
            sBatch.Draw(hasControlTexture, partyControlPos, Color.White);
        }
    }
}
