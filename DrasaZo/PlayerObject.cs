/*
 * Runs one player's car through a race. Update either follows the recorded ghost race line, for an
 * AI on track, or reads input and passes it through PlayerMovement before the base physics update.
 * Around that, it handles pre-race revving, stall and control hints, weapons, pod ejection, camera
 * smoothing, sound pitch and rumble. Transform builds the body, head, burner, wheel and balloon
 * matrices used for drawing. Hits, falls, lap markers and battle results update lap position,
 * state and stats. wheels, engineSound and skidSound are used without checks in StartRace, Reset,
 * Heal and the sound methods, so they must be assigned before those are called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GameStateManagement;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Box2D.Physics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;


namespace DrasaZo
{
    public partial class PlayerObject : ModelObject
    {
        /// <summary>
        /// Seconds a message or control hint stays before Update clears it. The timers only advance
        /// while the player is visible.
        /// </summary>
        private const float messageTimeout = 2f;
        private const float hintTimeout = 3f;
        /// <summary>
        /// Used only for head indexes above 7.
        /// </summary>
        public AvatarRenderer Avatar;
        /// <summary>
        /// Item slot count; weapon selection wraps over this range.
        /// </summary>
        public int ItemCount = 3;
        public bool inGame = false;
        public bool inParty = false;
        public bool inShop = false;
        public float shopTransition = 0f;

        /// <summary>
        /// Filled with BoneCount identity matrices in the constructor so Transform can write avatar
        /// bone world matrices into it and read bone 19.
        /// </summary>
        private List<Matrix> bonesWorldSpace;

        /// <summary>
        /// True after the car breaks into a pod. This changes the car details, the matrices built
        /// in Transform, the floor test in DoGravity, and whether shooting is allowed.
        /// </summary>
        public bool IsPodded = false;
        public bool IsShootingRail = false;
        public int WarningLevel = 0;
        /// <summary>
        /// Toggles every 0.05 s in Update.
        /// </summary>
        public bool IsFlashOn = false;
        public float FlashCount = 0f;

        public float shootRate1;
        public float shootRate2;
        public int pNumber;
        private Color _colour;
        /// <summary>
        /// Setting the colour also sets maskColour and targetMaskColour to it.
        /// </summary>
        public Color Colour
        {
            get { return _colour; }
            set
            {
                _colour = value;
                maskColour = _colour.ToVector4();
                targetMaskColour = maskColour;
            }
        }
        public PlayerIndex inputIndex;
        public CarDetails Car = CarDetails.Caddy;
        public int currentWeapon;
        Random rand;
        public int continues;
        /// <summary>
        /// The camera eases from these previous positions each frame in UpdateCamera.
        /// </summary>
        public Vector3 camPos;
        public Vector3 oldCamPos;
        public Vector3 oldTargetPos;
        Vector3 target;
        public WheelObject wheels;
        public PlayerMovement movement;
 
        public PlayerItem[] items = new PlayerItem[] { new PlayerItem(), new PlayerItem(), new PlayerItem() };
        public string message = string.Empty;
        private float messageTimer = 0;
        /// <summary>
        /// invincibleCount counts up from the last hit, and IsInvincible holds while it is below 2
        /// s. StartRace sets it to 10 so a race starts without protection.
        /// </summary>
        public bool IsInvincible = false;
        public float invincibleCount = 0f;

        public ControlHint ControlHint = ControlHint.None;
        private float hintTimer = 0;
        /// <summary>
        /// Timers behind the Accelerate, Slide and Reverse hints.
        /// </summary>
        private float accelerateTimeout = 0f;
        public float slideTimeout = 0f;
        private float wrongWayTimeout = 0f;

        public int headIndex;
        public int colourIndex;
        public int score;

        public int fighterNumber = 0;

        /// <summary>
        /// Cleared at the start of each Update, set by wheel effects, and sent to the gamepad.
        /// </summary>
        public float hiFreqRumble = 0f;
        public float lowFreqRumble = 0f;
        /// <summary>
        /// Input from the previous frame, used to act only on button presses rather than holds.
        /// </summary>
        public PlayerInput oldP = new PlayerInput();
        public float targetRotX = 0f;
        public float targetRotY = 0f;
        /// <summary>
        /// Lowered by hits during a race and never below 0; each point actually lost drops a coin.
        /// </summary>
        public int galdalorMeter = 0;
        public int carIndex = 0;
        public ControlType controlType = ControlType.Keys;
        public string tauntSound = "D0Taunt";
        public string noSound = "D0No";
        public string yesSound = "D0Yes";

		/// <summary>
		/// True when the item subtypes sum above zero.
		/// </summary>
		public bool HasItems
		{
			get
			{
				return items.Sum(i => i.subType) > 0;
			}
		}
        /// <summary>
        /// Facing from rotZ in degrees: 0 faces +Y and 90 faces -X.
        /// </summary>
        public override Vector3 Forward
        {
            get
            {
                return new Vector3(-(float)Math.Sin(MathHelper.ToRadians(rotZ)), (float)Math.Cos(MathHelper.ToRadians(rotZ)), 0.0f);
            }
        }

        /// <summary>
        /// Built in Transform each frame. Burner matrices position the boost emitters, and the pod
        /// wheel matrices give skid positions.
        /// </summary>
        public Matrix galdalorBaseMatrix, galdalorHeadMatrix, galdalorMatrix,
            lBurnerMatrix, rBurnerMatrix, shadowMatrix, BalloonBaseMatrix, BalloonMatrix,
            fPodWheel, rPodWheel, podBurnerMatrix;

        public ParticleEmitter lBurner, rBurner, engine;
        public Vector3 oldFPodWheelPos = Vector3.Zero, oldRPodWheelPos = Vector3.Zero;
        /// <summary>
        /// Starts at 1. A race finishes when it exceeds the option LapCount.
        /// </summary>
        public int lapCount = 1;

        /// <summary>
        /// Index of the last lap marker accepted by IncrementLapCounter.
        /// </summary>
        public int lapMarkerCount = 0;
        /// <summary>
        /// Finishing order. StartRace sets 7, which CalBattleResult treats as not yet placed, and
        /// DestroyCar outside Battle sets 8.
        /// </summary>
        public int lapPosition = 0;
        public FloorsObject nextLapMarker = null;
        public float lapMarkerDistance = 0f;
        public List<TimeSpan> LapTimes = new List<TimeSpan>();
        public List<string> LapTimeStrings = new List<string>();

        public float lapTime = 0f;
        public PlayerStats stats;
        public Cue engineSound, skidSound;

        public int AIIndex = 0;
        public GameState state = GameState.PreRace;

        public float PitWaitCount = 0f;
        public float ShootWaitCount = 0f;
        bool timeTrialStarted = false;
        public GhostData GhostData = new GhostData();
        float stallCount = 0f;

        public bool onTrack = false;
        public int onTrackIndex = 0;
        public float onTrackTime = 0;
        public float offTrackTime = 0f;
        float performanceTickCount = 0f;
        public float perfomanceDelta = 1f;
        public float targetPerformanceDelta = 1f;
        public int targetPosition = 0;
        public float raceLineOffsetDelta = 0.5f;
        public float targetRaceLineOffsetDelta = 0.5f;
        /// <summary>
        /// Caps on AI pace. The row comes from the race class and the column from targetPosition,
        /// so Class must be 0 to 2 and targetPosition 0 to 8.
        /// </summary>
        public static float[,] MaxPerformanceDeltas = new float[,] {{0.9f,0.85f,0.8f,0.75f,0.7f,0.65f,0.6f,0.55f,0.5f},
                                                {0.95f,0.9f,0.9f,0.85f,0.82f,0.8f,0.75f,0.7f,0.65f},
                                                {1f,1f,0.95f,0.9f,0.85f,0.8f,0.75f,0.7f,0.65f}};
		public AudioListener cameraListener = new AudioListener();
        public bool IsRaceLineTargetVisible = false;
        /// <summary>
        /// EngineRevs builds during the pre-race countdown and becomes a launch boost or a boom on
        /// the first race frame.
        /// </summary>
        public float EngineRevs, EngineGlow;
        public PartyPointCollection PartyPoints = new PartyPointCollection();
        public float SpeedDelta;
        public string Name = "Player";

        /// <summary>
        /// The head index starts as the player number. The colour comes from the player collection
        /// unless that entry is white, in which case a colour is taken from an angle around the
        /// colour wheel.
        /// </summary>
        public PlayerObject(Vector2 size, Matrix[] bones, int playerNumber)
            : base(size, 0, bones, false, false)
        {
            isMasked = false;
            stats = new PlayerStats();
            movement = new PlayerMovement();
            rand = new Random();
            pNumber = playerNumber;
            this.doRotation = true;
            sizeX = 1f;
            sizeY = 1f;
            tSize = 1f;
            headIndex = playerNumber;
            if (ScreenManager.colMan.players.galdalorColours[headIndex] != Color.White)
            {
                Colour = ScreenManager.colMan.players.galdalorColours[headIndex];
            }
            else
            {
                Colour = PooMath.MixedColourFromAngle(playerNumber * PlayerCollection.colourAngle);
            }

            podBurnerMatrix = Matrix.CreateTranslation(new Vector3(0, -1f, 0.3f));
            height = 1f;
            engine = ScreenManager.colMan.particles.NewBlackSmokeEmitter(this.position);
            lBurner = ScreenManager.colMan.particles.NewProjectileTrailEmitter(lBurnerMatrix.Translation);
            rBurner = ScreenManager.colMan.particles.NewProjectileTrailEmitter(rBurnerMatrix.Translation);
            bonesWorldSpace = new List<Matrix>(AvatarRenderer.BoneCount);
            // Pre-sized so the bone index used in Transform is valid from the first frame.
            for (int i = 0; i < AvatarRenderer.BoneCount; i++) bonesWorldSpace.Add(Matrix.Identity);
        }
  
        public void StartRace()
        {
            // Sound cue names come from the head index; head 3 gives "D3Taunt", "D3Yes" and
            // "D3No".
            tauntSound = "D" + headIndex + "Taunt";
            yesSound = "D" + headIndex + "Yes";
            noSound = "D" + headIndex + "No";

            // Restores the normal car and heals before the rest of the race state is reset.
            UndoPod();
            invincibleCount = 10f;
            movement.carDet.Details = CarDetails.List[carIndex];
            movement.Throttle = 0f;
            stallCount = 0f;
            // A random start for tickCount so players do not tick in step.
            tickCount = (float)rand.NextDouble();
			lBurner = ScreenManager.colMan.particles.NewProjectileTrailEmitter(lBurnerMatrix.Translation);
			rBurner = ScreenManager.colMan.particles.NewProjectileTrailEmitter(rBurnerMatrix.Translation);
            oldPos = this.position;
            BreakBestLineSnap();
            onTrackIndex = 0;
            PitWaitCount = 0f;
            LapTimes.Clear();
            LapTimeStrings.Clear();
            lapTime = 0f;
            // Sentinel value for CalBattleResult meaning no placing yet.
            lapPosition = 7;
            timeTrialStarted = false;
			movement.dirtFriction = 1;
			movement.dirtOnTyres = 0;
            EngineRevs = 0;

            currentWeapon = 0;

            // In Breeding the state and next marker are left alone. Otherwise the next marker is
            // index 1, as the car starts on marker 0.
            if (ScreenManager.colMan.options.State != GameState.Breeding)
            {
                state = GameState.PreRace;
                if (ScreenManager.colMan.floors.lapMarkers.Count > 1)
                {
                    nextLapMarker = ScreenManager.colMan.floors.lapMarkers[1];
                }
            }

            stats.ClearRaceStats();
            this.body.angularVelocity = 0f;
            this.body.velocity = Vector2.Zero;
            movement.boostCharge = 0f;
            movement.slideCharge = 0f;
            this.active = true;
            life = maxLife;
            accZ = 0f;
            IsFalling = false;
            lapCount = 1;
            // AI tracking starts ten packets before the end of the ghost lap; with 500 packets it
            // starts at 490.
            if (ScreenManager.colMan.trackGhost.data.LapData.Count > 10)
            {
                AIIndex = ScreenManager.colMan.trackGhost.data.LapData.Count - 10;
            }
            else
            {
                AIIndex = 0;
            }

            // Camera and listener start far from the car and ease in through UpdateCamera.
            camPos = new Vector3(100f, 100f, 100f);
            oldCamPos = camPos;
            oldTargetPos = new Vector3(100f, 101f, 0f);
            cameraListener.Forward = this.Forward;
            cameraListener.Position = this.camPos;
            cameraListener.Up = this.Up;
            cameraListener.Velocity = this.Velocity;
            this.rotZ = 0f;
            this.rotY = 0f;
            this.rotX = 0f;
            this.worldMatrix = Transform();
            wheels.UpdateParentMatrix(this.worldMatrix);
            wheels.IsVisible = true;

            // In TimeTrial the list holds the ghost's best lap and a zero previous lap, which
            // BuildPrevLapTimeStrings labels B and P.
            if (ScreenManager.colMan.options.GameType == GameType.TimeTrial)
            {
                LapTimes.Clear();
                GhostData data = ScreenManager.colMan.trackGhost.data;
                if (data.LapData.Count > 0)
                {
                    LapTimes.Add(data.LapTime);
                    LapTimes.Add(TimeSpan.Zero);
                }
                BuildPrevLapTimeStrings();
            }
            else if (ScreenManager.colMan.options.GameType == GameType.Battle)
            {
                wheels.trailColour = new Color(maskColour);
            }
        }
        
        public void StartEngines()
        {
            if (ScreenManager.colMan.options.State != GameState.Breeding)
            {
                // The skid cue is started and paused at once so it is already loaded; later only
                // Pause and Resume are needed.
                if (!engineSound.IsPlaying)
                {
                    engineSound.Play();
                }
                if (engineSound.IsPaused)
                {
                    engineSound.Resume();
                }
                if (!skidSound.IsPlaying)
                {
                    skidSound.Play();
                    skidSound.Pause();
                }
            }
        }
        public override void Reset(float x, float y, float z, bool fullReset, float rand)
        {
            base.Reset(x, y, z, fullReset, rand);
            // Reset always sets three lives and clears the score; the weapon choice is cleared
            // only on a full reset.
            maxLife = 3;
            active = true;
            score = 0;
            sizeX = 0.5f;
            sizeY = 0.5f;

            if (fullReset)
            {
                currentWeapon = 0;
            }

            oldCamPos = new Vector3(x, y, z + 1);
            oldTargetPos = new Vector3(x, y, z);

            movement.slideCharge = 0;
            wheels.IsVisible = true;
            Heal();
        }
		public void Heal()
		{
			IsVisible = true;
			life = maxLife;
			// Burner emitters are created anew on each heal. carDet.Reset restarts the damage
			// count.
			lBurner = ScreenManager.colMan.particles.NewProjectileTrailEmitter(lBurnerMatrix.Translation);
			rBurner = ScreenManager.colMan.particles.NewProjectileTrailEmitter(rBurnerMatrix.Translation);
			wheels.IsVisible = true;
			movement.carDet.Reset();
		}
        public void ResetItems()
        {
            // ResetItems only marks items unused and keeps their types; ClearItems empties every
            // slot.
            foreach (PlayerItem i in items)
            {
                i.used = false;
            }
            currentWeapon = 0;
        }
        public void ClearItems()
        {
            foreach (PlayerItem i in items)
            {
                i.subType = (int)PlayerItemType.None;
            }
            currentWeapon = 0;
        }
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
			// Nothing updates for a player outside the game.
			if (!inGame) return;

            IsShootingRail = false;
			invincibleCount += deltaTime;
			IsInvincible = invincibleCount < 2;

			FlashCount += deltaTime;
			if (FlashCount > 0.05f)
			{
				FlashCount = 0f;
				IsFlashOn = !IsFlashOn;
			}

            hiFreqRumble = 0;
            lowFreqRumble = 0;

            WarningLevel = 0;



            CarDetails carDet = CarDetails.List[carIndex];
            stats.totalTime += deltaTime;
            lapTime += deltaTime;
            // PitWaitCount counts down and ShootWaitCount counts up. Any shot needs at least 0.05
            // s since the last, and AI weapons need 2 s.
            PitWaitCount -= deltaTime;
            ShootWaitCount += deltaTime;
            PlayerInput p = new PlayerInput();
            // Squared distance from oldPos to the current position, used for stall checks and race
            // distance.
            float movedSquared = Vector3.DistanceSquared(position, oldPos);

            foreach (PlayerItem i in items)
                i.Update(deltaTime);
            // An AI on the race line follows the ghost packets and skips input and PlayerMovement
            // completely.
            if (!this.controlType.IsHuman && onTrack && state == GameState.Race)
            {
                DoBestLineSnap(deltaTime);
                base.Update(deltaTime, ref colMan, 0.2f, objNumber);
            }
            else
            {//get user input
                // In the shop the input stays empty, so the car gets no control.
                if (!inShop)
                {
                    p = GetInput(deltaTime);
                }
                if (state == GameState.Race)
                {
                    // The first race frame spends the pre-race revs. Above 80 the engine blows
                    // with a boom; otherwise it becomes a boost, for example revs 70 give
                    // boostCharge 2. Revs are then zeroed so this happens once.
                    if (EngineRevs > 0f)
                    {
                        if (EngineRevs > 80f)
                        {
                            ScreenManager.colMan.booms.New(2f, position.X, position.Y, position.Z);
                        }
                        else
                        {
                            this.movement.boostCharge = EngineRevs / 35f;
                        }
                        EngineRevs = 0f;
                    }

                    if (!(ScreenManager.colMan.options.GameType == GameType.Battle))
                    {
                        stats.raceDistanceSquared += movedSquared;
                        // Moving less than 0.025 squared units in a frame counts as stalled. An AI
                        // stalled over 2 s is set falling, which leads to a respot. A human
                        // stalled over 3 s while not reversing gets the Reverse hint.
                        if (movedSquared < 0.025f)
                        {
                            stallCount += deltaTime;
                            if (!controlType.IsHuman)
                            {
                                if (stallCount > 2f)
                                {
                                    IsFalling = true;
                                }
                            }
                            else
                            {
                                if (stallCount > 3f && ControlHint == ControlHint.None && movement.Throttle >= (float)0)
                                {
                                    SetHint(ControlHint.Reverse);
                                }
                            }
                        }
                        else
                        {
                            // Moving again clears any message shown while stalled.
                            if (stallCount > 0f)
                            {
                                SetMessage(string.Empty);
                            }
                            stallCount = 0;
                        }
                    }
                    // Near the start, 3 s without forward throttle shows the Accelerate hint, and
                    // slideTimeout is held at 0 so the slide hint waits until the car has moved.
                    if (this.stats.raceDistanceSquared < 10)
                    {
                        accelerateTimeout += deltaTime;
                        slideTimeout = 0f;
                        if (p.tY > 0)
                        {
                            accelerateTimeout = 0f;
                        }
                        if (accelerateTimeout > 3f)
                        {
                            SetHint(ControlHint.Accelerate);
                        }
                    }

                    // Starting a slide in PlayerMovement resets this. After 15 s without one, the
                    // Slide hint is shown.
                    slideTimeout += deltaTime;
                    if (this.slideTimeout > 15f)
                    {
                        SetHint(ControlHint.Slide);
                    }

                    // A forward shot press takes priority over a backward press in the same frame.
                    if (p.shoot1 && !oldP.shoot1)
                    {
                        DoShoot(true);
                    }
                    else if (p.shoot2 && !oldP.shoot2)
                    {
                        DoShoot(false);
                    }

                    if (p.shoot5 && !oldP.shoot5)
                    {
                        DoShootDefence();
                    }

                    // Holding shoot4 breaks the car into a pod by choice.
                    if (p.shoot4 && !IsPodded)
                    {
                        EjectPod();
                    }

                    if (IsPodded)
                    {
                        //do tyre skids
                        Vector3 thisFPodWheelPos = fPodWheel.Translation;
                        Vector3 thisRPodWheelPos = rPodWheel.Translation;

                        colMan.backGround.AddSkid(new Skid(thisFPodWheelPos, oldFPodWheelPos, wheels.trailColour,deltaTime));
                        colMan.backGround.AddSkid(new Skid(thisRPodWheelPos, oldRPodWheelPos, wheels.trailColour,deltaTime));

                        oldFPodWheelPos = thisFPodWheelPos;
                        oldRPodWheelPos = thisRPodWheelPos;
                    }

                    EngineGlow = movement.slideCharge / carDet.slideChargeMax;
                }
                else
                {
                    // Outside a race the throttle revs the engine (not in TimeTrial), and then the
                    // input is emptied so the car cannot move.
                    if (!(ScreenManager.colMan.options.GameType == GameType.TimeTrial))
                    {
                        RevEngine(deltaTime, p);
                    }
                    p = new PlayerInput();
                    EngineGlow = EngineRevs / 100f;
                }
                // Movement sets velocities before the base update runs for this frame.
                movement.Update(this, p, deltaTime, ref colMan);
                base.Update(deltaTime, ref colMan, 0.2f, objNumber);

                // oldP is updated only outside the shop, so press detection compares with the last
                // input read.
                if (!inShop)
                {
                    DoWeaponSelect(p, oldP);
                    oldP = p;
                }
               
                UpdateCamera(deltaTime);
 
                if (ScreenManager.colMan.options.GameType == GameType.TimeTrial)
                {
                    GhostData.RecordLapData(deltaTime, this);
                }
            }

            // Squared distance to the next lap marker, computed whenever there is at least one
            // marker.
            if (ScreenManager.colMan.floors.lapMarkerCount > (float)0.2)
            {
                lapMarkerDistance = Vector3.DistanceSquared(this.position, nextLapMarker.position);
            }

            if (IsVisible)
            {
                if (state == GameState.Race)
                {

                    // Speed 40 and above gives full pitch. The skid pitch runs from 0.5 to 1, so
                    // speed 20 gives SpeedDelta 0.5 and skid pitch 0.75.
                    SpeedDelta = (movement.vel) / 40f;
                    if ((double)this.SpeedDelta > 1.0)
                    {
                        this.SpeedDelta = 1f;
                    }

                    engineSound.SetVariable("Pitch", this.SpeedDelta);
                    skidSound.SetVariable("Pitch", 1f - (1f - this.SpeedDelta) * 0.5f);

                    // Engine smoke grows by 50 particles per second for each hit taken.
                    engine.ParticlesPerSecond = movement.carDet.hitCount * 50;
                    float offset = 0.7f;
                    float rotation = body.rotation;
                    float sin = (float)Math.Sin(rotation);
                    float cos = (float)Math.Cos(rotation);
                    // The smoke source sits 0.7 units along the facing and 0.5 up from the body.
                    engine.Update(deltaTime, new Vector3(body.position.X - (sin * offset), body.position.Y + (cos * offset), position.Z + (float)0.5));
                }
                // Wheel effects happen only on the ground: one point at the centre for a pod, and
                // the four wheel positions for a car.
                if (z == (float)0)
                {
                    if (IsPodded)
                    {
                        DoWheelEffects(position);
                    }
                    else
                    {
                        DoWheelEffects(wheels.frontLOldPos);
                        DoWheelEffects(wheels.frontROldPos);
                        DoWheelEffects(wheels.BackLOldPos);
                        DoWheelEffects(wheels.BackROldPos);
                    }
                }
                // Only gamepad players vibrate, and finishing silences it.
                if (controlType == ControlType.XBox)
                {
                    if (state == GameState.Finished)
                    {
                        lowFreqRumble = 0;
                        hiFreqRumble = 0;
                    }
                    GamePad.SetVibration(inputIndex, lowFreqRumble, hiFreqRumble);
                }
                if (this.message.Length > 0)
                {
                    this.messageTimer += deltaTime;
                    if (this.messageTimer > messageTimeout)
                    {
                        this.message = string.Empty;
                    }
                }
                if (ControlHint != ControlHint.None)
                {
                    this.hintTimer += deltaTime;
                    if (this.hintTimer > hintTimeout)
                    {
                        this.ControlHint = ControlHint.None;
                    }
                }
            }
			else
			{
				// A hidden car stops emitting engine smoke.
				engine.ParticlesPerSecond = 0;
			}
        }

        public void UpdateCamera(float deltaTime)
        {
            float rotation = body.rotation;
            float sin = (float)Math.Sin(rotation);
            float cos = (float)Math.Cos(rotation);
            // The camera aims 4.5 units behind the car along its facing and 2.5 up. The camera and
            // its target close 5 and 10 times deltaTime of the gap per frame, or 2 before the
            // race. At 60 frames a second and catchUp 5, each frame covers one twelfth of the gap.
            float zOffset = -4.5f;
            float vertOffset = 2.5f;
            float catchUp = 5;
            float oldCatchUp = 10;
            if (state == GameState.PreRace)
            {
                catchUp = 2;
                oldCatchUp = 2;
            }
            Vector3 cPos = new Vector3(body.position.X - (sin * zOffset), body.position.Y + (cos * zOffset), vertOffset);
            camPos = oldCamPos + ((cPos - oldCamPos) * deltaTime * catchUp);
            oldCamPos = camPos;

            // The look target sits one unit above the car.
            Vector3 tPos = new Vector3(body.position, z + 1.0f);
            target = oldTargetPos + ((tPos - oldTargetPos) * deltaTime * oldCatchUp);
            oldTargetPos = target;

            // The audio listener follows the camera position but uses the car's facing.
            cameraListener.Forward = this.Forward;
            cameraListener.Position = this.camPos;
            cameraListener.Up = this.Up;
            cameraListener.Velocity = this.Velocity;
        }

        private void DoBestLineSnap(float deltaTime)
        {

            onTrackTime += deltaTime;
            performanceTickCount += deltaTime;

            // Pace eases toward the target pace times the cap for this class and target position.
            // Offset eases toward its own target.
            UpdateDelta(ref perfomanceDelta, targetPerformanceDelta * MaxPerformanceDeltas[(int)ScreenManager.colMan.options.Class, targetPosition], deltaTime);
            UpdateDelta(ref raceLineOffsetDelta, targetRaceLineOffsetDelta, deltaTime);

            GhostData data = ScreenManager.colMan.trackGhost.data;
            // Each packet covers lap time divided by packet count. With a 60 s lap and 600
            // packets, that is 0.1 s, so after 1 s at pace 0.9 the car is 9 packets past
            // onTrackIndex. The fractional part blends between that packet and the next, and the
            // modulo wraps past the lap end.
            float packetPos = (float)onTrackIndex + (float)((onTrackTime * perfomanceDelta) / (data.LapTime.TotalSeconds / (float)data.LapData.Count));
            float delta = packetPos - (int)packetPos;
            int laptimeIndex = (int)packetPos % data.LapData.Count;
            int laptimeIndex2 = (laptimeIndex + 1) % data.LapData.Count;

            AIIndex = laptimeIndex;

            PlayerGhostPacket p = data.LapData[laptimeIndex];
            PlayerGhostPacket p2 = data.LapData[laptimeIndex2];

            Vector3 wantedPosition = Vector3.Lerp(p.GetRaceLinePosition(raceLineOffsetDelta), p2.GetRaceLinePosition(raceLineOffsetDelta), delta);
            Vector3 wantedRotation = Vector3.Lerp(p.Rotations, p2.Rotations, delta);

            Vector3 previousPosition = position;
            // Position closes ten times deltaTime of the gap per frame. Velocity is derived from
            // that step so the physics body sees matching motion.
            position += (wantedPosition - position) * 10f * deltaTime;
            Vector3 velocity3 = position - previousPosition;
            body.velocity = new Vector2(velocity3.X, velocity3.Y) / deltaTime;

            body.angularVelocity = 0f;

            Vector3 oldRotation = new Vector3(rotX, rotY, rotZ);
            // If the heading difference is over 180 degrees, the target is shifted by 360 so the
            // car turns the short way. rotZ 350 toward 10 aims at 370, so rotZ can leave the 0 to
            // 360 range.
            if (Math.Abs(rotZ - wantedRotation.Z) > 180f)
            {
                if (rotZ < wantedRotation.Z)
                {
                    wantedRotation.Z -= 360f;
                }
                else
                {
                    wantedRotation.Z += 360f;
                }
            }
            oldRotation += (wantedRotation - oldRotation) * 10f * deltaTime;
            rotX = oldRotation.X;
            rotY = oldRotation.Y;
            rotZ = oldRotation.Z;

            body.rotation = MathHelper.ToRadians(rotZ);
            wheels.UpdateRotations(deltaTime, (float)1, p.Steering);
            // Boost and slide flags are copied from the ghost only so the burners and smoke show.
            movement.IsBoosting = p.IsBoosting;
            movement.sliding = p.IsSliding;
            movement.UpdateBoosters(this, deltaTime);

            // Every 2 s the pace targets are re-chosen, and tracking restarts from the current
            // packet with its time reset.
            if (performanceTickCount > 2f)
            {
                performanceTickCount = 0f;
                UpdatePerformanceDeltaTargets();
                onTrackIndex = this.AIIndex;
                onTrackTime = 0f;
            }
            DoAIWeapons();

        }

        private void UpdatePerformanceDeltaTargets()
        {
            // Ahead of the target position, the AI slows to 0.8 and offset 0. Behind it, 1 and
            // offset 1. On target, 0.9 and 0.5.
            if (lapPosition < targetPosition)
            {
                targetPerformanceDelta = 0.8f;
                targetRaceLineOffsetDelta = 0f;
            }
            else if (lapPosition > targetPosition)
            {
                targetPerformanceDelta = 1f;
                targetRaceLineOffsetDelta = 1f;
            }
            else
            {
                targetPerformanceDelta = 0.9f;
                targetRaceLineOffsetDelta = 0.5f;
            }
        }

        private void UpdateDelta(ref float delta, float target, float deltaTime)
        {
            // Moves by 0.5 per second toward the target without clamping, so it can step past by
            // one step.
            if (delta < target)
            {
                delta += 0.5f * deltaTime;
            }
            else if (delta > target)
            {
                delta -= 0.5f * deltaTime;
            }
        }

        private void DoWheelEffects(Vector3 pos)
        {

            float surfaceFriction = ScreenManager.colMan.backGround.GetFriction(new Vector2(pos.X, pos.Y));
            // Sliding on grip above 0.75 makes smoke. Grip of exactly 1 sets low rumble to half of
            // SpeedDelta.
            if (movement.sliding && surfaceFriction > 0.75f)
            {
                ScreenManager.colMan.particles.NewSmoke(pos, Vector3.Zero);
            }
            if (surfaceFriction == 1f)
            {
                lowFreqRumble = SpeedDelta / 2f;
            }
        }

        public void EjectPod()
        {
            // Breaking into a pod gives a boost of 2, swaps to pod details and resizes the body.
            // Heal restores life and clears the damage count, and the wheels are hidden.
            movement.boostCharge = 2f;
            this.Car = CarDetails.Pod;

            ResizeBody();

            Heal();

            IsPodded = true;
            wheels.IsVisible = false;

            ScreenManager.colMan.booms.New(3f, x, y, z);
            ScreenManager.colMan.PartyHUD.AddPenalty(this);

            // In Battle, losing the car can settle a placing.
            if (ScreenManager.colMan.options.GameType == GameType.Battle)
            {
                CalBattleResult();
            }
        }

        private void ResizeBody()
        {
            body.scale = Car.size;

            // Humans get 1 extra mass and AIs 0.5 less, so a car of weight 2 becomes 3 for a human
            // and 1.5 for an AI.
            float weight = Car.weight;
            if (this.controlType.IsHuman)
            {
                weight += 1f;
            }
            else
            {
                weight -= 0.5f;
            }
            body.mass = weight;
        }

        public void UndoPod()
        {
            this.Car = CarDetails.List[carIndex];

            ResizeBody();

            Heal();

            IsPodded = false;
            wheels.IsVisible = true;
        }

        public PlayerInput GetInput(float deltaTime)
        {
            PlayerInput pInput = new PlayerInput();
            pInput = ScreenManager.colMan.controls.GetInput(deltaTime, this.controlType, this.inputIndex, this);
            return pInput;
        }

        private void RevEngine(float deltaTime, PlayerInput p)
        {
            // Throttle adds 100 revs per second, capped at 100, then revs decay by their own size
            // times deltaTime. Held at full at 60 frames a second, revs settle near 98.3, above
            // the 80 that blows the engine at the start.
            EngineRevs += p.tY * 100f * deltaTime;

            if (EngineRevs > 100f)
            {
                EngineRevs = 100f;
            }
            engineSound.SetVariable("Pitch", EngineRevs / 100f);
            EngineRevs -= EngineRevs * deltaTime;
        }

        private void DoWeaponSelect(PlayerInput p, PlayerInput oldP)
        {
            // Selection wraps at both ends: left from slot 0 goes to slot 2.
            if (p.shiftLeft && !oldP.shiftLeft)
            {
                currentWeapon--;
                if (currentWeapon < 0)
                {
                    currentWeapon = ItemCount - 1;
                }
            }
            if (p.shiftRight && !oldP.shiftRight)
            {
                IncrementCurrentWeapon();
            }
        }

        private void IncrementCurrentWeapon()
        {
            currentWeapon++;
            if (currentWeapon >= ItemCount)
            {
                currentWeapon = 0;
            }
        }

        public void DoAIWeapons()
        {
            PlayerItemType subType = ScreenManager.colMan.backGround.GetAIItemZone(new Vector2(x, y));
            // An AI fires only inside an item zone, 2 s after its last shot and after the first
            // lap. It uses the first unused item of the zone's type.
            if (subType != PlayerItemType.None && ShootWaitCount >= 2 && lapCount > 1)
            {
                for (int i = 0; i < ItemCount; i++)
                {
                    if (items[i].subType == (int)subType && !items[i].used)
                    {
                        currentWeapon = i;
                        // Lap positions 0 and 1 fire forward; the others fire backward.
                        if (lapPosition < 2)
                        {
                            DoShoot(true);
                        }
                        else
                        {
                            DoShoot(false);
                        }
                        // Setting i to ItemCount ends the loop after one shot.
                        i = ItemCount;
                    }
                }
            }
        }

        public void DoShoot(bool isForward)
        {
            // Pods cannot shoot, and items work only in Race and Battle.
            if (ShootWaitCount >= 0.05f && !IsPodded)
            {
                if ((ScreenManager.colMan.options.GameType == GameType.Race || ScreenManager.colMan.options.GameType == GameType.Battle) && currentWeapon < ItemCount)
                {
                    PlayerItemType type = (PlayerItemType)items[currentWeapon].subType;

                    float rot = rotZ;
                    float vel = 40;
                    // A backward shot turns 180 degrees and gets no launch speed of its own.
                    if (!isForward)
                    {
                        rot += 180f;
                        vel = 0;
                    }

                    if (items[currentWeapon].ReadyToShoot && type != PlayerItemType.None)
                    {
                        //Shoot
                        switch (type)
                        {
                            case PlayerItemType.RocketSalvo:
                                ScreenManager.colMan.audioManager.Play3DCue("ShootRocket", this);

                                ScreenManager.colMan.bullets.New(x, y, z,
                                                body.velocity.X,
                                                body.velocity.Y,
                                                rot,
                                                vel, 2.3f, BulletType.Rocket,
                                                this, maskColour, -1);
                                break;
                            case PlayerItemType.HeatSeeker:
                                ScreenManager.colMan.audioManager.Play3DCue("ShootRocket", this);
                                int targetNumber = -1;
                                // A heat seeker targets the player one lap position ahead. It gets
                                // -1 when leading or when no player holds that position.
                                if (lapPosition > 0)
                                {
                                    PlayerObject playerAhead = ScreenManager.colMan.players.InGamePlayers.Where(p2 => (p2.lapPosition == (this.lapPosition - 1))).FirstOrDefault();
                                    if (playerAhead != null)
                                    {
                                        targetNumber = playerAhead.pNumber;
                                    }
                                }
                                ScreenManager.colMan.bullets.New(x, y, z,
                                                body.velocity.X,
                                                body.velocity.Y,
                                                rot,
                                                vel, 2.3f, BulletType.HeatSeeker,
                                                this, maskColour, targetNumber);
                                break;
                            case PlayerItemType.Mine:
                                ScreenManager.colMan.audioManager.Play3DCue("ShootMine", this);

                                // A mine is always dropped behind the car, whichever direction was
                                // asked for.
                                ScreenManager.colMan.bullets.New(x, y, z,
                                                body.velocity.X,
                                                body.velocity.Y,
                                                rotZ + 180f, 0, 2.4f, BulletType.Mine,
                                                this, maskColour, -1);
                                break;
                            case PlayerItemType.Boost:
                                // An AI leaves the race line for a boost so the physics thrust can
                                // move it.
                                if (!controlType.IsHuman)
                                {
                                    BreakBestLineSnap();
                                }
                                ScreenManager.colMan.audioManager.Play3DCue("BoostPad", this);

                                movement.boostCharge = 3f;
                                break;
                            case PlayerItemType.Oil:
                                // drop oil pos - veloc (normalised)
                                if (position.Z == 0f)
                                {
                                    Vector3 offset = position - oldPos;
                                    if (offset != Vector3.Zero)
                                        offset.Normalize();
                                    ScreenManager.colMan.backGround.AddOil(position - offset * 3);
                                }
                                break;
                            case PlayerItemType.Flare:
                                ScreenManager.colMan.audioManager.Play3DCue("ShootRocket", this);
                                // A flare is aimed at the closest bullet found, or along the shot
                                // direction when none is found.
                                int closestBullet = ScreenManager.colMan.bullets.FindClosest(x, y, this);
                                if (closestBullet > -1)
                                {
                                    BulletObject bullet = ScreenManager.colMan.bullets.objects[closestBullet] as BulletObject;
                                    float angle = PooMath.AngleTo(rotZ, this.body.position, bullet.body.position);

                                    ScreenManager.colMan.bullets.New(x, y, z,
                                                                body.velocity.X,
                                                                body.velocity.Y,
                                                                angle,
                                                                vel, 2.3f, BulletType.Flare,
                                                                this, maskColour, -1);
                                }
                                else
                                {
                                    ScreenManager.colMan.bullets.New(x, y, z,
                                                                body.velocity.X,
                                                                body.velocity.Y,
                                                                rot,
                                                                vel, 2.3f, BulletType.Flare,
                                                                this, maskColour, -1);
                                }
                                break;
                            case PlayerItemType.EMD:
                                ScreenManager.colMan.audioManager.Play3DCue("ShootEMD", this);
                                ScreenManager.colMan.booms.NewExpander(15f, x, y, z, this);
                                break;
                            case PlayerItemType.FiftyCal:
                                ScreenManager.colMan.audioManager.Play3DCue("Shoot50Cal", this);
                                // Cleared again at the start of the next Update, so it marks only
                                // the frame of the shot.
                                IsShootingRail = true;
                                break;
                        }
                        // A shot restarts the shot timer and uses the item.
                        ShootWaitCount = 0;
                        items[currentWeapon].Use();
                    }
                    // A non-rechargeable slot moves the selection on to the next slot, whether or
                    // not a shot went out.
                    if (!items[currentWeapon].Rechargable)
                    {
                        IncrementCurrentWeapon();
                    }

                    // Shot stats are counted each time this branch is reached.
                    if (isForward)
                    {
                        this.stats.shotsFiredForward++;
                    }
                    else
                    {
                        this.stats.shotsFiredBackwards++;
                    }

                }
            }
        }

        private void DoShootDefence()
        {
            // The first unused defence item is fired forward, then the earlier selection is
            // restored, undoing any change made by DoShoot.
            int savedWeapon = this.currentWeapon;
            for (int i = 0; i < items.Length; ++i)
            {
                var item = items[i];
                if (!item.used)
                {
                    if (item.Def.IsDefence)
                    {
                        this.currentWeapon = i;
                        this.DoShoot(true);
                        i = items.Length;
                    }
                }
            }
            this.currentWeapon = savedWeapon;
        }

        private float normalizeDiff(float diff)
        {
            if (diff > 4f)
            {
                diff = 4f;
            }
            else if (diff < -4f)
            {
                diff = -4f;
            }
            return diff;
        }

        public override void DoBump(PhysicsObject otherObj)
        {
            // A bumped AI leaves the race line so the collision can push it.
            if (!controlType.IsHuman)
            {
                BreakBestLineSnap();
            }
            base.DoBump(otherObj);
        }

        public override void HitEnemy(ref CollectionManager colMan)
        {
            // Grows the drawn size by a quarter before taking one hit.
            tSize = size + (size / 4f);
            Hit(1, null);
        }

		public override void HitBullet(BaseObject source)
		{
            // Bullets do nothing during the two seconds after a hit.
            if (IsInvincible)
                return;

			ScreenManager.colMan.particles.NewFirework(position);
			Hit(1, source);
		}

        public override void HitPlayer(PlayerObject p)
        {
            // In Battle a visible pod that touches another visible player damages that player and
            // destroys its own car.
            if (p != this
                && ScreenManager.colMan.options.GameType == GameType.Battle
                && IsPodded && IsVisible && p.IsVisible)
            {
                p.Hit(1, this);
                DestroyCar();
            }
        }

		public override int Hit(int amount, BaseObject source)
		{
            if (state == GameState.Race)
            {
                // In a race each hit costs meter points, and DropGaldalor logic in AddGaldalor
                // drops a coin for each point actually lost.
                AddGaldalor(-amount);
            }

			// Restarts the two-second invincibility window.
			invincibleCount = 0f;
			// Damage counts only while hits remain. Reaching the car's HitPoints destroys a Battle
			// pod, turns a car into a pod, and gives any other pod a penalty. A finished player
			// takes damage but does not change form.
			if (movement.carDet.hitCount < Car.HitPoints)
			{
				movement.carDet.DoDamage();
				if (state != GameState.Finished && movement.carDet.hitCount >= Car.HitPoints)
				{
					if (ScreenManager.colMan.options.GameType == GameType.Battle && IsPodded)
					{
						DestroyCar();
					}
					else if (!IsPodded)
					{
						EjectPod();
					}
					else if (IsPodded)
					{
						ScreenManager.colMan.PartyHUD.AddPenalty(this);
					}
				}
			}

			// The attacker gets a hit in its stats when the source is a player.
			PlayerObject attacker = source as PlayerObject;
			if (attacker != null)
			{
				attacker.stats.hits++;
			}
            
			ScreenManager.colMan.audioManager.Play3DCue(noSound, this);
			return 0;
		}

        private void DestroyCar()
        {
            // The boom is placed at ground level.
            ScreenManager.colMan.booms.New(3f, position.X, position.Y, (float)0);
            movement.carDet.Destroy();
            if (ScreenManager.colMan.options.GameType == GameType.Battle)
            {
                FinishBattle();
            }
            else
            {
                // Outside Battle a destroyed car takes lap position 8.
                lapPosition = 8;
            }
            if (IsPodded)
            {
                IsVisible = false;
            }
            state = GameState.Finished;
            SetMessage("Your race is over");
        }

        public void AddGaldalor(int amount)
        {
            // Loss is limited to what the meter holds: meter 2 and amount -5 give a meter of -3,
            // which sets amount to -2 and the meter to 0, so two coins drop.
            galdalorMeter += amount;
            if (galdalorMeter < 0)
            {
                amount -= galdalorMeter;
                galdalorMeter = 0;

            }

            if (amount < 0)
            {
                for (int i = 0; i < -amount; ++i)
                {
                    ScreenManager.colMan.collectibles.New(x, y, z + 1, CollectibleType.coin, true);
                }
            }
        }

        public override void kill()
        {
            // Only life is zeroed here.
            life = 0;
        }

		public override void killFell()
		{
			// In Race and TimeTrial a fall costs a penalty and respots the car; in Battle it
			// destroys the car and ends that player's battle.
			if (ScreenManager.colMan.options.GameType == GameType.Race || ScreenManager.colMan.options.GameType == GameType.TimeTrial)
			{
				ScreenManager.colMan.booms.New(3, position.X, position.Y, position.Z);
				ScreenManager.colMan.audioManager.Play3DCue("FallOut", this);
				ScreenManager.colMan.PartyHUD.AddPenalty(this);

				// Respot
				FloorsObject respotMarker = nextLapMarker;
				// By default the respot is at the next marker. Once past marker 2, the marker at
				// the current index is used and lapMarkerCount is lowered by one.
				if (lapMarkerCount > 2)
				{
					int markerIndex = lapMarkerCount--;
					if (markerIndex < 0)
						markerIndex = ScreenManager.colMan.floors.lapMarkerCount - 1;
					respotMarker = ScreenManager.colMan.floors.lapMarkers[markerIndex];
				}
				if (!controlType.IsHuman)
				{
					BreakBestLineSnap();
				}
				
				SetPosition(respotMarker.position);
				// The car drops in from height 10 with full grip restored and faces the way the
				// marker faces.
				z = 10f;
				accZ = 0f;
				IsFalling = false;
				movement.dirtOnTyres = 0;
				movement.friction = 1;
				movement.dirtFriction = 1;
				body.rotation = respotMarker.body.rotation;
			}
			else if (ScreenManager.colMan.options.GameType == GameType.Battle)
			{
				ScreenManager.colMan.booms.New(3f, position.X, position.Y, position.Z);
				ScreenManager.colMan.audioManager.Play3DCue("FallOut", this);
				movement.carDet.Destroy();
				FinishBattle();
			}
			// Every fall clears velocity, acceleration and stored boost, whatever the game type.
			body.velocity = new Vector2(0, 0);
			accX = 0f;
			accY = 0f;
			movement.boostCharge = 0f;
			movement.slideCharge = 0f;
		}

        public override Matrix Transform()
        {
            Matrix scaleMatrix = Matrix.CreateScale(tSize);
            Matrix rotMatrix = Matrix.CreateRotationZ(MathHelper.ToRadians(rotZ));
            Matrix finalMatrix = scaleMatrix * rotMatrix * Matrix.CreateTranslation(position);

            // A pod also pitches by rotY. Its two wheel points sit 0.2 ahead of and behind the
            // centre, and both burners share one matrix.
            if (IsPodded)
            {
                Matrix rotMatrix2 = Matrix.CreateRotationY(MathHelper.ToRadians(rotY));
                Matrix finalMatrix2 = scaleMatrix * rotMatrix2 * rotMatrix * Matrix.CreateTranslation(new Vector3(x, y, z));
                galdalorMatrix = Matrix.CreateTranslation(new Vector3(0f, 0.1f, 0.7f)) * finalMatrix2;

                galdalorBaseMatrix = Matrix.Identity;

                fPodWheel = Matrix.CreateTranslation(new Vector3(0, 0.2f, 0f)) * finalMatrix;
                rPodWheel = Matrix.CreateTranslation(new Vector3(0, -0.2f, 0f)) * finalMatrix;

                lBurnerMatrix = podBurnerMatrix * finalMatrix2;
                rBurnerMatrix = lBurnerMatrix;
                if (headIndex > 7)
                {
                    Avatar.World = PlayerCollection.GaldalorMatrix * galdalorMatrix;
                }
                finalMatrix = finalMatrix2;
            }
            else
            {
                // Wheels follow the unrolled matrix, so only the body rolls. The body is raised by
                // the car's bodyHeight.
                if (wheels != null)
                {
                    wheels.UpdateParentMatrix(finalMatrix);
                }
                CarDetails carDet = CarDetails.List[carIndex];

                Matrix rotMatrix2 = Matrix.CreateRotationY(MathHelper.ToRadians(-rotX)) *
                    Matrix.CreateRotationX(MathHelper.ToRadians(rotY));
                finalMatrix = scaleMatrix * rotMatrix * rotMatrix2 * Matrix.CreateTranslation(new Vector3(x, y, carDet.bodyHeight + z));

                float sin = (float)Math.Sin(MathHelper.ToRadians(rotZ));
                float cos = (float)Math.Cos(MathHelper.ToRadians(rotZ));
                // The head sits headPos.Y along the facing and headPos.Z up.
                Matrix headBaseMatrix = Matrix.CreateTranslation(new Vector3(-sin * carDet.headPos.Y, cos * carDet.headPos.Y, carDet.headPos.Z)) *
                    Matrix.CreateTranslation(new Vector3(x, y, carDet.bodyHeight + z));
                galdalorBaseMatrix = rotMatrix * rotMatrix2 * headBaseMatrix;

                // The head tilts four times as far as the body. The tilt is split between the X
                // and Z axes by the facing.
                float dirRotZ = sin * rotY;
                float dirRotY = cos * rotY;
                galdalorHeadMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(dirRotY * 4f)) *
                    Matrix.CreateRotationZ(MathHelper.ToRadians(dirRotZ * 4f));

                galdalorMatrix = rotMatrix * 
                    (Matrix.CreateRotationY(MathHelper.ToRadians(-rotX * 4f)) *
                    Matrix.CreateRotationX(MathHelper.ToRadians(rotY * 4f)))
                    * headBaseMatrix;

                lBurnerMatrix = carDet.lBurnerBaseMatrix * finalMatrix;
                rBurnerMatrix = carDet.rBurnerBaseMatrix * finalMatrix;
                if (headIndex > 7)
                {
                    Avatar.World = PlayerCollection.GaldalorMatrix * galdalorBaseMatrix;
                }
            }
            // The shadow keeps only the heading and sits at height 0.
            shadowMatrix = rotMatrix * Matrix.CreateTranslation(new Vector3(x, y, (float)0));

            // Head indexes below 8 hang the balloon from the head matrix; the others use avatar
            // bone 19 from the pod or car animation.
            if (headIndex < 8)
            {
                BalloonBaseMatrix = galdalorMatrix;
            }
            else
            {
                if (IsPodded)
                {
                    PooMath.BonesToWorldSpace(Avatar, ScreenManager.colMan.players.AvatarPodAnimation.BoneTransforms, bonesWorldSpace);
                }
                else
                {
                    PooMath.BonesToWorldSpace(Avatar, ScreenManager.colMan.players.AvatarCarAnimation.BoneTransforms, bonesWorldSpace);
                }
                BalloonBaseMatrix = PlayerCollection.AvatarBalloonMatrix * bonesWorldSpace[19];
            }
            Matrix balloonOffsetMatrix = Matrix.CreateTranslation(new Vector3(0f, 0f, 0.38f));
            // Penalties widen the balloon by 0.1 each and set its height, so 3 penalties give 1.3
            // by 3, and none gives a flat balloon.
            BalloonMatrix = Matrix.CreateScale(new Vector3(1f + stats.penaltyCount * 0.1f, 1f, (float)stats.penaltyCount)) * balloonOffsetMatrix * BalloonBaseMatrix;

            return finalMatrix;
        }

        internal void ResetPhysics(ref CollectionManager colMan)
        {
            CarDetails carDet = CarDetails.List[carIndex];
            float weight = carDet.weight;
            if (this.controlType.IsHuman)
            {
                weight += 1f;
            }
            else
            {
                weight -= 0.5f;
            }
            // Each call builds and adds a new body with the same mass rule as ResizeBody, low
            // friction, and a player tag.
            body = new RigidBody().Set(this, carDet.size, new Vector2(0f, 0f), weight);
            colMan.physics.Add(body);
            body.friction = 0.01f;
            body.bodyType = BodyType.Player;
            body.playerNumber = pNumber;
            z = 0f;
            accZ = 0f;
            IsFalling = false;
            bumpable = true;
            movement.slideCharge = 0f;
			wheels.IsVisible = true;
        }

        public Matrix GetCamera()
        {
            // The world's up axis is Z.
            return Matrix.CreateLookAt(camPos, target, new Vector3(0, 0f, 1f));
        }

        internal void IncrementLapCounter(int itemNumber, FloorsObject nextMarker)
        {
            // A marker counts if it is up to five ahead of the last one, or if it is marker 0
            // reached from the final marker, which completes a lap. With markers 0 to 19, going
            // from 19 to 0 is a lap, and going from 3 to 9 is ignored.
            if (itemNumber > lapMarkerCount && itemNumber <= lapMarkerCount + 5 ||
                itemNumber == 0 && lapMarkerCount == ScreenManager.colMan.floors.lapMarkerCount - 1)
            {
                //Lap counted
                if (itemNumber == 0)
                {
                    if (ScreenManager.colMan.options.GameType == GameType.Race)
                    {
                        if (!controlType.IsHuman && onTrack)
                        {
                            onTrackIndex = 0;
                            onTrackTime = 0;
                        }
                        // A human finishing the first lap without firing, while holding items,
                        // gets the Shoot hint.
                        if (controlType.IsHuman && lapCount == 1)
                        {
                            if (stats.ShotsFired == 0 && HasItems)
                            {
                                SetHint(ControlHint.Shoot);
                            }
                        }
                        
                        lapCount++;
                        // Lap time is stored in whole milliseconds. Reaching LapCount announces
                        // the final lap, and going past it finishes the race.
                        LapTimes.Add(new TimeSpan(0, 0, 0, 0, (int)(lapTime * 1000f)));
                        BuildPrevLapTimeStrings();
                        lapTime = 0f;

                        if (lapCount == ScreenManager.colMan.options.LapCount)
                        {
                            
                            if (controlType.IsHuman)
                            {
                                ScreenManager.colMan.audioManager.soundBank.PlayCue("RaceLastLap");
                                SetMessage("Final lap");
                            }
                        }
                        else if (lapCount > ScreenManager.colMan.options.LapCount)
                        {
                            FinishRace();
                        }
                        else
                        {
                            if (controlType.IsHuman)
                            {
                                ScreenManager.colMan.audioManager.soundBank.PlayCue("RaceLap");
                            }
                        }
                    }
                    else if (ScreenManager.colMan.options.GameType == GameType.Drag)
                    {
                        // In Drag a single lap ends the race.
                        lapCount++;
                        LapTimes.Add(new TimeSpan(0, 0, 0, 0, (int)(lapTime * 1000f)));
                        BuildPrevLapTimeStrings();
                        lapTime = 0f;
                        FinishRace();
                    }
                    else if (ScreenManager.colMan.options.GameType == GameType.TimeTrial)
                    {
                        // The first crossing only starts timing and turns on the ghost. Later
                        // crossings keep the best lap in slot 0 and the latest in slot 1. Beating
                        // the ghost's lap stores this run as the new ghost and starts a fresh
                        // recording.
                        if (timeTrialStarted && controlType.IsHuman)
                        {
                            TimeSpan lapTimeSpan = new TimeSpan(0, 0, 0, 0, (int)(lapTime * 1000f));
                            if (LapTimes.Count == 0)
                            {
                                LapTimes.Add(lapTimeSpan);
                                LapTimes.Add(lapTimeSpan);
                            }
                            else if (LapTimes[0] > lapTimeSpan)
                            {
                                LapTimes[0] = lapTimeSpan;
                            }
                            LapTimes[1] = lapTimeSpan;
                            BuildPrevLapTimeStrings();
                            GhostData data = ScreenManager.colMan.trackGhost.data;
                            if (data.LapTime > lapTimeSpan)
                            {
                                GhostData.LapTime = lapTimeSpan;
                                data.SetNewBestLapData(GhostData);
                                GhostData.LapData = new List<PlayerGhostPacket>();
                            }
                        }
                        else
                        {
                            timeTrialStarted = true;
                            if (ScreenManager.colMan.trackGhost.data.LapData.Count > 0)
                            {
                                ScreenManager.colMan.trackGhost.data.IsActive = true;
                            }
                        }
                        GhostData.StartLap();
                        ScreenManager.colMan.trackGhost.data.StartLap();
                        lapTime = 0f;
                    }
                }
                // Any accepted marker becomes the new reference, lap or not.
                nextLapMarker = nextMarker;
                lapMarkerCount = itemNumber;

            }
        }

        private void FinishRace()
        {
            // The first human to finish stops the track music and plays the finish cue once for
            // everyone.
            if (controlType.IsHuman && !ScreenManager.colMan.players.FirstHumanIn)
            {
                ScreenManager.colMan.audioManager.StopTrackMusic();
                ScreenManager.colMan.audioManager.soundBank.PlayCue("RaceFinish");
                ScreenManager.colMan.players.FirstHumanIn = true;
            }
			// The count runs before this player is marked finished, so the first finisher gets 0.
			lapPosition = ScreenManager.colMan.players.InGamePlayers.Count(p => (p.state == GameState.Finished));
            state = GameState.Finished;
            engineSound.Pause();
            if (skidSound.IsPlaying)
            {
                skidSound.Pause();
            }
        }

        private void BuildPrevLapTimeStrings()
        {
            LapTimeStrings.Clear();
            if (ScreenManager.colMan.options.GameType == GameType.Race)
            {
                int lapNumber = 1;
                foreach (TimeSpan lapTimeSpan in LapTimes)
                {
                    // For example, lap 1 of 83.456 s reads "1-01:23:456". In TimeTrial the first
                    // line is labelled B and the rest P.
                    LapTimeStrings.Add(string.Format("{0}-{1:00}:{2:00}:{3:000}", lapNumber, lapTimeSpan.Minutes, lapTimeSpan.Seconds, lapTimeSpan.Milliseconds));
                    lapNumber++;
                }
            }
            else if (ScreenManager.colMan.options.GameType == GameType.TimeTrial)
            {
                int lapNumber = 1;
                foreach (TimeSpan lapTimeSpan in LapTimes)
                {
                    LapTimeStrings.Add(string.Format("{0}-{1:00}:{2:00}:{3:000}", lapNumber == 1 ? "B" : "P", lapTimeSpan.Minutes, lapTimeSpan.Seconds, lapTimeSpan.Milliseconds));
                    lapNumber++;
                }
            }
        }

        private void DoItemPickup()
        {
        }

		internal void EndRace()
		{
            state = GameState.PostRace;
			foreach (PlayerItem i in items)
				i.used = false;
            PauseSoundAndVibration();
		}

        public void PauseSoundAndVibration()
        {
            PauseSounds();
            lowFreqRumble = 0f;
            hiFreqRumble = 0f;
            if (controlType == ControlType.XBox)
            {
                GamePad.SetVibration(inputIndex, lowFreqRumble, hiFreqRumble);
            }
        }

        public void FinishBattle()
        {
            // A battle result is worked out only once per player.
            if (state != GameState.Finished)
            {
                state = GameState.Finished;
                CalBattleResult();
            }
        }

        public void CalBattleResult()
        {
            // Only a player still holding the sentinel 7 is placed, at the number of human party
            // players not yet finished. A player that took more than one hit is also hidden.
            if (lapPosition == 7)
            {
                this.lapPosition = ScreenManager.colMan.players.InPartyHumanPlayers.Count(p => (p.state != GameState.Finished));
                if (movement.carDet.hitCount > 1)
                {
                    IsVisible = false;
                }
            }
        }

        public void PauseSounds()
        {
            if (engineSound.IsPlaying)
            {
                engineSound.Pause();
            }
            if (skidSound.IsPlaying)
            {
                skidSound.Pause();
            }
        }

        internal void ResumeSounds()
        {
            // Only the engine resumes; the skid cue stays paused until a slide resumes it.
            if (engineSound.IsPaused)
            {
                engineSound.Resume();
            }
        }

        public void SetMessage(string newMessage)
        {
            // Setting a message or hint restarts its display timer.
            message = newMessage;
            messageTimer = 0;
        }

        public void SetHint(ControlHint h)
        {
            this.ControlHint = h;
            hintTimer = 0f;
        }

        public void BreakBestLineSnap()
        {
            // A hidden car stays on the race line.
            if (IsVisible)
            {
                onTrack = false;
                offTrackTime = 0f;
            }
        }

        internal void SnapToBestLine()
        {
            // Rejoins the line at the packet last tracked, with time starting again.
            if (!onTrack)
            {
                onTrack = true;
                onTrackIndex = AIIndex;
                onTrackTime = 0f;
            }
        }

        protected override void DoGravity(float deltaTime)
        {
            // Gravity lowers vertical speed by 25.4 per second.
            accZ += -25.4f * deltaTime;
            bool onTheFloor = true;
            
            // Pods and AIs test the floor at their centre. A human car counts as supported while
            // any one of its four wheels is over ground.
            if (IsPodded || !controlType.IsHuman)
            {
                onTheFloor = ScreenManager.colMan.backGround.GetHeight(position);
            }
            else
            {
                onTheFloor = !(!ScreenManager.colMan.backGround.GetHeight(wheels.BackLOldPos) &&
                    !ScreenManager.colMan.backGround.GetHeight(wheels.BackROldPos) &&
                    !ScreenManager.colMan.backGround.GetHeight(wheels.frontLOldPos) &&
                    !ScreenManager.colMan.backGround.GetHeight(wheels.frontROldPos));
            }

            if (onTheFloor)
            {
                if (!IsFalling)
                {
                    // Landing clamps height and vertical speed to 0, and plays a bump sound when
                    // the previous height was above 0.
                    if (z <= 0f)
                    {
                        z = 0;
                        accZ = 0f;
                        if (oldPos.Z > 0)
                        {
                            PlaySound3D("Bump");
                        }
                    }
                }
            }
            else
            {
                // Off the floor and below -0.1, the car starts falling and the cue plays once.
                // From then on the floor no longer catches it.
                if (z < -0.1f)
                {
                    if (!IsFalling)
                    {
                        ScreenManager.colMan.audioManager.Play3DCue("FallOut2", this);
                    }
                    IsFalling = true;
                }
            }
            if (IsFalling)
            {
                // A fall ends in killFell once the car sinks below -10.
                if (z < -10f)
                {
                    killFell();
                }
            }
        }
    }
}
