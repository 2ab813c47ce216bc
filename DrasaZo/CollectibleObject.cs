/*
 * Defines a model-based pickup that falls under gravity, slows to rest, and is removed once its
 * hit points drop below one. Touching a player zeroes its hit points and applies the effect for
 * its subtype. The pickup is then removed on its next Update.
 */
namespace DrasaZo {
    public partial class CollectibleObject : ModelObject {
        public CollectibleObject(float size, int subType, Microsoft.Xna.Framework.Matrix[] bones)
            : base(new Microsoft.Xna.Framework.Vector2(size), subType, bones, false, true) {
                maxLife = 1;
                hasDeathSound = false;
                doRotation = true;
                DoesGravity = true;
                isMasked = false;
                shaderTechnique = 1;
        }
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber) {
            // Subtracting velocity times deltaTime slows it by about 1.6% per frame at a deltaTime
            // of 0.016. Once both axes are under 0.01, the velocity is snapped to zero.
            body.velocity -= body.velocity * deltaTime;
            if (System.Math.Abs(body.velocity.X) < 0.01f && System.Math.Abs(body.velocity.Y) < 0.01f) {
                body.velocity.X = 0;
                body.velocity.Y = 0;
            }
            if (body.hitPoints < 1) kill();

            base.Update(deltaTime, ref colMan, decel, objNumber);
        }
        public override void kill() {
            base.kill();
        }
        public override void HitPlayer(PlayerObject player) {
            // Every subtype is used up on contact, but only coin and Truffle do anything more. A
            // coin gives 10 score and one galdalor. A truffle marks this player as its holder and
            // plays a cue on each active truffle hunter.
            body.hitPoints = 0;
            switch ((CollectibleType)subType) {
                case CollectibleType.coin:
                    GameStateManagement.ScreenManager.colMan.players.AddScore(body.position.X, body.position.Y, 10, player.pNumber);
                    player.AddGaldalor(1);
                    GameStateManagement.ScreenManager.colMan.particles.NewCashPoof(position);
                    GameStateManagement.ScreenManager.colMan.audioManager.Play3DCue("PickupCoin", this);
                    break;
                case CollectibleType.Truffle:
                    GameStateManagement.ScreenManager.colMan.players.PlayerWithTruffle = player.pNumber;
                    GameStateManagement.ScreenManager.colMan.audioManager.Play3DCue("Pickup", this);
                    foreach (EnemyObject enemy in GameStateManagement.ScreenManager.colMan.enemies.ActiveTruffleHunters) {
                        GameStateManagement.ScreenManager.colMan.audioManager.Play3DCue("PickupTruffle", enemy);
                    }
                    GameStateManagement.ScreenManager.colMan.particles.NewDirtPoof(position);
                    player.SetMessage("You have the truffle, piggy wants you!");
                    break;
            }
        }
        public override void HitBullet(BaseObject source) {
            // Each shot makes a firework at the pickup before the base handling runs.
            GameStateManagement.ScreenManager.colMan.particles.NewFirework(position);
            base.HitBullet(source);
        }
    }
}
