/*
 * Drops up to three award images from above the screen onto podium spots, then draws them with
 * icons for the chosen class and setting. The constructor randomises each slot's start height and
 * speed. Update accelerates each falling slot by 1 per call, clamps it at its target, plays a
 * sound once, and marks it landed with a velocity of -1. Draw places each image at its slot's
 * current height. Both methods expect exactly three galdalors, since they index by slot and by 2
 * minus the award number.
 */
namespace DrasaZo
{
    /// <summary>
    /// Presentation widget for post race, the podium awards
    /// </summary>
    public class PodiumAwards
    {
        /// <summary>
        /// Screen Y per slot, starting between -399 and -200, which is above the top edge.
        /// </summary>
        int[] Y = new int[3];
        /// <summary>
        /// Per-slot fall speed, starting at 0 to 9; -1 means landed and stops further updates.
        /// </summary>
        int[] Vel = new int[3];
        /// <summary>
        /// Landing height above the podium top per slot; slot 1 lands highest at 160.
        /// </summary>
        int[] AwardOffsets = new int[] { 80, 160, 110 };
        /// <summary>
        /// Award drawn in each slot; galdalors[2 - award] is the figure whose controller decides
        /// whether the slot shows.
        /// </summary>
        int[] Awards = new int[] { 0, 2, 1 };

        public PodiumAwards()
        {
            var random = new System.Random();
            for (int i = 0; i < 3; i++)
            {
                Y[i] = -200 - random.Next(200);
                Vel[i] = random.Next(10);
            }
        }
        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sBatch, Microsoft.Xna.Framework.Graphics.Color c, DancingGaldalor[] galdalors)
        {
            var viewPort = GameStateManagement.ScreenManager.colMan.device.Viewport;
            Microsoft.Xna.Framework.Vector2 pos = new Microsoft.Xna.Framework.Vector2(viewPort.Width / 2, viewPort.Height / 2 + 260);
            int xOff = 220;
            // For example, at a width of 1280, pos.X is 640 and bPos.X is 310, so slots land at
            // 310, 530 and 750. Y is zeroed so Y[i] acts as an absolute screen row.
            Microsoft.Xna.Framework.Vector2 bPos = pos - new Microsoft.Xna.Framework.Vector2(3 * xOff / 2, 100);
            bPos.Y = 0;
            for (int i = 0; i < galdalors.Length; i++)
            {
                DancingGaldalor d = galdalors[2 - Awards[i]];
                if (d.player != null && d.player.controlType.IsHuman)
                {
                    sBatch.Draw(GameStateManagement.ScreenManager.colMan.awards[Awards[i]], bPos + new Microsoft.Xna.Framework.Vector2(xOff * i, Y[i]), c);
                }
            }
            // Icons appear only when the Series value is below 2: the class icon left of centre
            // and the group 3 setting icon right of it.
            if ((int)GameStateManagement.ScreenManager.colMan.options.Series < 2)
            {
                Microsoft.Xna.Framework.Rectangle rec = new Microsoft.Xna.Framework.Rectangle((int)pos.X - 100, (int)pos.Y - 50, 100, 100);
                Microsoft.Xna.Framework.Graphics.Texture2D tex = GameStateManagement.ScreenManager.colMan.GameSettings.Groups[1].Items[(int)GameStateManagement.ScreenManager.colMan.options.Class].Tex;
                sBatch.Draw(tex, rec, c);
                Microsoft.Xna.Framework.Rectangle rec2 = new Microsoft.Xna.Framework.Rectangle((int)pos.X, (int)pos.Y - 50, 100, 100);
                // Only active items 0 to 2 have an icon drawn.
                if (GameStateManagement.ScreenManager.colMan.GameSettings.Groups[3].ActiveItemIndex > -1 &&
                    GameStateManagement.ScreenManager.colMan.GameSettings.Groups[3].ActiveItemIndex < 3)
                {
                    Microsoft.Xna.Framework.Graphics.Texture2D tex2 = GameStateManagement.ScreenManager.colMan.GameSettings.Groups[3].Items[
                        GameStateManagement.ScreenManager.colMan.GameSettings.Groups[3].ActiveItemIndex].Tex;
                    sBatch.Draw(tex2, rec2, c);
                }
            }
        }

        internal void Update(float deltaTime, DancingGaldalor[] galdalors)
        {
            var viewPort = GameStateManagement.ScreenManager.colMan.device.Viewport;
            var y = viewPort.Height / 2 + 260;
            // For example, at a height of 720, podiumY is 520 and slot 1 lands at 360.
            var podiumY = y - 100;
            for (int i = 0; i < galdalors.Length; i++)
            {
                DancingGaldalor d = galdalors[2 - Awards[i]];
                if (d.player != null && d.player.controlType.IsHuman)
                {
                    if (Vel[i] > -1)
                    {
                        // Speed grows before the move, so a slot starting at 0 falls 1, 2, 3
                        // pixels on successive calls.
                        Vel[i]++;
                        Y[i] += Vel[i];
                        int targetY = podiumY - AwardOffsets[i];
                        if (Y[i] > targetY)
                        {
                            Y[i] = targetY;
                            // Setting -1 stops the slot, so the sound plays exactly once per
                            // landing.
                            Vel[i] = -1;
                            GameStateManagement.ScreenManager.colMan.audioManager.soundBank.PlayCue("DropAward");
                        }
                    }
                }
            }
        }
    }
}
