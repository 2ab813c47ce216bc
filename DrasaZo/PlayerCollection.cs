/*
 * Keeps the fixed pool of player cars and runs them through a party. LoadContent loads the car,
 * head, pod and balloon assets and creates every PlayerObject slot with its wheels and looping
 * engine cue, so it must run before the other methods touch objects. SetInGamePlayers turns each
 * slot's inGame, inParty and control flags into the InGamePlayers, InPartyPlayers and
 * InPartyHumanPlayers arrays that Start, Update, the draw methods, FindClosest and
 * CalculateRaceResult walk. Start places players on the grid, Update re-sorts InGamePlayers in
 * race and drag modes and writes each lapPosition, and CalculateRaceResult turns those positions
 * into points, awards and party score entries. A lapPosition of 8 is handled apart throughout:
 * such players sort last and keep that value.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using System.Linq;
using CustomAvatarAnimation;

#endregion

namespace DrasaZo
{
    public partial class PlayerCollection : ModelCollection
    {
        /// <summary>
        /// Set by StartEngines after every in-game player has had StartEngines called.
        /// </summary>
        public bool EnginesStarted = false;
		/// <summary>
		/// Number of car bodies; sizes the burner and shadow arrays and the asset loop in
		/// LoadContent and is passed to the base as its model count, so carIndex has to stay below
		/// 3.
		/// </summary>
		public const int cars = 3;
        /// <summary>
        /// Number of heads; galdalorNames, galdalorColours and galdalorAIParams each hold nine
        /// entries indexed by headIndex, and LoadContent loads heads 0 to 8.
        /// </summary>
        public const int heads = 9;
        public const int colours = 8;
        public const int colourAngle = 45;
        public bool FirstHumanIn = false;
        /// <summary>
        /// Filled from the standing animation by InitialiseBones and sized to the avatar renderer's
        /// bone count.
        /// </summary>
        Matrix[] avatarBones = new Matrix[AvatarRenderer.BoneCount];
        /// <summary>
        /// Turns a head by 90 degrees about X; DrawPlayerHead applies it before the caller's world
        /// matrix to orient an avatar head.
        /// </summary>
        public static Matrix GaldalorMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(90));
        /// <summary>
        /// Rotates 90 degrees about X, then 180 degrees about Z, then moves by -0.05 along Y, in
        /// that order because XNA matrices apply left to right.
        /// </summary>
        public static Matrix AvatarBalloonMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(90)) * Matrix.CreateRotationZ(MathHelper.ToRadians(180)) * Matrix.CreateTranslation(0,-0.05f,0);
        public int fighterCount;
        public Texture2D testDot;
        public Fighter[] fighters;

        /// <summary>
        /// Index 8, "Avatar", is the head that DrawPlayerHeads swaps for the player's avatar when
        /// one is set.
        /// </summary>
        public string[] galdalorNames = { "Hazmatt", "Peaches", "Helmut", "A1", "Berrill", "Joe", "The Captain", "Afro Chimp", "Avatar" };
        /// <summary>
        /// Per-head tints; a White entry means the head has no tint of its own.
        /// </summary>
        public Color[] galdalorColours = { Color.White, Color.White, Color.Gray, new Color(138,78,0), Color.White, Color.White, Color.White, Color.White, Color.White };
        /// <summary>
        /// One parameter set per head; all nine hold the same values.
        /// </summary>
        public PlayerAIParams[] galdalorAIParams = { new PlayerAIParams(150f, 5f, 250f, 0.5f), new PlayerAIParams(150f, 5f, 250f, 0.5f), new PlayerAIParams(150f, 5f, 250f, 0.5f), new PlayerAIParams(150f, 5f, 250f, 0.5f), new PlayerAIParams(150f, 5f, 250f, 0.5f), new PlayerAIParams(150f, 5f, 250f, 0.5f), new PlayerAIParams(150f, 5f, 250f, 0.5f), new PlayerAIParams(150f, 5f, 250f, 0.5f), new PlayerAIParams(150f, 5f, 250f, 0.5f) };
        public const int MaxPlayers = 8;
        
        /// <summary>
        /// The three arrays start empty, so every loop over them does nothing and InGameCount is 0
        /// until SetInGamePlayers runs.
        /// </summary>
        public PlayerObject[] InGamePlayers = new PlayerObject[0];
        public PlayerObject[] InPartyPlayers = new PlayerObject[0];
        public PlayerObject[] InPartyHumanPlayers = new PlayerObject[0];
        public CustomAvatarAnimation.CustomAvatarAnimationPlayer AvatarPodAnimation;
        public Matrix AvatarPodHeadPos;
        public CustomAvatarAnimation.CustomAvatarAnimationPlayer AvatarCarAnimation;
        public Matrix AvatarCarHeadPos;
        private Matrix avatarHeadBase;
        private AvatarAnimation avatarAnimation;
        /// <summary>
        /// pNumber of the player holding the truffle, or -1 for none; Start clears it and both Draw
        /// methods put the collectible model over the holder's head.
        /// </summary>
        public int PlayerWithTruffle = -1;
        /// <summary>
        /// Grows by deltaTime in Update whenever more than one player is in the game.
        /// </summary>
        public float TrufflePassTickCount = 0;

        public Texture2D[] galdalorTexs;
        public Texture2D[] splashTexs;
        public Texture2D[] shadowTexs;
        public Texture2D burnerTex;

        public Model[] galdalorModels;
        public Model[] burnerModels;
        public Model[] shadowModels;

        public Model BalloonHat;
        public Model Balloon;
        public Texture2D BalloonTex;
        public Texture2D targetWarningTex;
        public Model targetWarningModel;

        public Texture2D podTex;
        public Model pod;
        public Model podGaldalor;
        public int lastStartPos = 0;
        #region Constructor
        /// <summary>
        /// The base is given MaxPlayers slots, the PerPixelToon effect name and cars as its model
        /// count.
        /// </summary>
        public PlayerCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, MaxPlayers, "PerPixelToon", cars, colMan)
        {
            // clearInactive is off; slots are addressed by fixed index below
            // (objects[playerNumber], pNumber), including inactive players.
            clearInactive = false;
            // Head arrays get heads entries and car arrays get cars entries; LoadContent fills
            // them.
            galdalorModels = new Model[heads];
            galdalorTexs = new Texture2D[heads];
            splashTexs = new Texture2D[heads];

            burnerModels = new Model[cars];
            
            shadowModels = new Model[cars];
            shadowTexs = new Texture2D[cars];

        }
        #endregion
        #region Public Properties
        public int InGameCount
        {
            get { return InGamePlayers.Length;}
        }


        #endregion

        /// <summary>
        /// Rebuilds the three player arrays from each slot's flags and has to run again after
        /// inGame, inParty or controlType change, as FillParty and EmptyParty do. Audio listeners
        /// are cleared first and one is added per in-game human, so after this call the listener
        /// list matches InPartyHumanPlayers.
        /// </summary>
        public void SetInGamePlayers()
        {
            ScreenManager.colMan.audioManager.listeners.Clear();
            List<PlayerObject> inGameList = new List<PlayerObject>();
            List<PlayerObject> inPartyList = new List<PlayerObject>();
            List<PlayerObject> inPartyHumanList = new List<PlayerObject>();
            foreach (PlayerObject player in objects)
            {
                // Only non-White head colours override, so heads 2 and 3 force grey and an RGB of
                // 138, 78, 0, while every other head keeps whatever Colour the player already has.
                if (galdalorColours[player.headIndex] != Color.White)
                {
                    player.Colour = galdalorColours[player.headIndex];
                }
                // In-game players become active, show their wheels and are healed; all others are
                // hidden and made inactive.
                if (player.inGame)
                {
                    inGameList.Add(player);

                    player.wheels.IsVisible = true;
                    
                    player.active = true;
                    player.Heal();
                }
                else
                {
                    player.wheels.IsVisible = false;
                    player.active = false;
                }
                if (player.inParty)
                {
                    inPartyList.Add(player);
                }
                // Collects in-game humans; inParty is not checked here. Each gets its camera
                // listener parked at (0, 1000, 0) and wrapped as an audio listener.
                if (player.inGame && 
                    (player.controlType.IsHuman))
                {
                    inPartyHumanList.Add(player);
                    player.cameraListener.Position = new Vector3(0, 1000, 0);
                    ScreenManager.colMan.audioManager.listeners.Add(new GaldalorListener(player.cameraListener));
                }
                // Computer names are rebuilt from the head on every call, so repeated calls do not
                // stack the prefix: headIndex 6 gives "CPU-The Captain". A human keeps a chosen
                // name and only the default "Player" is replaced by the head name.
                if (!player.controlType.IsHuman)
                {
                    player.Name = "CPU-" + galdalorNames[player.headIndex];
                }
                else if (player.Name == "Player")
                {
                    player.Name = galdalorNames[player.headIndex];
                }
            }
            // New arrays replace the old ones, so code still holding an old array keeps the old
            // membership.
            InGamePlayers = inGameList.ToArray<PlayerObject>();
            InPartyPlayers = inPartyList.ToArray<PlayerObject>();
            InPartyHumanPlayers = inPartyHumanList.ToArray<PlayerObject>();
        }

        public Texture2D GetText()
        {
            return texture;
        }

        /// <summary>
        /// Only adds while a free slot remains. The flag passed to base.New is whether the slot
        /// about to be used has a zero score, and count - 1 then addresses that slot, relying on
        /// base.New having advanced count by one.
        /// </summary>
        public void New(float x, float y, float z, ControlType controlType)
        {
            if (count < maxObjects)
            {
                base.New(x, y, z, ((PlayerObject)objects[count]).score == 0);
                SetIntput(count - 1, controlType);
            }
        }
        
        /// <summary>
        /// Asset names are built from the index, so car 0's burner is Content\Fighters\0BurnerModel
        /// and head 8's model is Content\Fighters\8GaldalorModel.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            burnerTex = content.Load<Texture2D>(@"Content\Fighters\Burner");
            for (int i = 0; i < cars; i++)
            {
                burnerModels[i] = content.Load<Model>(@"Content\Fighters\" + i + "BurnerModel");
                shadowTexs[i] = content.Load<Texture2D>(@"Content\Fighters\" + i + "ShadowTex");
                shadowModels[i] = content.Load<Model>(@"Content\Fighters\" + i + "Shadow");
            }

            for (int i = 0; i < heads; i++)
            {
                galdalorTexs[i] = content.Load<Texture2D>(@"Content\Fighters\" + i + "GaldalorTex");
                splashTexs[i] = content.Load<Texture2D>(@"Content\Fighters\" + i + "Splash");
                galdalorModels[i] = content.Load<Model>(@"Content\Fighters\" + i + "GaldalorModel");
            }

            // Creates every slot up front with three lives and inactive, each with a wheel object
            // and engine and skid cues from the shared audio manager; SetInGamePlayers later
            // decides which slots are used.
            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new PlayerObject(new Vector2(.1f, .1f), GetBones(0), i); 
                objects[i].maxLife = 3;
                objects[i].active = false;
                PlayerObject player = (PlayerObject)objects[i];

                ScreenManager.colMan.wheels.New(player.size, .66f, -.68f, .45f, .2f, player);
                // Takes the wheel object just added, which relies on wheels.New appending it at
                // count - 1.
                player.wheels = (WheelObject)ScreenManager.colMan.wheels.objects[ScreenManager.colMan.wheels.count - 1];

                player.engineSound = ScreenManager.colMan.audioManager.soundBank.GetCue("PlayerEngine");
                player.skidSound = ScreenManager.colMan.audioManager.soundBank.GetCue("SkidRepeat");

                ScreenManager.colMan.audioManager.loopingCues.Add(new LoopingCue3D { Emitter = player, Cue = player.engineSound });
                // Every slot's engine cue is registered as a looping 3D cue, but only slots 0 to 3
                // get their skid cue registered.
                if (i < 4)
                {
                    ScreenManager.colMan.audioManager.loopingCues.Add(new LoopingCue3D { Emitter = player, Cue = player.skidSound });
                }

            }

            targetWarningTex = content.Load<Texture2D>(@"Content\Fighters\TargetWarningTex");
            targetWarningModel = content.Load<Model>(@"Content\Fighters\TargetWarning");

            Balloon = content.Load<Model>(@"Content\Fighters\Balloon");
            BalloonTex = content.Load<Texture2D>(@"Content\Fighters\BalloonTex");
            BalloonHat = content.Load<Model>(@"Content\Fighters\BalloonHat");

            podTex = content.Load<Texture2D>(@"Content\Fighters\PodTex");
            pod = content.Load<Model>(@"Content\Fighters\Pod");
            podGaldalor = content.Load<Model>(@"Content\Fighters\PodGaldalor");
            // Binds the shared toon lookup texture to the effect's CelMap parameter.
            effect.Parameters["CelMap"].SetValue(ScreenManager.colMan.toonLookup);

            // Loads the pod pose and the car pose that DrawPlayerHeads chooses between by
            // IsPodded.
            var avPod = content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(@"Content\Fighters\PodAvatar");
            AvatarPodAnimation = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(avPod.Name, avPod.Length, avPod.Keyframes);
            var avCar = content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>(@"Content\Fighters\CarAvatar");
            AvatarCarAnimation = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(avCar.Name, avCar.Length, avCar.Keyframes);
        }


        /// <summary>
        /// Puts every in-game player on the grid and starts its race. Players are sorted by
        /// LastRacePosition, so the previous winner takes startPositions[0], second place
        /// startPositions[1] and so on; j counts only players that were placed.
        /// </summary>
        public void Start()
        {
            int j = 0;
            PlayerWithTruffle = -1;
            int pos = colMan.floors.GetNextLapMarker(lastStartPos);
            PlayerObject[] sortedInGamePlayers = InGamePlayers.OrderBy(p => p.stats.LastRacePosition).ToArray();

            foreach (PlayerObject player in sortedInGamePlayers)
            {
                if (player.inGame)
                {
                    // Outside time trial each player gets its own start slot, a lap marker count
                    // of 0 and the slot's heading; players beyond the last slot fall back to (100,
                    // 100, 0).
                    if (ScreenManager.colMan.options.GameType != GameType.TimeTrial)
                    {
                        if (ScreenManager.colMan.floors.startPositions.Count > j)
                        {
                            FloorsObject fo = ScreenManager.colMan.floors.startPositions[j];
                            player.SetPosition(fo.position);
                            player.lapMarkerCount = 0;
                            player.body.rotation = fo.body.rotation;
                            // In battle the heading is replaced so each car faces the point (100,
                            // 100); FindAngle's result goes through ToRadians, so it is taken as
                            // degrees.
                            if (ScreenManager.colMan.options.GameType == GameType.Battle)
                            {
                                player.body.rotation = MathHelper.ToRadians(PooMath.FindAngle(new Vector2(player.body.position.X,player.body.position.Y),new Vector2(100,100)));
                            }
                        }
                        else
                        {
                            player.SetPosition(new Vector3(100, 100, 0));
                        }
                    }
                    else
                    {
                        // In time trial humans, and computer players when trackGhost has no lap
                        // data, start at the last start position with lapMarkerCount one below the
                        // track's marker total, or at (100, 100, 0) when there are too few start
                        // positions; a computer player with ghost data starts at the ghost's first
                        // recorded position.
                        if (player.controlType.IsHuman || ScreenManager.colMan.trackGhost.data.LapData.Count == 0)
                        {
                            if (ScreenManager.colMan.floors.startPositions.Count > j)
                            {
                                player.SetPosition(ScreenManager.colMan.floors.startPositions.Last().position);
                                player.lapMarkerCount = ScreenManager.colMan.floors.lapMarkerCount - 1;
                            }
                            else
                            {
                                player.SetPosition(new Vector3(100, 100, 0));
                            }
                        }
                        else
                        {
                            player.SetPosition(ScreenManager.colMan.trackGhost.data.LapData[0].Position);
                        }
                    }
                    player.StartRace();
                    j++;
                }
            }

            // In battle and race, human party members enter the shop at full transition when the
            // shop is on, and otherwise leave it with their items cleared; drag and time trial
            // leave shop state as it was.
            if (ScreenManager.colMan.options.ShopEnabled)
            {
                if (ScreenManager.colMan.options.GameType == GameType.Battle || ScreenManager.colMan.options.GameType == GameType.Race)
                {
                    foreach (PlayerObject player in InPartyHumanPlayers)
                    {
                        player.inShop = true;
                        player.shopTransition = 1f;
                    }
                }
            }
            else
            {
                if (ScreenManager.colMan.options.GameType == GameType.Battle || ScreenManager.colMan.options.GameType == GameType.Race)
                {
                    foreach (PlayerObject player in InPartyHumanPlayers)
                    {
                        player.inShop = false;
                        player.shopTransition = 0f;
                        player.ClearItems();
                    }
                }
            }
        }

        public void StartEngines()
        {
            foreach (PlayerObject player in InGamePlayers)
            {
                player.StartEngines();
            }
            EnginesStarted = true;
        }

        /// <summary>
        /// Turns the race into standings, points and awards from the lapPosition values Update
        /// writes. Sorting ascending puts players at 8 last, and the others are renumbered from 0
        /// with no gaps: lapPositions 2, 0 and 8 sort as 0, 2, 8, giving positions 0 and 1, while
        /// the third keeps 8 and records LastRacePosition 8.
        /// </summary>
        public void CalculateRaceResult()
        {
            PlayerObject[] sortedPlayers = InGamePlayers.OrderBy(p => p.lapPosition).ToArray();
            int j = 0;

            foreach (PlayerObject playerObject in sortedPlayers)
            {
                if (playerObject.lapPosition != 8)
                {
                    playerObject.lapPosition = j;
                    playerObject.stats.LastRacePosition = j;
                }
                else
                {
                    playerObject.stats.LastRacePosition = 8;
                }
                j++;
            }

            int j2 = 0;
            foreach (PlayerObject player in sortedPlayers)
            {
                // Only the first three sorted entries can score, getting 3 - lapPosition, which is
                // 3, 2 and 1 points.
                if (j2 < 3 && player.lapPosition != 8)
                {
                    player.stats.racePoints = 3 - player.lapPosition;
                    player.stats.compRacePoints += player.stats.racePoints;
                }
                j2++;
                // totalColours counts colourable floors and enemies whose target mask colour
                // equals this player's mask colour.
                player.stats.totalColours = ScreenManager.colMan.floors.objects.OfType<FloorsObject>().Count(f => f.IsColourable && f.targetMaskColour == player.maskColour) + ScreenManager.colMan.enemies.objects.OfType<EnemyObject>().Count(f => f.IsColourable && f.targetMaskColour == player.maskColour);
            }

            // The first sorted player gets the 1st award and the last gets a Last award plus a
            // penalty; with one player in the game both go to that player.
            PlayerObject first = sortedPlayers.First<PlayerObject>();
            first.stats.awardString += "1st,";
            first.stats.awardTotal ++;
            PlayerObject last = sortedPlayers.Last<PlayerObject>();
            last.stats.awardString += "Last,";
            last.stats.penaltyCount++;
            last.stats.racePenaltyCount++;
            // Race awards go to the truffle holder, to the top colourer if they coloured anything,
            // and to the top shooter if they fired more than six shots. OrderByDescending is
            // stable, so ties go to the earlier entry in InGamePlayers.
            if (ScreenManager.colMan.options.GameType == GameType.Race)
            {
                foreach (PlayerObject p in InGamePlayers)
                {
                    if (PlayerWithTruffle == p.pNumber)
                    {
                        p.stats.awardString += "Truffle, ";
                        p.stats.awardTotal++;
                    }
                }

                PlayerObject colourist = InGamePlayers.OrderByDescending(p => p.stats.totalColours).First<PlayerObject>();
                if (colourist.stats.totalColours > 0)
                {
                    colourist.stats.awardString += "Colourist,";
                    colourist.stats.awardTotal++;
                }
                PlayerObject agro = InGamePlayers.OrderByDescending(p => p.stats.ShotsFired).First<PlayerObject>();
                if (agro.stats.ShotsFired > 6)
                {
                    agro.stats.awardString += "Agro,";
                    agro.stats.awardTotal+=1;
                }
                
            }

            // Battle awards Agro under the same rule and always gives Journeyman to the player
            // with the largest RaceDistance.
            if (ScreenManager.colMan.options.GameType == GameType.Battle)
            {
                PlayerObject agro = InGamePlayers.OrderByDescending(p => p.stats.ShotsFired).First<PlayerObject>();
                if (agro.stats.ShotsFired > 6)
                {
                    agro.stats.awardString += "Agro,";
                    agro.stats.awardTotal += 1;
                }
                PlayerObject journeyman = InGamePlayers.OrderByDescending(p => p.stats.RaceDistance).First<PlayerObject>();
                journeyman.stats.awardString += "Journeyman,";
                journeyman.stats.awardTotal ++;
            }

            // Every award adds one to the player's galdalorMeter.
            foreach (PlayerObject playerObject in sortedPlayers)
            {
                playerObject.galdalorMeter += playerObject.stats.awardTotal;
            }

            {
                // Labels the round for the results table: a race is "Race" in a party series and
                // "Cup " otherwise, battle and drag get short labels, and any other game type,
                // such as time trial, records "Err".
                string roundtext = "Err";
                switch(ScreenManager.colMan.options.GameType)
                {
                    case GameType.Race:
                        roundtext = ScreenManager.colMan.options.Series == GameSeries.Party ? "Race" : "Cup ";
                        break;
                    case GameType.Battle:
                        roundtext = "Batt ";
                        break;
                    case GameType.Drag:
                        roundtext = "Drag ";
                        break;
                }
                ScreenManager.colMan.resultsTable.roundTypes.Add(roundtext);
                ScreenManager.colMan.options.PartyRoundCount += 1;
            }

            // Queues one animated score entry per party player, ordered by total party points.
            // Columns are centred with x = width / 2 - listWidth * n / 2 + halfListWidth +
            // listWidth * k, so with a width of 1280, a listWidth of 200 and four players, column
            // 0 sits at 240 + halfListWidth. Each entry starts at y 1000 and heads for the row
            // below the player's existing entries.
            int scoreAnimCount = 0;
            foreach (PlayerObject player in ScreenManager.colMan.players.InPartyPlayers.OrderByDescending(p => p.PartyPoints.Total))
            {

                // Drops trailing commas left by the award strings.
                player.stats.awardString = player.stats.awardString.TrimEnd(',');
                int screenx = ScreenManager.colMan.device.Viewport.Width / 2 - (PartyPoints.listWidth * ScreenManager.colMan.players.InPartyPlayers.Length) / 2 + PartyPoints.halfListWidth + (PartyPoints.listWidth) * scoreAnimCount;
                int racePoints = player.stats.racePoints;
                // The text is the position name plus the points gained, such as " (+3)" for first
                // place; players without points get no suffix.
                String positionText = ScoreDisplay.positions[player.stats.LastRacePosition] + (player.stats.racePoints > 0 ? " (+" + racePoints + ")" : "");
                player.PartyPoints.Add(new PartyPoints { Text = positionText, Points = racePoints, Pos = new Vector2(screenx, 1000), TargetPos = new Vector2(screenx - ScreenManager.FontSmall.MeasureString(positionText).X / 2, (ScreenManager.colMan.device.Viewport.Height - PartyPoints.listHeight) / 2 + PartyPoints.listItemHeight * (1 + player.PartyPoints.Count)) });
                scoreAnimCount++;
            }
        }
        
        /// <summary>
        /// True when no slot in the pool is active, and also when the pool is empty.
        /// </summary>
        public bool AllDead()
        {
            bool anyActive = false;
            foreach (BaseObject playerObject in objects)
            {
                anyActive = anyActive || playerObject.active;
            }
            return !anyActive;
        }

        /// <summary>
        /// Here playerNumber is a zero-based slot index, unlike Start's one-based number; a
        /// negative value means no player and adds nothing.
        /// </summary>
        public void AddScore(float x, float y, int amount, int playerNumber)
        {
            if (playerNumber > -1)
            {
                PlayerObject player = ((PlayerObject)objects[playerNumber]);
                player.score += amount;
            }
        }

        public void AddScore(float x, float y, ref CollectionManager colMan, int amount, int playerNumber)
        {
            if (playerNumber > -1)
            {
                PlayerObject player = ((PlayerObject)objects[playerNumber]);
                player.score += amount;
            }
        }

        public void AddScore(float x, float y, ref CollectionManager colMan, int amount, int player, string prefix)
        {
            if (player > -1)
            {
                PlayerObject p = ((PlayerObject)objects[player]);
                p.score += amount;
            }
        }

        public void SetIntput(int player, ControlType controlType)
        {
            ((PlayerObject)objects[player]).controlType = controlType;
        }


        /// <summary>
        /// Draws in-game players against the device's current camera, wheels first. An invincible
        /// player is drawn only while IsFlashOn, which makes it flash; a podded player shows the
        /// pod, and any other player shows the car with its burner glow.
        /// </summary>
        public override void Draw()
        {
            colMan.wheels.Draw();
            foreach (PlayerObject player in InGamePlayers)
            {
                if (player.active && player.IsVisible && (player.IsInvincible && player.IsFlashOn || !player.IsInvincible))
                {
                    if (PlayerWithTruffle == player.pNumber)
                    {
                        CollectibleCollection c = ScreenManager.colMan.collectibles;
                        // The truffle is collectible model 1 at half size, placed one unit higher
                        // along world Z than the head.
                        DrawModel(device, Matrix.CreateScale(0.5f) * player.galdalorMatrix * Matrix.CreateTranslation(new Vector3(0, 0, 1)), 0, 1, c.textures[1], c.models[1], null, new Vector4(1f), false, 1f);
                    }
                    DrawPlayerHeads(player);
                    if (player.WarningLevel > 0)
                    {
                        DrawModel(device, player.galdalorMatrix, (player.WarningLevel > 1 ? 1 : 4), 1, targetWarningTex, targetWarningModel, null, Color.White.ToVector4(),false,player.saturation);
                    }
                    // The balloon hat and balloon appear once a player has any penalty, and only
                    // while penalties are enabled.
                    if (player.stats.penaltyCount > 0 && ScreenManager.colMan.options.PenaltiesEnabled)
                    {
                        DrawModel(device, player.BalloonBaseMatrix, 0, 1, BalloonTex, BalloonHat, null, Color.White.ToVector4(),false,player.saturation);
                        DrawModel(device, player.BalloonMatrix, 0, 1, BalloonTex, Balloon, null, Color.White.ToVector4(), false, player.saturation);
                    }
                    if (player.IsPodded)
                    {
                        DrawModel(device, player.worldMatrix, 0, 1, podTex, pod, null, player.maskColour, false, player.saturation);
                        // The pod's head model is skipped for avatar heads, since DrawPlayerHeads
                        // already drew the avatar.
                        if (player.headIndex < 8 || player.Avatar == null)
                        {
                            DrawModel(device, player.worldMatrix, 0, 1, podTex, podGaldalor, null, player.maskColour,false,player.saturation);
                        }
                    }
                    else
                    {
                        DrawModel(device, player.worldMatrix, 0, 1, textures[player.carIndex], models[player.carIndex], null, player.maskColour, false, player.saturation);
                        Vector4 glowColour = new Vector4(1, 1, 1, player.EngineGlow);

                        // Blending is switched on only around the burner, whose alpha is
                        // EngineGlow, and off again so later opaque models are not blended.
                        device.RenderState.AlphaBlendEnable = true;

                        DrawModel(device, player.worldMatrix, 0, 1, burnerTex, burnerModels[player.carIndex], null, glowColour, true, 1f);

                        device.RenderState.AlphaBlendEnable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Heads 0 to 7, and head 8 when the player has no avatar, use the head model. An avatar
        /// head is drawn once for each human viewport with that viewport's view, because the avatar
        /// renderer takes its own view and projection; the original viewport is restored
        /// afterwards.
        /// </summary>
        private void DrawPlayerHeads(PlayerObject pObject)
        {
            if (pObject.headIndex < 8 || pObject.Avatar == null)
            {
                DrawModel(device, pObject.galdalorMatrix, 0, 1, galdalorTexs[pObject.headIndex], galdalorModels[pObject.headIndex], null, pObject.maskColour, false, pObject.saturation);
            }
            else
            {
                // Bones and expression are built lazily on the first avatar draw.
                if (avatarAnimation == null) InitialiseBones();
                Viewport viewport = device.Viewport;
                for (int v = 0; v < ScreenManager.colMan.players.InPartyHumanPlayers.Length; v++)
                {
                    device.Viewport = ScreenManager.colMan.viewPorts[v];
                    pObject.Avatar.View = ScreenManager.colMan.views[v];
                    pObject.Avatar.Projection = ScreenManager.colMan.activeProj;

                    if (pObject.IsPodded)
                    {
                        pObject.Avatar.Draw(AvatarPodAnimation.BoneTransforms, avatarAnimation.Expression);
                    }
                    else
                    {
                        pObject.Avatar.Draw(AvatarCarAnimation.BoneTransforms, avatarAnimation.Expression);
                    }
                }
                device.Viewport = viewport;
            }
        }

        /// <summary>
        /// Draws one head with a caller-supplied world, view and projection instead of the player's
        /// own matrices; the avatar case always uses the car pose.
        /// </summary>
        public void DrawPlayerHead(PlayerObject pObject, Matrix world, Matrix view, Matrix proj)
        {
            if (pObject.headIndex < 8 || pObject.Avatar == null)
            {
                DrawModel(device, view * proj, world, 0, 1, galdalorTexs[pObject.headIndex], galdalorModels[pObject.headIndex], null, pObject.maskColour, false, pObject.saturation);
            }
            else
            {
                if (avatarAnimation == null) InitialiseBones();
                // GaldalorMatrix comes first, so the avatar is turned 90 degrees about X before
                // world is applied.
                pObject.Avatar.World = PlayerCollection.GaldalorMatrix * world;
                pObject.Avatar.View = view;
                pObject.Avatar.Projection = proj;
                pObject.Avatar.Draw(AvatarCarAnimation.BoneTransforms, avatarAnimation.Expression);
            }
        }

        /// <summary>
        /// Samples the Stand0 preset once; its expression is reused by every avatar draw, and bone
        /// 19 is kept in avatarHeadBase.
        /// </summary>
        private void InitialiseBones()
        {
            avatarAnimation = new AvatarAnimation( AvatarAnimationPreset.Stand0 );
            avatarAnimation.BoneTransforms.CopyTo( avatarBones, 0 );
            avatarHeadBase = avatarBones[19];
        }


        /// <summary>
        /// Draws with one supplied view-projection instead of the device camera. Unlike Draw,
        /// invincible players are always drawn, heads always use the head model, the car texture
        /// and model are chosen by subType, and two burners are drawn at the left and right burner
        /// matrices.
        /// </summary>
        public override void Draw(Matrix viewProj)
        {
            colMan.wheels.Draw(viewProj);
            foreach (PlayerObject player in InGamePlayers)
            {
                if (player.active && player.IsVisible)
                {
                    if (PlayerWithTruffle == player.pNumber)
                    {
                        CollectibleCollection c = ScreenManager.colMan.collectibles;
                        DrawModel(device, viewProj, Matrix.CreateScale(0.5f) * player.galdalorMatrix * Matrix.CreateTranslation(new Vector3(0, 0, 1)), 0, 1, c.textures[1], c.models[1], null, new Vector4(1f), false, 1f);
                    }
                    DrawModel(device, viewProj, player.galdalorMatrix, 0, 1, galdalorTexs[player.headIndex], galdalorModels[player.headIndex], null, player.maskColour, false, player.saturation);
                    if (player.IsPodded)
                    {
                        DrawModel(device, viewProj, player.worldMatrix, 0, 1, podTex, pod, null, player.maskColour, false, player.saturation);
                        if (player.headIndex < 8 || player.Avatar == null)
                        {
                            DrawModel(device, viewProj, player.worldMatrix, 0, 1, podTex, podGaldalor, null, player.maskColour, false, player.saturation);
                        }
                    }
                    else
                    {
                        DrawModel(device, viewProj, player.worldMatrix, 0, 1, textures[player.subType], models[player.subType], null, player.maskColour, false, player.saturation);
                        Vector4 glowColour = new Vector4(1, 1, 1, player.EngineGlow);

                        device.RenderState.AlphaBlendEnable = true;

                        DrawModel(device, viewProj, player.lBurnerMatrix, 0, 1, burnerTex, burnerModels[player.carIndex], null, glowColour, true, 1f);
                        DrawModel(device, viewProj, player.rBurnerMatrix, 0, 1, burnerTex, burnerModels[player.carIndex], null, glowColour, true, 1f);

                        device.RenderState.AlphaBlendEnable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Walks every used slot, not just InGamePlayers, and draws a shadow only for active,
        /// visible players at or above Z 0 where the background's GetHeight returns true. Pods use
        /// the background's default shadow; cars use their own shadow model.
        /// </summary>
        public override void DrawShadows()
        {
            for (int i = 0; i < count; i++)
            {
                if (objects[i].active && objects[i].IsVisible && objects[i].position.Z >= 0 && colMan.backGround.GetHeight(objects[i].position))
                {
                    PlayerObject player = (PlayerObject)objects[i];
                    if (player.IsPodded)
                    {
                        DrawModel(device, player.shadowMatrix, 0, 1, colMan.backGround.DefaultShadowTex, colMan.backGround.DefaultShadowModel, null, Color.White.ToVector4(), false, 1f);
                    }
                    else
                    {
                        DrawModel(device, player.shadowMatrix, 0, 1, shadowTexs[player.carIndex], shadowModels[player.carIndex], null, Color.White.ToVector4(), true, 1f);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same selection as DrawShadows, without the IsVisible check.
        /// </summary>
        public override void DrawShadows(Matrix viewProj)
        {
            for (int i = 0; i < count; i++)
            {
                if (objects[i].active && objects[i].position.Z >= 0 && colMan.backGround.GetHeight(objects[i].position))
                {
                    PlayerObject player = (PlayerObject)objects[i];
                    if (player.IsPodded)
                    {
                        DrawModel(device, viewProj, player.shadowMatrix, 0, 1, colMan.backGround.DefaultShadowTex, colMan.backGround.DefaultShadowModel, null, Color.White.ToVector4(), false, 1f);
                    }
                    else
                    {
                        DrawModel(device, viewProj, player.shadowMatrix, 0, 1, shadowTexs[player.carIndex], shadowModels[player.carIndex], null, Color.White.ToVector4(), true, 1f);
                    }
                }
            }
        }

        /// <summary>
        /// Ranking only runs with more than one player in the game; with one player even
        /// TrufflePassTickCount does not advance.
        /// </summary>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (InGameCount == 1)
            {

            }
            else
            {
                TrufflePassTickCount += deltaTime;
                if ((ScreenManager.colMan.options.GameType == GameType.Race || ScreenManager.colMan.options.GameType == GameType.Drag))
                {
                    //do race position check
                    Array.Sort<PlayerObject>(InGamePlayers, ComparePlayerPosition);
                    // Finished players sort first and keep their lapPosition, players at 8 sort
                    // last and are skipped, and everyone between gets their sorted index. For four
                    // players where one has finished and one is at 8, finishCount is 1 and
                    // unFinishedCount is 3, so the two racing players get positions 1 and 2.
                    int listCount = InGamePlayers.Length;
                    int unFinishedCount = listCount - InGamePlayers.Count(p => p.lapPosition == 8);
                    int finishCount = InGamePlayers.Count(p => p.state == GameState.Finished && p.lapPosition < 8);
                    for (int i = finishCount; i < unFinishedCount; i++)
                    {
                        if (InGamePlayers[i].state != GameState.Finished)
                            InGamePlayers[i].lapPosition = i;
                    }

                    // The world light follows the leader, 40 units up along Z.
                    PlayerObject playerInFront = InGamePlayers[0];
                    colMan.worldLightPostion = new Vector4(playerInFront.position.X, playerInFront.position.Y, 40f, 1.0f);
                }
            }
        }

        public void ResetPhysics()
        {
            foreach (PlayerObject player in InGamePlayers)
            {
                player.ResetPhysics(ref colMan);
            }
        }

        /// <summary>
        /// Orders players for Array.Sort, with a negative result meaning p1 ranks ahead: finished
        /// players first, players at 8 last, then more laps, then more lap markers passed, then the
        /// smaller lapMarkerDistance. Two finished players compare equal and Array.Sort is not
        /// stable, so their relative order can change; Update does not renumber them.
        /// </summary>
        private int ComparePlayerPosition(PlayerObject p1, PlayerObject p2)
        {
            if (p1.state == GameState.Finished && p2.state != GameState.Finished)
                return -1;
            else if (p2.state == GameState.Finished && p1.state != GameState.Finished)
                return 1;
            else if (p1.lapPosition == 8 && p2.lapPosition != 8)
                return 1;
            else if (p2.lapPosition == 8 && p1.lapPosition != 8)
                return -1;
            else if (p1.lapPosition == 8 && p2.lapPosition == 8)
                return 0;
            else if (p1.lapCount < p2.lapCount)
                return 1;
            else if (p1.lapCount > p2.lapCount)
                return -1;
            else 
            {
                if (p1.lapMarkerCount < p2.lapMarkerCount)
                    return 1;
                else if (p1.lapMarkerCount == p2.lapMarkerCount)
                {
                    if (p1.lapMarkerDistance < p2.lapMarkerDistance)
                        return -1;
                    else if (p1.lapMarkerDistance == p2.lapMarkerDistance)
                        return 0;
                    else
                        return 1;
                }
                else
                    return -1;
            }
        }

        /// <summary>
        /// Returns the pNumber of the nearest eligible in-game player by squared X-Y distance, or
        /// -1 when there is none. The ignored object and inactive, finished, podded and invincible
        /// players are skipped, and only players within 10000 units, a squared distance under
        /// 100000000, can be found.
        /// </summary>
        public override int FindClosest(float x, float y, BaseObject ignore)
        {
            int closest = -1;
            float lowestSqDist = 100000000;

            for (int i = 0; i < InGamePlayers.Length; i++)
            {
                var p = InGamePlayers[i];
                if (ignore != null && p == ignore) continue;
                if (!p.active || p.state == GameState.Finished || p.IsPodded || p.IsInvincible) continue;
                float diffx, diffy, thisLength;
                diffx = Math.Abs(p.x - x);
                diffy = Math.Abs(p.y - y);
                thisLength = diffx * diffx + diffy * diffy;
                if (thisLength < lowestSqDist)
                {
                    closest = InGamePlayers[i].pNumber;
                    lowestSqDist = thisLength;
                }
            }
            return closest;
        }

        /// <summary>
        /// Only slots 0 to 3 are touched. With HumanOnly, ghost-controlled slots leave the game and
        /// party; otherwise every empty slot joins both as a ghost. The arrays are rebuilt and the
        /// party options reset afterwards.
        /// </summary>
        public void FillParty()
        {
            if (ScreenManager.colMan.options.HumanOnly)
            {
                for (int i = 0; i < 4; i++)
                {
                    var p = (PlayerObject)objects[i];
                    if (p.inGame && p.controlType == ControlType.Ghost)
                    {
                        p.inGame = false;
                        p.inParty = false;
                    }
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    var p = (PlayerObject)objects[i];
                    if (!p.inGame)
                    {
                        p.inGame = true;
                        p.inParty = true;
                        p.controlType = ControlType.Ghost;
                    }
                }
            }
            SetInGamePlayers();
            ScreenManager.colMan.options.ResetParty();
        }

        /// <summary>
        /// Returns all MaxPlayers slots to player select with the default name, white colour and
        /// colourIndex equal to pNumber, then rebuilds the now-empty arrays and clears the party
        /// HUD. Resetting Name to "Player" lets SetInGamePlayers give a rejoining human its head
        /// name.
        /// </summary>
        public void EmptyParty()
        {
            for (int i = 0; i < MaxPlayers; i++)
            {
                var p = (PlayerObject)objects[i];
                p.inGame = false;
                p.inParty = false;
                p.state = GameState.PlayerSelect;
                p.Name = "Player";
                p.Colour = Color.White;
                p.colourIndex = p.pNumber;
            }
            SetInGamePlayers();
            ScreenManager.colMan.PartyHUD.Clear();
            ScreenManager.colMan.options.ResetParty();
        }

        /// <summary>
        /// Every used slot whose IsShootingRail is set has its rail shot handled by the collision
        /// manager.
        /// </summary>
        internal void ShootRails()
        {
            for (int i = 0; i < count; i++)
            {
                var p = (PlayerObject)objects[i];
                if (p.IsShootingRail) ScreenManager.colMan.collisions.ShootRail(p);
            }
        }
    }
}
