using System;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    /// <summary>
    /// The race HUD drawn in each human player's viewport: the start lights during the
    /// countdown, race position, laps and lap times, hit points, coins, items and the player's
    /// message.
    /// </summary>
    public class ScoreDisplay
    {
        /// <summary>
        /// Indexed by lapPosition or LastRacePosition; 8 is did not finish.
        /// </summary>
        public static string[] positions = { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th", "DNF" };

        public Texture2D coin;
        public Texture2D heart;
        /// <summary>
        /// The lights for 1, 2 and 3, so the countdown shows index 2, then 1, then 0.
        /// </summary>
        public Texture2D[] startTextures = new Texture2D[3];

        int light = -1;
        float lightTime = 0f;

        public ScoreDisplay()
        {
        }

        public void LoadContent(ContentManager content)
        {
            coin = content.Load<Texture2D>(@"Content\Img\Coin");
            heart = content.Load<Texture2D>(@"Content\Img\Heart");
            for (int i = 0; i < startTextures.Length; i++)
            {
                startTextures[i] = content.Load<Texture2D>(@"Content\Img\Start" + (i + 1));
            }
        }

        public void StartRace()
        {
            light = -1;
            lightTime = 0f;
        }

        /// <summary>
        /// The race state follows 4 seconds of PreRace, so seconds 1, 2 and 3 of levelTickCount
        /// show the lights 3, 2 and 1. Returns the startTextures index, or -1 when no light shows.
        /// </summary>
        int CurrentLight()
        {
            CollectionManager colMan = ScreenManager.colMan;
            if (colMan.options.State != GameState.PreRace)
                return -1;
            int time = (int)colMan.levelTickCount;
            if (time < 1 || time > 3)
                return -1;
            return 3 - time;
        }

        public void Update(float deltaTime)
        {
            int newLight = CurrentLight();
            if (newLight != light)
            {
                light = newLight;
                lightTime = 0f;
            }
            lightTime += deltaTime;
        }

        public void DrawScores(int pNumber, SpriteBatch sBatch, Rectangle safeRect, Rectangle rect, Color c)
        {
            PlayerObject player = (PlayerObject)ScreenManager.colMan.players.objects[pNumber];
            GameOptions options = ScreenManager.colMan.options;
            Color shadow = new Color(Color.Black, c.A);

            if (player.state == GameState.PreRace || player.state == GameState.Race || player.state == GameState.Finished)
            {
                // hit points and coins, below the party HUD name
                Vector2 pos = new Vector2(safeRect.Left + 10, safeRect.Top + 50);
                int hitPoints = player.Car.HitPoints - player.movement.carDet.hitCount;
                for (int i = 0; i < hitPoints; i++)
                {
                    sBatch.Draw(heart, pos + new Vector2(i * heart.Width, 0), c);
                }

                pos.Y += heart.Height + 5;
                sBatch.Draw(coin, pos, c);
                DrawText(sBatch, ScreenManager.FontSmall, " x " + player.galdalorMeter, pos + new Vector2(coin.Width, 0), c, shadow);

                // position, laps and lap times, top right
                float y = safeRect.Top + 10;
                if (options.GameType == GameType.Race || options.GameType == GameType.Drag ||
                    (options.GameType == GameType.Battle && player.state == GameState.Finished))
                {
                    y = DrawRightAligned(sBatch, ScreenManager.Font, positions[player.lapPosition], safeRect.Right - 10, y, c, shadow);
                }
                if (options.GameType == GameType.Race)
                {
                    int lap = Math.Min(player.lapCount, options.LapCount);
                    y = DrawRightAligned(sBatch, ScreenManager.FontSmall, "Lap " + lap + "/" + options.LapCount, safeRect.Right - 10, y, c, shadow);
                }
                foreach (string lapTime in player.LapTimeStrings)
                {
                    y = DrawRightAligned(sBatch, ScreenManager.FontSmall, lapTime, safeRect.Right - 10, y, c, shadow);
                }

                // items, bottom left, the selected one larger with its name
                if (options.GameType == GameType.Race || options.GameType == GameType.Battle)
                {
                    for (int i = 0; i < player.ItemCount; i++)
                    {
                        Vector2 itemPos = new Vector2(safeRect.Left + 42 + i * 66, safeRect.Bottom - 42);
                        if (i == player.currentWeapon)
                            player.items[i].DrawSelect(sBatch, itemPos, c);
                        else
                            player.items[i].Draw(sBatch, itemPos, c);
                    }
                    if (player.items[player.currentWeapon].subType > 0)
                    {
                        Vector2 namePos = new Vector2(safeRect.Left + 10, safeRect.Bottom - 84 - ScreenManager.FontSmall.MeasureString(" ").Y);
                        DrawText(sBatch, ScreenManager.FontSmall, player.items[player.currentWeapon].Def.Name, namePos, c, shadow);
                    }
                }

                // start lights, centred in the viewport
                if (player.state == GameState.PreRace && light > -1)
                {
                    Texture2D tex = startTextures[light];
                    Vector2 centre = new Vector2(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                    float scale = 1f + 0.5f * Math.Max(0f, 1f - lightTime * 4f);
                    sBatch.Draw(tex, centre, null, Color.White, 0f, new Vector2(tex.Width / 2, tex.Height / 2), scale, SpriteEffects.None, 0f);
                    string count = (light + 1).ToString();
                    Vector2 size = ScreenManager.Font.MeasureString(count);
                    DrawText(sBatch, ScreenManager.Font, count, centre - size / 2, Color.White, shadow);
                }

                // the message PlayerObject.SetMessage sets, until it times out
                if (player.message.Length > 0)
                {
                    Vector2 size = ScreenManager.Font.MeasureString(player.message);
                    Vector2 messagePos = new Vector2(rect.X + (rect.Width - size.X) / 2, rect.Y + rect.Height / 3 - size.Y / 2);
                    DrawText(sBatch, ScreenManager.Font, player.message, messagePos, c, shadow);
                }
            }
        }

        void DrawText(SpriteBatch sBatch, SpriteFont font, string text, Vector2 pos, Color c, Color shadow)
        {
            sBatch.DrawString(font, text, pos + ScreenManager.ShadowOffset, shadow);
            sBatch.DrawString(font, text, pos, c);
        }

        /// <summary>
        /// Draws text ending at right and returns the top of the next line.
        /// </summary>
        float DrawRightAligned(SpriteBatch sBatch, SpriteFont font, string text, float right, float top, Color c, Color shadow)
        {
            Vector2 size = font.MeasureString(text);
            DrawText(sBatch, font, text, new Vector2(right - size.X, top), c, shadow);
            return top + size.Y;
        }
    }
}
