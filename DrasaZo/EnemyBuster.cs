/*
 * Defines a seeker-based enemy with one life, no gravity, lockY set and bumping on. It always
 * passes 0.5 as the deceleration, ignoring the value it receives, and AttackTest always returns
 * false, so it never attacks.
 */
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    class EnemyBuster : EnemySeeker
    {
        public EnemyBuster(Vector2 size, Matrix[] bones) : base(size, 0, true, bones)
        {
            maxLife = 1;
            maxAcc = 10f;
            acc = 10f;
            bumpable = true;
            DoesGravity = false;
            lockY = true;

            body.friction = 1.0f;
            body.mass = 1.0f;
        }

        

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, 0.5f, objNumber);
        }


        public override bool AttackTest(PlayerObject player)
        {
            return false;
        }
    }
}
