/*
 * Defines a pickup that falls under gravity. Its kill plays the death cue, spawns smoke and a
 * power-up, and awards score to the given source.
 */
using GameStateManagement;

namespace DrasaZo
{
    public partial class CollectibleObject
    {

        public CollectibleObject(float size, int subType)
            : base(new Microsoft.Xna.Framework.Vector2(size), subType, false, true)
        {
            maxLife = 1;
            hasDeathSound = true;
            doRotation = false;
            bumpable = false;
            DoesGravity = true;
            
        }

        public override void HitPlayer(ref CollectionManager colMan, int source)
        {
            Hit(ref colMan, source);
        }

        public override void kill(ref CollectionManager colMan, int source)
        {
            if (hasDeathSound)
            {
                colMan.soundBank.PlayCue(deathSound);
            }
            colMan.effects.New(x, y, z, 20, EffectType.Smoke);
            // The score is maxLife times ten, so with maxLife 1 the player given by source gets 10
            // points.
            colMan.players.AddScore(x, y, ref colMan, maxLife * 10, source);
            SpawnPowerUp(ref colMan, true);
            base.kill(ref colMan, source);
        }

    }
}
