/*
 * Drives one car each frame. It samples surface grip, turns the slide input into spin and stored
 * charge, and releases that charge as thrust along the facing. It then adds throttle drive and
 * drag scaled by grip, and tilts the body from changes in velocity. Update is the entry point and
 * calls the helpers in a fixed order: boost flags are settled before UpdateBoosters, and spin is
 * clamped after steering has added to it. Public fields such as sliding, slideCharge, boostCharge,
 * vel and Throttle are read and written by PlayerObject between frames.
 */
using System;
using Microsoft.Xna.Framework;
using GameStateManagement;
namespace DrasaZo
{
    /// <summary>
    /// This class handles a character's xy based movement, this includes acceleration and drifting.
    /// </summary>
    public partial class PlayerMovement
    {
        #region Feilds

        /// <summary>
        /// Ground friction below this counts as dirt: it darkens the tyre trail and lowers drive
        /// grip.
        /// </summary>
        public const float frictionThreshhold = 0.75f;

        /// <summary>
        /// Grey normally and black while sliding. The trail colour is this value blended toward
        /// brown by dirtOnTyres.
        /// </summary>
        private Vector4 skidColour;

        private bool vunerable = true;
        private bool inAir = false;
	    public bool sliding = false;
        public float slideRotation = 0;
	    public float slideCharge = 0;
        public float boostCharge = 0;
        /// <summary>
        /// Multiplier on drive, drag and heading pull, recalculated on the ground as dirtFriction
        /// plus the car's tyreGrip.
        /// </summary>
        public float friction = 0;
        public float groundFriction = 0;
        public float dirtOnTyres = 0;
        /// <summary>
        /// Remembered low grip that drops at once onto a dirtier surface and recovers slowly, so
        /// grip stays reduced for a while after leaving dirt.
        /// </summary>
        public float dirtFriction = 0;
        public bool IsBoosting = false;

        public float Throttle = 0;
        public float Steering = 0;

        public float vel = 0;
        /// <summary>
        /// Velocity at the end of the previous Update; the difference from it sets the body roll
        /// targets.
        /// </summary>
        public Vector2 oldVelocity = new Vector2();
        public Vector4 brown = new Vector4(0.5f, 0.25f, 0, 1);
        public Vector4 black = new Vector4(0, 0, 0, 1);
        private Vector4 grey = new Vector4(0.5f, 0.5f, 0.5f, 1);
        #endregion

        #region Constructor

        public PlayerMovement()
        {
            this.skidColour = grey;
        }

        #endregion


        /// <summary>
        /// Damage record for the car. Its Details are set at race start, Heal resets it, and hits
        /// and destruction go through it.
        /// </summary>
        public PlayerCar carDet = new PlayerCar();

        public void Update(PlayerObject player, PlayerInput input, float deltaTime, ref CollectionManager colMan)
        {
            // Surface values are refreshed only on the ground, so in the air the last grip values
            // are kept.
            this.inAir = (player.z > 0.01f);
            if (!this.inAir)
            {
                this.groundFriction = colMan.backGround.GetFriction(new Vector2(player.x, player.y));
                if (this.groundFriction < frictionThreshhold)
                {
                    dirtOnTyres = 1;
                    if (groundFriction < dirtFriction)
                    {
                        dirtFriction = groundFriction;
                    }
                }

                // For example, after driving onto ground with friction 0.5 from a cleaner surface,
                // dirtFriction becomes 0.5, dirtOnTyres 0.25 and friction 0.5 plus tyreGrip. Back
                // on friction 1, dirtFriction then climbs by 10 percent of the gap per second.
                this.dirtOnTyres = (this.dirtFriction < frictionThreshhold) ? frictionThreshhold - this.dirtFriction : 0;
                this.friction = this.dirtFriction + player.Car.tyreGrip;
                this.dirtFriction += (this.groundFriction - this.dirtFriction) * deltaTime * 0.1f;
            }

            // Sine and cosine of the body angle in radians; the facing direction used for thrust
            // is (-sin, cos).
            float sin = (float)Math.Sin(player.body.rotation);
            float cos = (float)Math.Cos(player.body.rotation);

            Vector2 velocity = player.body.velocity;
            vel = player.body.velocity.Length();
            if (vel == float.NaN)
            {
                vel = 0;
            }
            // Speed projected onto the facing. The angle difference is converted from degrees, and
            // the result is negative when the car moves backwards, which DoSteering uses to flip
            // steering.
            float forwardVelocity = (float)(Math.Cos(MathHelper.ToRadians(PooMath.Vector2Angle(velocity) - player.rotZ))) * (vel);

            this.Steering = input.tX;

            // Cleared each frame and set again below by a slide release or a running boostCharge.
            IsBoosting = false;

            // Holding shoot3 with throttle above 0.5 is the slide input.
            if (input.shoot3 && input.tY > 0.5f)
            {
                // A slide starts only with steering held and the car on the ground. slideTimeout
                // is reset, which restarts the slide hint timer, and slideRotation takes its sign
                // from the steering.
                if (!this.sliding && input.tX != 0 && player.position.Z == 0)
                {
                    this.sliding = true;
                    player.slideTimeout = 0;
                    if (this.groundFriction > frictionThreshhold)
                    {
                        PlaySkid(player);
                    }
                    skidColour = black;
                    if (input.tX > 0)
                    {
                        this.slideRotation = player.Car.slideTurningDelta;
                    }
                    else if (input.tX < 0)
                    {
                        this.slideRotation = -player.Car.slideTurningDelta;
                    }
                }
                else if (this.sliding)
                {
                    // Charge is capped at the car's slideChargeMax.
                    this.slideCharge += deltaTime;
                    if (this.slideCharge > player.Car.slideChargeMax) this.slideCharge = player.Car.slideChargeMax;

                    // Steering adds 5 per second on top of the fixed slide turn. With
                    // slideRotation 2 and full right steer, spin falls by 7 per second.
                    player.body.angularVelocity -= (this.slideRotation + input.tX * 5) * deltaTime;
                    if (this.groundFriction > frictionThreshhold && player.position.Z == 0)
                    {
                        PlaySkid(player);
                    }
                    else
                    {
                        if (player.skidSound.IsPlaying)
                        {
                            player.skidSound.Pause();
                        }
                    }
                }
                else
                {
                    // Holding the slide input without steering, or in the air, steers as normal.
                    DoSteering(player, input, deltaTime, forwardVelocity);
                }

                if (player.life > 0)
                {
                    player.lBurner.ParticlesPerSecond = 0;
                    player.rBurner.ParticlesPerSecond = 0;
                }
            }
            else
            {
                // Letting go of the slide input ends the slide, silences the skid, and plays the
                // boost cue for a human with charge outside the Breeding state.
                if (this.sliding)
                {
                    this.slideRotation = 0;
                    this.sliding = false;
                    skidColour = grey;
                    if (player.skidSound.IsPlaying)
                    {
                        player.skidSound.Pause();
                    }
                    if (player.controlType.IsHuman && slideCharge > 0 && player.life > 0 && colMan.options.State != GameState.Breeding)
                    {
                        GameStateManagement.ScreenManager.colMan.audioManager.Play3DCue("ChargeBoost", player);
                    }
                }
                DoSteering(player, input, deltaTime, forwardVelocity);
                if (this.slideCharge > 0)
                {
                    // Stored slide charge becomes thrust along the facing of 25 times the charge.
                    // It drains at slideChargeMax per second, so a full charge lasts about one
                    // second.
                    this.IsBoosting = true;
                    float sForce = 25;
                    player.body.velocity.X -= sin * this.slideCharge * sForce * deltaTime;
                    player.body.velocity.Y += cos * this.slideCharge * sForce * deltaTime;
                    this.slideCharge -= deltaTime * player.Car.slideChargeMax;
                    player.stats.boostTime += deltaTime;
                }
            }

            // boostCharge decays by 2 per second. A charge of 3 gives thrust for 1.5 s, starting
            // at 75 units.
            this.boostCharge -= deltaTime * 2;
            if (this.boostCharge < 0)
            {
                this.boostCharge = 0;
            }
            else
            {
                IsBoosting = true;
                float bForce = 25;
                player.body.velocity.X -= sin * this.boostCharge * bForce * deltaTime;
                player.body.velocity.Y += cos * this.boostCharge * bForce * deltaTime;
            }

            // Runs after IsBoosting has its final value for this frame.
            this.UpdateBoosters(player, deltaTime);

            // These clamp the spin to the car's rotMaxAcc in the direction being steered.
            if (input.tX > 0)
            {
                DoRight(player, deltaTime);
            }

            if (input.tX < 0)
            {
                DoLeft(player, deltaTime);
            }

            // Drive and drag apply only when exactly on the ground.
            if (player.position.Z == 0)
            {
                if (player.state == GameState.Finished)
                {
                    Throttle -= Throttle * deltaTime;
                }
                else
                {
                    // Throttle moves by the stick value per second and is capped at CCClassDelta.
                    // For negative input the value is added a second time, so reverse builds at
                    // twice the rate. With no input, throttle decays by 25 percent per second.
                    Throttle += input.tY * deltaTime;
                    if (input.tY > 0)
                    {
                        if (Throttle > GameStateManagement.ScreenManager.colMan.options.CCClassDelta)
                        {
                            Throttle = GameStateManagement.ScreenManager.colMan.options.CCClassDelta;
                        }
                    }
                    else if (input.tY < 0)
                    {
                        Throttle += input.tY * deltaTime;
                        if (Throttle < -GameStateManagement.ScreenManager.colMan.options.CCClassDelta)
                        {
                            Throttle = -GameStateManagement.ScreenManager.colMan.options.CCClassDelta;
                        }
                    }
                    else
                    {
                        Throttle -= Throttle * deltaTime * 0.25f;
                    }
                }

                // Thrust and drag are both scaled by friction, so on dirt the car accelerates less
                // and coasts further.
                player.body.velocity.X -= sin * player.Car.acc * this.Throttle * this.friction * deltaTime;
                player.body.velocity.Y += cos * player.Car.acc * this.Throttle * this.friction * deltaTime;

                player.body.velocity.X -= player.body.velocity.X * deltaTime * player.Car.decel * this.friction;
                player.body.velocity.Y -= player.body.velocity.Y * deltaTime * player.Car.decel * this.friction;

                velocity -= player.body.velocity;

                // Adds the current speed times velBias along the facing, which pulls momentum
                // toward where the car points.
                player.body.velocity.X -= sin * vel * player.Car.velBias * this.friction * deltaTime;
                player.body.velocity.Y += cos * vel * player.Car.velBias * this.friction * deltaTime;
            }

            velocity = player.body.velocity - this.oldVelocity;
            // A pod tilts from its spin, times 20. A car rolls from its change in velocity times
            // bodyRoll. Both are clamped to ±10 by minMaxVel.
            if (player.IsPodded)
            {
                player.targetRotX = 0;
                player.targetRotY = -minMaxVel(player.body.angularVelocity) * 20;
            }
            else
            {
                player.targetRotX = minMaxVel(velocity.X * player.Car.bodyRoll);
                player.targetRotY = minMaxVel(velocity.Y * player.Car.bodyRoll);
            }
            // Tilt eases toward its target by ten times deltaTime of the gap each frame.
            player.rotX += (player.targetRotX - player.rotX) * deltaTime * 10;
            player.rotY += (player.targetRotY - player.rotY) * deltaTime * 10;

            this.oldVelocity = player.body.velocity;

            // Spin decays in proportion to rotDecel each frame.
            player.body.angularVelocity -= player.body.angularVelocity * deltaTime * player.Car.rotDecel;
            player.stats.totalVelocity += player.body.velocity.LengthSquared();

            player.wheels.UpdateRotations(deltaTime, vel, input.tX);
            // In Battle the trail keeps the player colour set at race start.
            if (GameStateManagement.ScreenManager.colMan.options.GameType != GameType.Battle)
            {
                player.wheels.trailColour = new Microsoft.Xna.Framework.Graphics.Color(Vector4.Lerp(this.skidColour, brown, this.dirtOnTyres));
            }

            //if we're in the breeding state the player is moved here, otherwise it would just stay on the title screen
            if (colMan.options.State == GameState.Breeding)
            {
                // In Breeding no other step moves the body, so position and rotation are
                // integrated here.
                player.body.position += player.body.velocity * deltaTime;
                player.body.rotation += player.body.angularVelocity * deltaTime;
            }

        }

        private static void PlaySkid(PlayerObject player)
        {
            // Only human cars make skid sound. A cue already playing but paused is resumed rather
            // than restarted.
            if (player.controlType.IsHuman)
            {
                if (!player.skidSound.IsPlaying)
                {
                    player.skidSound.Play();
                }
                else if (player.skidSound.IsPaused)
                {
                    player.skidSound.Resume();
                }
            }
        }

        public void UpdateBoosters(PlayerObject player, float deltaTime)
        {
            // Both burners emit 50 particles per second while boosting and visible, otherwise
            // none. The emitters follow the burner matrices built in Transform.
            if (IsBoosting && player.IsVisible)
            {
                player.lBurner.ParticlesPerSecond = 50;
                player.rBurner.ParticlesPerSecond = 50;
            }
            else
            {
                player.lBurner.ParticlesPerSecond = 0;
                player.rBurner.ParticlesPerSecond = 0;
            }
            player.lBurner.Update(deltaTime, player.lBurnerMatrix.Translation);
            player.rBurner.Update(deltaTime, player.rBurnerMatrix.Translation);
        }

        private static void DoSteering(PlayerObject player, PlayerInput input, float deltaTime, float forwardVel)
        {
            float absFV = Math.Abs(forwardVel);

            float rotAcc = player.Car.rotAcc;

            // Forward speed above -0.2 counts as going forwards. When reversing, the steering sign
            // flips so the car turns the way the stick points.
            if (forwardVel > -0.2f)
            {
                player.body.angularVelocity -= (rotAcc * input.tX) * deltaTime;
            }
            else
            {
                player.body.angularVelocity += (rotAcc * input.tX) * deltaTime;
            }
        }

        private float minMaxVel(float p)
        {
            // Clamps to the range -10 to 10.
            if (p > 10)
            {
                return 10;
            }
            else if (p < -10)
            {
                return -10;
            }
            return p;
        }


        private void DoRight(PlayerObject player, float deltaTime)
        {
            // Steering right makes spin negative, so only the negative side is capped here; DoLeft
            // caps the positive side.
            if (player.body.angularVelocity < -player.Car.rotMaxAcc)
            {
                player.body.angularVelocity = -player.Car.rotMaxAcc;
            }
        }

        private void DoLeft(PlayerObject player, float deltaTime)
        {
            if (player.body.angularVelocity > player.Car.rotMaxAcc)
            {
                player.body.angularVelocity = player.Car.rotMaxAcc;
            }
        }
    }
}
