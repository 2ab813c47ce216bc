/*
 * Power-up pickup that checks each update whether a player overlaps it. On pickup it shows its
 * type's name as a label in that player's colour, plays a cue and dies in a star burst.
 */
namespace DrasaZo
{
    /// <summary>
    /// Power up object.
    /// </summary>
    public class PowerUpObject : BaseObject
    {
        PowerUpType powerUpType;
        //Constructor
        public PowerUpObject(float size, PowerUpType powerUpType) :
            base(size, (int)powerUpType)
        {
            this.powerUpType = powerUpType;
            maxLife = 1;
            tSize = size;
            updateLev = UpdateLevel.standard;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            int pNumber = colMan.players.IsHit(x, y, size, -1);
            if (pNumber > -1)
            {
                // If this player entry is not a PlayerObject, the as cast gives null and reading
                // colour throws.
                PlayerObject player = colMan.players.objects[pNumber] as PlayerObject;

                colMan.highs.New(x, y, 0f, powerUpType.ToString(), Justification.Centre, player.colour);
                colMan.soundBank.PlayCue("PowerUpPickup");
                kill(ref colMan, -1);
            }

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }

        /// <summary>
        /// Empty override, so touching a wall does nothing to the pickup.
        /// </summary>
        protected override void HitWall(ref CollectionManager colMan)
        {
        }

        public override void kill(ref CollectionManager colMan, int source)
        {
            colMan.effects.New(x, y, z, 20f, EffectType.Star);
            base.kill(ref colMan, source);
        }
    }
}
