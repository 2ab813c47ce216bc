/*
 * Drives one player's fighter. Each frame Update reads that player's PlayerInput through
 * colMan.controls, lets PlayerMovement change state and pose, runs the shared ModelObject update,
 * applies shockwaves, and fires a shot on a fresh press of the first button. The hit, landing and
 * death overrides adjust weapon level, score and effects, and landing from a falling punch spawns
 * the ground-pound wave. ResetPhysics gives the player a new RigidBody tagged with its number, and
 * DrawHealth writes score digits and a life bar into a corner of colMan.Grid.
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
using Box2D.Base;
using Box2D;
using GameStateManagement;
#endregion

namespace DrasaZo
{
    /// <summary>
    /// A player-controlled fighter with its input, movement, score and health display.
    /// </summary>
    public class PlayerObject : ModelObject
    {
        float shotCount1, shotCount2;
        bool shooting1, shooting2;
        public float shootRate1, shootRate2;

        public int pNumber;
        public PlayerIndex inputIndex;
        public bool pluggedIn;
        /// <summary>
        /// Set on the select screen when the seat joins, and cleared there when the seat is
        /// unplugged.
        /// </summary>
        public bool inGame = false;

        public ControlType controlType = ControlType.Keys;

        public int currentWeaponLevel;
        public int currentWeapon;
        public int continues;

        bool healthChange;

        public int score;

        public int fighterNumber = 0;
        public string fighterName = "Test";

        public Color colour;

        Random rand;

        FloorsObject newCube;
        Vector2 newCubePos;

        /// <summary>
        /// Last frame's input, kept so that shots fire only on the press edge.
        /// </summary>
        PlayerInput oldP = default(PlayerInput);

        #region Movement

        public PlayerMovement movement;

        #endregion

        public PlayerObject(Vector2 size, Matrix[] bones, int playerNumber) :
            base(size, 0, bones, false, true)
        {
            movement = new PlayerMovement();

            rand = new Random();

            pNumber = playerNumber;

            healthChange = true;

            doRotation = true;

            gravity = true;

            // Players 1 to 4 get fixed colours; any other number falls back to white.
            switch (playerNumber)
            {
                case 1:
                    colour = new Color(255, 193, 0);
                    break;
                case 2:
                    colour = new Color(255, 87, 229);
                    break;
                case 3:
                    colour = new Color(87, 194, 255);
                    break;
                case 4:
                    colour = new Color(63, 255, 32);
                    break;
                default:
                    colour = new Color(255, 255, 255);
                    break;
            }
        }

        /// <summary>
        /// Every reset refills life to 10, sets body hit points to 100 and zeroes the score, so
        /// body must already exist. A full reset then sets the score to 12345678 and drops weapon
        /// and weapon level to 0.
        /// </summary>
        public override void Reset(float x, float y, float z, bool fullReset, float rand)
        {
            base.Reset(x, y, z, fullReset, rand);

            life = 10;
            maxLife = 10;

            healthChange = true;

            score = 0;

            body.hitPoints = 100;

            if (fullReset)
            {
                score = 12345678;
                currentWeapon = 0;
                currentWeaponLevel = 0;

                Random r = new Random();
            }
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            // Input comes from the device chosen on the select screen, and pluggedIn mirrors it
            // every frame.
            PlayerInput p = colMan.controls.GetInput(controlType, inputIndex, ref colMan);
            pluggedIn = p.pluggedIn;

            movement.Update(this, p, deltaTime, ref colMan);
            
            // The decel argument is replaced by a fixed 0.2 for players.
            base.Update(deltaTime, ref colMan, 0.2f, objNumber);

            // Called after base.Update, so it is passed the player with this frame's movement
            // already applied.
            colMan.waves.WaveObject(this, deltaTime);

            if (movement.state == PlayerState.Punching)
            {
                colMan.effects.New(x, y, z, pNumber, EffectType.SingleStar);
            }

            // A shot fires only on the frame shoot1 changes from released to held, and only while
            // Standing, so holding the button fires once.
            if (p.shoot1)
            {
                //shoot once only!
                if (!oldP.shoot1)
                {
                    if (movement.state == PlayerState.Standing)
                    {
                        ScreenManager.colMan.soundBank.PlayCue("PlayerShoot");
                        ScreenManager.colMan.bullets.New(x, y, z, 0, 0, 0, 40, 1.2f, BulletType.Focus4, pNumber, ref colMan);
                    }
                }
            }
            if (p.shoot2)
            {
                if (!oldP.shoot2)
                {
                }
            }

            // Saved last so the next frame's edge checks compare against this frame.
            oldP = p;
        }

        /// <summary>
        /// Clamps to the range -4 to 4: 7 becomes 4, -9 becomes -4, and 2.5 passes through
        /// unchanged.
        /// </summary>
        private float normalizeDiff(float diff)
        {
            if (diff > 4)
            {
                diff = 4;
            }
            else if (diff < -4)
            {
                diff = -4;
            }

            return diff;
        }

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

                string score = this.score.ToString();
                // Fifteen cells beside the corner hold the score, with each digit stored as 54
                // plus its value and unused cells as 0. Right-hand corners walk leftwards and take
                // digits from the end, so the number still reads left to right. For player 2 with
                // score 123, gridX - 2 gets 3, gridX - 3 gets 2 and gridX - 4 gets 1.
                for (int i = 0; i < 15; i++)
                {
                    if (i < score.Length)
                    {
                        if (xDir > 0)
                        {
                            colMan.Grid.map[screenX + xDir + i * xDir, screenY] = 54 + Convert.ToInt32(score[i].ToString());
                        }
                        else
                        {
                            colMan.Grid.map[screenX + xDir + i * xDir, screenY] = 54 + Convert.ToInt32(score[score.Length - 1 - i].ToString());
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

        public override void HitEnemy(ref CollectionManager colMan)
        {
            colMan.effects.New(x, y, z, pNumber - 1, EffectType.Star);

            // Enlarges tSize by a quarter, so size 1 becomes 1.25, before the hit is applied.
            tSize = size + size / 4f;
            Hit(ref colMan, -1);
        }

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

        internal void ResetPhysics(ref CollectionManager colMan)
        {
            // The body is 1.2 times wider and 1.5 times taller than the model, with mass 4 and a
            // friction of 1 that replaces Set's default of 0.2. It is added to colMan.physics and
            // tagged with the Player body type and this player's number.
            body = new RigidBody().Set(
                    new Vector2(sizeX * 1.2f, sizeY * 1.5f),
                    new Vector2(0, 0),
                    4);

            colMan.physics.Add(body);

            body.friction = 1;

            body.bodyType = BodyType.Player;
            body.playerNumber = pNumber;

        }
    }
}
