/*
 * Runs the fighter moves for one player body: punch, falling punch, charge, flip, and walking left
 * or right. Each method changes the body's velocity or spin directly and records the result in
 * pose, dir and state. The fighter's floor contact reads these fields back to decide whether a
 * landing makes smoke or a ground-pound wave, and which pose to restore. punchCount and
 * chargeCount carry progress from one call to the next.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public partial class PlayerMovement
    {
        /// <summary>
        /// DoLeft and DoRight take maxAcc, acc and airAcc as parameters, so inside those methods
        /// the passed values hide these constants.
        /// </summary>
        const float maxAcc = 10 * 4;
        const float maxAccY = 15 * 4;
        const float acc = 25 * 4;
        const float airAcc = 25;
        public PlayerPose pose = PlayerPose.Stand;
        public Direction dir = Direction.Right;
        public PlayerState state = PlayerState.Standing;

        bool turning = false;
        float turnCount = 0;
        float punchCount = 0;
        float fallCount = 0;

        public float chargeCount = 0;
        
        void DoFlip(PlayerObject player, float deltaTime)
        {
            player.body.angularVelocity = 0;
            player.body.rotation = 0;

            state = PlayerState.Falling;
        }

        void DoCharge(PlayerObject player, float deltaTime, CollectionManager colMan)
        {
            // Charge time adds up over calls. Past 0.5 s the charge pose shows, and past 5 s a
            // wave of strength 1.5 is spawned and the count starts again. At 60 calls a second, a
            // wave comes about every 300 calls.
            chargeCount += deltaTime;

            if (chargeCount > 5)
            {
                colMan.waves.New(player.x, player.y, player.z, 1.5f);
                chargeCount = 0;
            }
            else if (chargeCount > 0.5f)
            {
                pose = PlayerPose.charge;
            }
        }

        void DoPunchDown(PlayerObject player, float deltaTime, CollectionManager colMan, float acc)
        {
            // A later floor contact checks for the FallPunch pose to decide whether to spawn a
            // wave. Downward speed grows by acc per second and is capped at 60, and every call
            // spawns a star effect.
            pose = PlayerPose.FallPunch;
            player.body.velocity.Y -= acc * deltaTime;

            if (player.body.velocity.Y < -60)
            {
                player.body.velocity.Y = -60;
            }

            colMan.effects.New(player.x, player.y, player.z, player.pNumber, EffectType.SingleStar);
        }

        void DoPunch(PlayerObject player, float deltaTime, float acc)
        {
            player.body.angularVelocity = 0;
            player.body.rotation = 0;

            // Only a standing body with accY below 10 gets the launch kick: half of acc sideways
            // toward dir, three times acc upward, and punchCount set to 1. State becomes Punching
            // just after this, so later calls skip the kick until a floor contact sets Standing
            // again.
            if (state == PlayerState.Standing && player.accY < 10)
            {
                if (dir == Direction.Right)
                {
                    player.body.velocity.X += acc * 0.5f * deltaTime;
                }
                else
                {
                    player.body.velocity.X -= acc * 0.5f * deltaTime;
                }

                player.body.velocity.Y += acc * 3 * deltaTime;
                punchCount = 1;
            }

            state = PlayerState.Punching;
            pose = PlayerPose.Punch;

            player.body.velocity.Y += acc * deltaTime * punchCount;

            // punchCount falls by 8 per second, so the extra lift above lasts about an eighth of a
            // second.
            punchCount -= deltaTime * 8;
            if (punchCount < 0)
            {
                punchCount = 0;
            }
        }

        void DoLeft(PlayerObject player, float deltaTime, float maxAcc, float acc, float airAcc)
        {
            // On the ground, a change of direction sets turning and restarts turnCount. In the air
            // only the smaller airAcc applies and dir is kept. With acc 100 and deltaTime 0.1,
            // speed changes by 10 per call.
            if (state == PlayerState.Standing)
            {
                if (dir != Direction.Left)
                {
                    dir = Direction.Left;
                    turning = true;
                    turnCount = 0;
                }

                player.body.velocity.X -= acc * deltaTime;
            }
            else
            {
                player.body.velocity.X -= airAcc * deltaTime;
            }

            if (player.body.velocity.X < -maxAcc)
            {
                player.body.velocity.X = -maxAcc;
            }
        }

        void DoRight(PlayerObject player, float deltaTime, float maxAcc, float acc, float airAcc)
        {
            if (state == PlayerState.Standing)
            {
                if (dir != Direction.Right)
                {
                    dir = Direction.Right;
                    turning = true;
                    turnCount = 0;
                }

                player.body.velocity.X += acc * deltaTime;
            }
            else
            {
                player.body.velocity.X += airAcc * deltaTime;
            }

            if (player.body.velocity.X > maxAcc)
            {
                player.body.velocity.X = maxAcc;
            }
        }
    }
}
