/*
 * Keeps one player's party-mode point entries and draws them as a column. SetListCentre sets the
 * column's target centre and centres each entry's target X on it. Update eases the column and
 * every entry towards their targets. Draw renders the player's name above the entries, each
 * entry's text at its current position, and the sum of all points at the bottom, each with a drop
 * shadow.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class PartyPointCollection : System.Collections.Generic.List<PartyPoints>
    {
        /// <summary>
        /// Summed again on every read, and zero for an empty list.
        /// </summary>
        public int Total => this.Sum(pp => pp.Points);

        public float TargetX = 0f;
        public float CurrentX = 0f;
        SpriteFont font = GameStateManagement.ScreenManager.FontSmall;

        public void Update(float deltaTime)
        {
            // Exponential easing closes 5 * deltaTime of the remaining gap each frame. For
            // example, with deltaTime 0.016 and a gap of 100, CurrentX moves 8 pixels.
            CurrentX += (TargetX - CurrentX) * 5f * deltaTime;
            foreach (PartyPoints pp in this)
            {
                pp.Pos += (pp.TargetPos - pp.Pos) * 5f * deltaTime;
            }
        }

        public void Draw(SpriteBatch sBatch, PlayerObject player, Color c, Color sc)
        {
            // The party-control panel is drawn only for the player holding control in a Party
            // series, 20 pixels left of the column centre and 20 from the top.
            if (GameStateManagement.ScreenManager.colMan.options.Series == GameSeries.Party && GameStateManagement.ScreenManager.colMan.options.PlayerWithControl == player)
            {
                GameStateManagement.ScreenManager.colMan.resultsTable.DrawPartyControl(sBatch, new Vector2((int)CurrentX - 20, 20));
            }

            string text = player.Name;
            // The name is centred on CurrentX at the top of a listHeight (468) pixel block, which
            // is centred vertically in the viewport.
            Vector2 offset = new Vector2(
            CurrentX - font.MeasureString(text).X / 2f,
            ((GameStateManagement.ScreenManager.colMan.device.Viewport.Height - PartyPoints.listHeight) / 2));
            // Draw the drop shadow first.
            sBatch.DrawString(font, text, offset + GameStateManagement.ScreenManager.ShadowOffset, sc);
            // Draw the text itself.
            sBatch.DrawString(font, text, offset, new Color(player.Colour, c.A));
            foreach (PartyPoints pp in this)
            {
                // Draw the drop shadow first.
                sBatch.DrawString(font, pp.Text, pp.Pos + GameStateManagement.ScreenManager.ShadowOffset, sc);
                // Draw the text itself.
                sBatch.DrawString(font, pp.Text, pp.Pos, c);
            }
            text = Total.ToString();
            // The total sits on the block's last row: its top plus listHeight minus
            // listItemHeight, which is 429 pixels below the name.
            offset = new Vector2(
                CurrentX - font.MeasureString(text).X / 2f,
                ((GameStateManagement.ScreenManager.colMan.device.Viewport.Height - PartyPoints.listHeight) / 2 + PartyPoints.listHeight - PartyPoints.listItemHeight));
            // Draw the drop shadow first.
            sBatch.DrawString(GameStateManagement.ScreenManager.FontSmall, text, offset + GameStateManagement.ScreenManager.ShadowOffset, sc);
            // Draw the text itself.
            sBatch.DrawString(GameStateManagement.ScreenManager.FontSmall, text, offset, c);
        }

        public void SetListCentre(int x)
        {
            TargetX = x;
            foreach (PartyPoints pp in this)
            {
                // Only X is set here, so each entry's target Y keeps whatever value it already
                // had.
                pp.TargetPos.X = x - font.MeasureString(pp.Text).X / 2f;
            }
        }
    }

    /// <summary>
    /// One row of the column. Text is what is drawn, Points feeds Total, and Pos eases towards
    /// TargetPos in PartyPointCollection.Update.
    /// </summary>
    public class PartyPoints
    {
        public string Text;
        public int Points;
        public const int listWidth = 200;
        public const int halfListWidth = 100;
        public const int listItemHeight = 39;
        public const int listHeight = 468;
        public Vector2 TargetPos;
        public Vector2 Pos;

        public PartyPoints()
        {
        }
    }
}
