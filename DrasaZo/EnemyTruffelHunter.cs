/*
 * Sets up a light, fast seeker enemy with one life and no gravity, which chases whichever player
 * currently holds the truffle.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    class EnemyTruffelHunter : EnemySeeker
    {

        public EnemyTruffelHunter(float rotZ)
            : base(new Vector2(1.5f, 1.5f), rotZ, 2, false, null)
        {
            maxLife = 1;

            maxAcc = 10;
            acc = 10;

            bumpable = true;

            body.friction = 1;
            body.mass = 0.25f;
            skidColour = new Color((byte)255, (byte)134, (byte)239);

            vision = 20 * 20;

            DoesGravity = false;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            // The caller's decel is ignored and 0.5 is always passed to the seeker update.
            base.Update(deltaTime, ref colMan, 0.5f, objNumber);
        }

        public override void GetTarget()
        {
            // The truffle holder is read at each call instead of being stored once.
            target = GameStateManagement.ScreenManager.colMan.players.PlayerWithTruffle;
        }

    }
}
