/*
 * Drives one player's fighter. The hit, landing and death overrides adjust weapon level, score and
 * effects, landing from a falling punch spawns the ground-pound wave, and DrawHealth writes score
 * digits and a life bar into a corner of colMan.Grid.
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

using Box2D.Physics;
using Box2D;
using GameStateManagement;
#endregion

namespace DrasaZo
{
    /// <summary>
    /// A player-controlled fighter with its input, movement, score and health display.
    /// </summary>
    public partial class PlayerObject : ModelObject
    {
        float shotCount1, shotCount2;
        bool shooting1, shooting2;
        public bool pluggedIn;

        public int currentWeaponLevel;

        bool healthChange;
        public string fighterName = "Test";

        public Color colour;

        FloorsObject newCube;
        Vector2 newCubePos;

        #region Movement

        #endregion

        #region Collisions

        public override void DoObjectCollisions(ref CollectionManager colMan, int objNumber)
        {
        }

        #endregion

        #region Draw

        /// <summary>
        /// Players 1 to 4 own the four corners of the grid, and xDir and yDir point inward from
        /// that corner along the row and the column.
        /// </summary>
        private void DrawHealth(ref CollectionManager colMan)
        {
            int screenX = 0, screenY = 0, xDir = 1, yDir = 1;
            if (healthChange)
            {
                switch (pNumber)
                {
                    case 1:
                        screenX = 0;
                        screenY = 0;
                        xDir = 1;
                        break;
                    case 2:
                        screenX = Grid.gridX - 1;
                        screenY = 0;
                        xDir = -1;
                        break;
                    case 3:
                        screenX = 0;
                        screenY = Grid.gridY - 1;
                        xDir = 1;
                        yDir = -1;
                        break;
                    case 4:
                        screenX = Grid.gridX - 1;
                        screenY = Grid.gridY - 1;
                        xDir = -1;
                        yDir = -1;
                        break;
                }

                string scoreText = this.score.ToString();
                // Fifteen cells beside the corner hold the score, with each digit stored as 54
                // plus its value and unused cells as 0. Right-hand corners walk leftwards and take
                // digits from the end, so the number still reads left to right. For player 2 with
                // score 123, gridX - 2 gets 3, gridX - 3 gets 2 and gridX - 4 gets 1.
                for (int i = 0; i < 15; i++)
                {
                    if (i < scoreText.Length)
                    {
                        if (xDir > 0)
                        {
                            colMan.Grid.map[screenX + xDir + i * xDir, screenY] = 54 + Convert.ToInt32(scoreText[i].ToString());
                        }
                        else
                        {
                            colMan.Grid.map[screenX + xDir + i * xDir, screenY] = 54 + Convert.ToInt32(scoreText[scoreText.Length - 1 - i].ToString());
                        }
                    }
                    else
                    {
                        colMan.Grid.map[screenX + xDir + i * xDir, screenY] = 0;
                    }
                }

                // The column from the corner holds maxLife cells: a cell below the current life is
                // 7, and the rest are random values from 0 to 3. pendingChanges is set on the grid
                // for each cell.
                for (int i = 0; i < maxLife; i++)
                {
                    if (life > i)
                    {
                        colMan.Grid.map[screenX, screenY + i * yDir] = 7;
                    }
                    else
                    {
                        colMan.Grid.map[screenX, screenY + i * yDir] = (int)(colMan.rand.NextDouble() * 4);
                    }
                    
                    colMan.Grid.pendingChanges = true;
                }
            }
        }

        #endregion

        #region Hit

        /// <summary>
        /// Any bullet hit counts as one Hit whatever its power, and 0 is always returned.
        /// </summary>
        public override int HitBullet(ref CollectionManager colMan, int power, int source)
        {
            Hit(ref colMan, source);

            return 0;
        }

        /// <summary>
        /// Each hit drops the weapon level by one, never below 0, and sets healthChange before the
        /// base hit handling runs.
        /// </summary>
        protected override void Hit(ref CollectionManager colMan, int source)
        {
            //reduce weapon level!
            currentWeaponLevel--;
            if (currentWeaponLevel < 0)
            {
                currentWeaponLevel = 0;
            }
            colMan.soundBank.PlayCue("HitPlayer");
            healthChange = true;
            base.Hit(ref colMan, source);
        }

        public override void kill(ref CollectionManager colMan, int source)
        {
            // The score is cleared before base.kill runs.
            score = 0;
            base.kill(ref colMan, source);
        }

        protected override void HitFloor(ref CollectionManager colMan, float vel)
        {
            // Only a landing from a non-standing state makes smoke at the feet, sized by vel / 4.
            // If that landing ends a falling punch, a wave of strength vel / 100 is spawned, so a
            // landing at 50 gives 0.5.
            if (movement.state != PlayerState.Standing)
            {
                colMan.effects.New(x, y - sizeY, z, vel / 4, EffectType.Smoke);
                if (movement.pose == PlayerPose.FallPunch)
                {
                    colMan.waves.New(x, y, z, vel / 100);
                }

                movement.state = PlayerState.Standing;
            }

            // The pose is reset on every floor contact: a charge above 0.5 keeps the charge pose,
            // otherwise the fighter stands.
            if (movement.chargeCount > 0.5f)
            {
                movement.pose = PlayerPose.charge;
            }
            else
            {
                movement.pose = PlayerPose.Stand;
            }

            base.HitFloor(ref colMan, vel);
        }

        protected override void HitWall(ref CollectionManager colMan)
        {
            base.HitWall(ref colMan);
        }

        #endregion
    }
}
