#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using GameStateManagement;
#endregion

namespace DrasaZo
{
    /// <summary>
    /// BaseObject is the base class used for all objects in drasazo
    /// Most game objects that have to interact with other objects should be
    /// derived from this class.
    /// </summary>
    public class BaseObject : IAudioEmitter
    {
        public UpdateLevel updateLev = UpdateLevel.standard;
        public Vector3 position = new Vector3(0, 0, 0);
        public Vector3 positionShadow = new Vector3(0, 0, 0);
        public float x;
        public float y;
        public float z;
        public float accX;
        public float accY;
        public float accZ;
        public int life = 1;

        public bool bumpable = true;

        /// <summary>
        /// Set to true if the object is affected by gravity
        /// </summary>
        public bool DoesGravity = false;

        /// <summary>
        /// Name of the audio cue of the sound to play if the object makes
        /// a death sound
        /// </summary>
        public string deathSound = "SmallDeath";

        /// <summary>
        /// Set to true if the object has a death sound effect
        /// </summary>
        public bool hasDeathSound = false;
        public bool doRotation = true;
        public float rotX;
        public float rotY;
        public float rotZ;

        protected float oldX;
        protected float oldY;

        /// <summary>
        /// The last recorded position of this object in 3D space
        /// </summary>
        public Vector3 oldPos = new Vector3(-1, -1, -1);

        /// <summary>
        /// Set to true if the player has hit another object
        /// </summary>
        public bool hitObject;

        /// <summary>
        /// Set to true if the object has hit a wall (the game boundry or a random block)
        /// </summary>
        public bool hitWall;

        /// <summary>
        /// This specifies the maximum life the objects will have when it first active/spawned
        /// </summary>
        public int maxLife;

        /// <summary>
        /// Each time this objetc is updated this value is incremented
        /// </summary>
        public float tickCount;

        /// <summary>
        /// Sets the size of the 3D model of the object and the size of its bounding box
        /// </summary>
        public float size;

        /// <summary>
        /// The size of the box used for collision detection in the horizontal
        /// </summary>
        public float sizeX;

        /// <summary>
        /// The size of the box used for collision detection in the vertical
        /// </summary>
        public float sizeY;

        /// <summary>
        /// The actual size the 3D model is scaled down by
        /// </summary>
        public float tSize;

        /// <summary>
        /// Set to false to remove/delete the object from the game world
        /// </summary>
        public bool active;

        /// <summary>
        /// This is actually not used anymore as DrasaZo no-longer has 2D sprites
        /// </summary>
        public int frame;

        /// <summary>
        /// This is used by certain objects to specifiy a subtype. 
        /// For example the Power Up object uses the subtype to specifiy what kind of available power-up it should be
        /// </summary>
        public int subType;

        /// <summary>
        /// The total time that this object has been active
        /// </summary>
        public float aniCount;

        /// <summary>
        /// Rate at which animated objects are animated
        /// </summary>
        public float aniRate;

        /// <summary>
        /// effectively set to true for a single update to specify that the object is falling
        /// </summary>
        public bool IsFalling = false;

        /// <summary>
        /// Set to false if the object is off screen so that it does not have to be drawn
        /// </summary>
        public bool IsVisible = true;

        /// <summary>
        /// The xna model matrix for any 3d model associated with this object
        /// </summary>
        public Matrix worldMatrix;

        /// <summary>
        /// BaseObject constructor where the size is a single float representing both
        /// the size of the bounding box and the size the model is scaled down by
        /// </summary>
        /// <param name="size"></param>
        /// <param name="subType"></param>
        public BaseObject(float size, int subType)
        {
            this.subType = subType;
            this.size = size;
            this.sizeX = size;
            this.sizeY = size;
            this.tSize = size;
            active = false;
            maxLife = 1;
        }

        /// <summary>
        /// BaseObject Construcor
        /// </summary>
        /// <param name="size"></param>
        /// <param name="subType"></param>
        public BaseObject(Vector2 size, int subType)
        {
            this.subType = subType;
            this.size = 1;
            this.sizeX = size.X;
            this.sizeY = size.Y;
            this.tSize = 1;
            active = false;
            maxLife = 1;
        }

        /// <summary>
        /// This function sets up the object for its first use. The x, y and z arguments define where the object 
        /// should spawn.
        /// </summary>
        /// <param name="x">The x world location to spawn at</param>
        /// <param name="y">The y world location to spawn at</param>
        /// <param name="z">The z world location to spawn at</param>
        /// <param name="fullReset">resets all the objects attributes to the defaults, rather than resuing old values, this parameter really should not be used anymore as it isint used by any objects</param>
        /// <param name="rand">Ofter used by objects as an initial antinamtion count, this is so every object of the same kind does not animate at the same rate.</param>
        public virtual void Reset(float x, float y, float z, bool fullReset, float rand)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.position.X = x;
            this.position.Y = y;
            this.position.Z = z;
            this.positionShadow.X = x;
            this.positionShadow.Y = y;
            accX = 0;
            accY = 0;
            accZ = 0;
            life = maxLife;
            active = true;
            tickCount = 0;
            aniCount = rand * 0.5f;
            IsFalling = false;
        }

        /// <summary>
        /// Deactivates the object
        /// </summary>
        public virtual void Deactivate()
        {
            active = false;
        }

        /// <summary>
        /// Kills the object, source identifies what caused the kill.
        /// </summary>
        /// <param name="source"></param>
        public virtual void kill(int source)
        {
            kill();
        }

        /// <summary>
        /// Kills the object by making it fall off the screen
        /// </summary>
        public virtual void kill()
        {
            if (!ScreenManager.colMan.InEditMode)
            {
                life = -1;
            }
            else
            {
                Deactivate();
            }
        }

        /// <summary>
        /// Called when the object has fallen out of the world, deactivates the object.
        /// </summary>
        public virtual void killFell()
        {
            active = false;
        }

        /// <summary>
        /// Spawns a power-up, does nothing for the base object
        /// </summary>
        /// <param name="colMan"></param>
        /// <param name="pri"></param>
        protected virtual void SpawnPowerUp(ref CollectionManager colMan, bool pri)
        {
            if (pri)
            {
                if (this.maxLife > 4)
                {
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// all objects except players and power-ups should call this function in their overriden update functions.
        /// </summary>
        /// <param name="deltaTime"></param>
        /// <param name="colMan"></param>
        /// <param name="decel"></param>
        /// <param name="objNumber"></param>
        public virtual void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            oldPos = position;

            hitObject = false;

            oldX = x;
            oldY = y;
            tickCount += deltaTime;
            aniCount += deltaTime;

            x += accX * deltaTime;
            y += accY * deltaTime;
            z += accZ * deltaTime;

            if (DoesGravity)
            {
                DoGravity(deltaTime);
            }

            if (!ScreenManager.colMan.WithinWorldBoundry(x, y) && ScreenManager.colMan.options.State != GameState.Breeding)
            {
                kill();
            }

            position.X = x;
            position.Y = y;
            position.Z = z;
            positionShadow.X = x;
            positionShadow.Y = y;
            worldMatrix = Transform();

            if (life < 0)
            {
                Deactivate();
            }
        }

        /// <summary>
        /// If the object is affected by gravity, this is called by the update function
        /// </summary>
        /// <param name="deltaTime"></param>
        protected virtual void DoGravity(float deltaTime)
        {
            accZ += -25.4f * deltaTime;

            if (ScreenManager.colMan.backGround.GetHeight(position))
            {
                if (!IsFalling)
                {
                    if (z <= 0)
                    {
                        z = 0;
                        accZ = 0;
                        PlayerObject player = this as PlayerObject;
                        if (player != null && player.controlType.IsHuman)
                        {
                            if (this.oldPos.Z > 0)
                            {
                                PlaySound3D("Bump");
                            }
                        }
                    }
                }
            }
            else if (z < -0.1f)
            {
                IsFalling = true;
            }
            if (IsFalling)
            {
                if (z < -10)
                {
                    this.killFell();
                }
            }
        }

        /// <summary>
        /// This is the function that is called whenever an object is hit
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public virtual int Hit(int amount, BaseObject source)
        {
            int retAmount = amount - life;
            life -= amount;
            if (life <= 0)
            {
                kill();
            }
            return retAmount;
        }

        /// <summary>
        /// This function is called in whenever the object hits a wall
        /// </summary>
        public virtual void HitWall()
        {
            hitWall = true;
        }

        /// <summary>
        /// This function is called in whenever the object hits the floor
        /// </summary>
        /// <param name="colMan"></param>
        /// <param name="vel"></param>
        protected virtual void HitFloor(ref CollectionManager colMan, float vel)
        {
            hitWall = true;
        }

        /// <summary>
        /// This function is called in whenever the object hits an enemey
        /// </summary>
        public virtual void HitEnemy()
        {
        }

        /// <summary>
        /// This function is called in whenever the object hits an enemey
        /// </summary>
        /// <param name="colMan"></param>
        public virtual void HitEnemy(ref CollectionManager colMan)
        {
        }

        /// <summary>
        /// This function is called in whenever the object is hit by a bullet
        /// </summary>
        /// <param name="source"></param>
        public virtual void HitBullet(BaseObject source)
        {
            Hit(1, source);
        }

        #region Overloads that take the collection manager
        public virtual void kill(ref CollectionManager colMan, int source)
        {
            kill(source);
        }

        protected virtual void Hit(ref CollectionManager colMan, int source)
        {
            Hit(1, null);
        }

        public virtual int Hit(ref CollectionManager colMan, int power, int source)
        {
            return Hit(power, null);
        }

        public virtual int HitBullet(ref CollectionManager colMan, int power, int source)
        {
            return Hit(ref colMan, power, source);
        }

        public virtual void HitPlayer(ref CollectionManager colMan, int source)
        {
        }

        protected virtual void HitWall(ref CollectionManager colMan)
        {
            HitWall();
        }
        #endregion

        /// <summary>
        /// Detect collisions between the object and a specified x,y location and x,y size.
        /// </summary>
        /// <param name="hitX"></param>
        /// <param name="hitY"></param>
        /// <param name="hitSizeX"></param>
        /// <param name="hitSizeY"></param>
        /// <returns></returns>
        public virtual bool IsHit(float hitX, float hitY, float hitSizeX, float hitSizeY)
        {
            float halfSizeY = sizeY / 2;
            float halfSizeX = sizeX / 2;
            return x + halfSizeX > hitX - hitSizeX && x - halfSizeX < hitX + hitSizeX && y + halfSizeY > hitY - hitSizeY && y - halfSizeY < hitY + hitSizeY;
        }

        /// <summary>
        /// Similar to IsHit(float, float, float, float), except takes a float as oppose to two floats for x,y size, essentially a square.
        /// </summary>
        /// <param name="hitX"></param>
        /// <param name="hitY"></param>
        /// <param name="hitSize"></param>
        /// <returns></returns>
        public virtual bool IsHit(float hitX, float hitY, float hitSize)
        {
            return x + this.sizeX > hitX - hitSize && x - this.sizeX < hitX + hitSize && y + this.sizeY > hitY - hitSize && y - this.sizeY < hitY + hitSize;
        }

        /// <summary>
        /// This function creates the 3d model transformation matrix for XNA to use to draw any 3D model associated with the object
        /// </summary>
        /// <returns>The xna matrix required by the xna draw function</returns>
        public virtual Matrix Transform()
        {
            Matrix transform;
            if (doRotation)
            {
                transform =
                    Matrix.CreateScale(this.tSize) *
                    Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotY), MathHelper.ToRadians(rotX), MathHelper.ToRadians(rotZ)) *
                    Matrix.CreateTranslation(new Vector3(this.x, this.y, z));
            }
            else
            {
                transform =
                    Matrix.CreateScale(this.tSize) *
                    Matrix.CreateTranslation(new Vector3(this.x, this.y, z));
            }

            return transform;
        }

        /// <summary>
        /// DoBump is called when this object is hit either in picks or battle, it does nothing for the base object.
        /// </summary>
        /// <param name="colMan"></param>
        /// <param name="hitter"></param>
        public void DoBump(ref CollectionManager colMan, BaseObject hitter)
        {
        }

        /// <summary>
        /// This function is used to implement object vs object collision,
        /// </summary>
        /// <param name="colMan"></param>
        /// <param name="objNumber"></param>
        public virtual void DoObjectCollisions(ref CollectionManager colMan, int objNumber)
        {
        }

        public virtual void SetPosition(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;

            position = new Vector3(x, y, z);
        }

        public virtual bool AttackTest(PlayerObject player)
        {

            return false;

        }

        public virtual Vector3 Position
        {
            get { return position; }
        }

        public virtual Vector3 Forward
        {
            get { return Vector3.Forward; }

        }

        public Vector3 Up
        {
            get { return Vector3.UnitZ; }

        }

        public Vector3 Velocity
        {
            get { return new Vector3(accX, accY, accZ); }
        }

        public void PlaySound3D(string cueName)
        {
            ScreenManager.colMan.audioManager.Play3DCue(cueName, this);
        }

    }
}
