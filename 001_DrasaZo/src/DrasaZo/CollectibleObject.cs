/*
 * Defines a pickup that falls under gravity, is moved by the wave system each frame and dies once
 * its body has no hit points left. Both kill paths play the death cue, spawn smoke and a power-up,
 * but only the overload that takes a source awards score.
 */
using GameStateManagement;

namespace DrasaZo
{
    public class CollectibleObject : PhysicsObject
    {

        public CollectibleObject(float size, int subType)
            : base(new Microsoft.Xna.Framework.Vector2(size), subType, false, true)
        {
            maxLife = 1;
            hasDeathSound = true;
            doRotation = false;
            bumpable = false;
            gravity = true;
            
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            
            // The constructor sets bumpable to false, so this enemy check only runs if something
            // sets it to true later.
            if (bumpable)
            {
                int index = colMan.enemies.IsHit(x, y, size, objNumber);
                if (index > -1)
                {
                    DoBump(ref colMan, colMan.enemies.objects[index]);
                }
            }
            colMan.waves.WaveObject(this, deltaTime);

            if (body.hitPoints < 1)
            {
                kill();
            }

            // The base update runs after the kill check, so it still happens on the frame the
            // object dies.
            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

        public override void HitPlayer(ref CollectionManager colMan, int source)
        {
            Hit(ref colMan, source);
        }

        public override void kill()
        {
            if (hasDeathSound)
            {
                ScreenManager.colMan.soundBank.PlayCue(deathSound);
            }
            ScreenManager.colMan.effects.New(x, y, z, 20, EffectType.Smoke);
            // This overload gets no collection manager, so it uses the static one on ScreenManager
            // and awards no score.
            SpawnPowerUp(ref ScreenManager.colMan, true);
            base.kill();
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
