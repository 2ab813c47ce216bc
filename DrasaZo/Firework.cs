/*
 * Runs a simple fireworks display. FireWorks launches a new rocket every 1.5 seconds, and each
 * Firework climbs and trails smoke. When its life runs out, it plays an explosion cue and bursts.
 * Rockets, smoke and bursts all go through the shared particle system on the screen manager's
 * collection manager, which FireWorks also updates and draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace DrasaZo
{
    public class Firework
    {
        public Vector3 Pos;
        public Vector3 Vel;
        public float TickCount;
        public float LifeSpan;

        internal bool Update(float deltaTime)
        {
            Pos += new Vector3(Vel.X * deltaTime, Vel.Y * deltaTime, Vel.Z * deltaTime);
            // Position moves before velocity is slowed. With Vel.Z = 10 and 5 per second of
            // slowing, a rocket has nearly stopped rising by the end of its 2-second life, about
            // 10 units up.
            Vel.Z -= 5 * deltaTime;
            GameStateManagement.ScreenManager.colMan.particles.NewSmoke(Pos, Vector3.Zero);
          
            TickCount += deltaTime;
            if (TickCount > LifeSpan)
            {
                GameStateManagement.ScreenManager.colMan.audioManager.soundBank.PlayCue("ExplodeSecondary");
                GameStateManagement.ScreenManager.colMan.particles.NewFirework(Pos);
                return true;
            }
            return false;
        }
    }

    public class FireWorks
    {

        float tickCount = 0f;
        Vector3 basePos = new Vector3(0f, 10f, -10f);

        List<Firework> items = new List<Firework>();
        Random rand = new Random();

        

        public void Update(float deltaTime)
        {
            tickCount += deltaTime;
            // Iterating backwards lets finished rockets be removed without skipping the one after
            // them.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Firework f = items[i];
                if (f.Update(deltaTime))
                {
                    items.Remove(f);
                }
            }
            GameStateManagement.ScreenManager.colMan.particles.Update(deltaTime);
            if (tickCount > 1.5f)
            {
                Firework f = new Firework();
                // rand.Next(10) - 5 gives offsets from -5 to 4 on each axis.
                f.Pos = basePos + new Vector3(rand.Next(10) - 5f,
                    rand.Next(10) - 5f, rand.Next(10) - 5f);
                f.Vel = new Vector3(0f, 0f, 10f);
                f.LifeSpan = 2f;
                items.Add(f);
                tickCount = 0f;
            }

        }

        public void Draw(Matrix view, Matrix proj)
        {       
            GameStateManagement.ScreenManager.colMan.particles.PreDraw();
            GameStateManagement.ScreenManager.colMan.particles.Draw(view, proj);
        }
    }
}
