/*
 * Holds one set of four wheels per kart, all drawn with the shared wheel model. New builds a
 * kart's WheelObject in the next slot. The kart places the four wheel matrices itself:
 * UpdateRotations, then Transform applies the kart's matrix. So the draws here use those matrices
 * as they are. Update finds where each wheel meets the ground from the kart's position and
 * heading. While the kart races it lays a skid from each wheel's old position to the new one.
 * It then stores the new positions as the old ones, which the kart reads for its floor test and
 * its wheel smoke.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public class WheelCollection : ModelCollection
    {
        public WheelCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, "PerPixelToon", 1, colMan)
        {
        }

        public void New(float size, float frontY, float backY, float offX, float height, PlayerObject player)
        {
            if (count < maxObjects)
            {
                // The object goes into slot count before base.New, so the base call resets this one.
                objects[count] = new WheelObject(new Vector2(size), 0, GetBones(0), frontY, backY, offX, height, player);
                base.New(player.x, player.y, player.z, false);
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            for (int i = 0; i < count; i++)
            {
                WheelObject wheels = objects[i] as WheelObject;
                PlayerObject p = wheels.player;
                CarDetails details = CarDetails.List[p.carIndex];

                // The kart's matrix without lean or body height, as PlayerObject.Transform hands it
                // to the wheels, so each point lies on the ground under its wheel.
                Matrix kart = Matrix.CreateScale(p.tSize) * Matrix.CreateRotationZ(MathHelper.ToRadians(p.rotZ)) * Matrix.CreateTranslation(p.position);
                Vector3 frontL = (details.baseFrontL * kart).Translation;
                Vector3 frontR = (details.baseFrontR * kart).Translation;
                Vector3 backL = (details.baseBackL * kart).Translation;
                Vector3 backR = (details.baseBackR * kart).Translation;

                if (p.inGame && !p.IsPodded && p.state == GameState.Race)
                {
                    colMan.backGround.AddSkid(new Skid(frontL, wheels.frontLOldPos, wheels.trailColour, deltaTime));
                    colMan.backGround.AddSkid(new Skid(frontR, wheels.frontROldPos, wheels.trailColour, deltaTime));
                    colMan.backGround.AddSkid(new Skid(backL, wheels.BackLOldPos, wheels.trailColour, deltaTime));
                    colMan.backGround.AddSkid(new Skid(backR, wheels.BackROldPos, wheels.trailColour, deltaTime));
                }

                wheels.frontLOldPos = frontL;
                wheels.frontROldPos = frontR;
                wheels.BackLOldPos = backL;
                wheels.BackROldPos = backR;
            }
        }

        /// <summary>
        /// Draws every visible wheel set into each human player's viewport.
        /// </summary>
        public override void Draw()
        {
            for (int i = 0; i < count; i++)
            {
                WheelObject wheels = objects[i] as WheelObject;
                if (wheels.active && wheels.IsVisible)
                {
                    float saturation = wheels.player.saturation;
                    DrawModel(device, wheels.frontL, techniques[0], 0, wheels.maskColour, wheels.isMasked, saturation);
                    DrawModel(device, wheels.frontR, techniques[0], 0, wheels.maskColour, wheels.isMasked, saturation);
                    DrawModel(device, wheels.backL, techniques[0], 0, wheels.maskColour, wheels.isMasked, saturation);
                    DrawModel(device, wheels.backR, techniques[0], 0, wheels.maskColour, wheels.isMasked, saturation);
                }
            }
        }

        public override void Draw(Matrix viewProj)
        {
            for (int i = 0; i < count; i++)
            {
                WheelObject wheels = objects[i] as WheelObject;
                if (wheels.active && wheels.IsVisible)
                {
                    Draw(device, viewProj, wheels);
                }
            }
        }

        /// <summary>
        /// Draws one wheel set with the given camera, whether or not it is visible in the race.
        /// </summary>
        public void Draw(GraphicsDevice gDevice, Matrix viewProj, WheelObject wheels)
        {
            float saturation = wheels.player.saturation;
            DrawModel(gDevice, viewProj, wheels.frontL, techniques[0], 0, wheels.maskColour, wheels.isMasked, saturation);
            DrawModel(gDevice, viewProj, wheels.frontR, techniques[0], 0, wheels.maskColour, wheels.isMasked, saturation);
            DrawModel(gDevice, viewProj, wheels.backL, techniques[0], 0, wheels.maskColour, wheels.isMasked, saturation);
            DrawModel(gDevice, viewProj, wheels.backR, techniques[0], 0, wheels.maskColour, wheels.isMasked, saturation);
        }
    }
}
