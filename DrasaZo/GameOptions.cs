/*
 * Holds the settings for the current game session, including race type, series, laps, speed class,
 * party rounds, level order and awards. Several property setters affect other objects:
 * PlayerWithControl refreshes the party HUD, Class recomputes CCClassDelta, and State is copied to
 * every in-game player. The level-selection methods move _levelNumber and keep the VisitedLevels
 * history and the LevelCount counter, which SeriesComplete compares with RaceCount. The Start
 * methods set each player's inGame flag and control type, rebuild the in-game player list and
 * return a new GameplayScreen. Awards, volumes and the safe-area margins are written to one save
 * file; LookupProfileData picks a storage device, and GetDevice then calls LoadDefaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace DrasaZo
{
    public class GameOptions
    {
        bool _hasWeaponsEnabled;

        bool _penaltiesEnabled;

        bool _shopEnabled;

        int _lapCount;

        int _levelCount;

        bool _humanOnly;

        int _partyRoundCount;

        int _maxPartyRoundCount;

        bool _winnerTakesItAll;

        PlayerObject _playerWithControl;

        GameType _gameType;

        GameSeries _series;

        int _levelNumber;

        int _raceCount;

        /// <summary>
        /// Levels already played, most recent last. The random series uses it to avoid repeating a
        /// level, and SelectPrevLevel and ResetParty clear it.
        /// </summary>
        List<String> _visitedLevels;

        GameState _state;

        CCClass _ccClass;

        /// <summary>
        /// CCClassDelta is rewritten by the Class setter. LoadDefaults applies the two volumes to
        /// the audio categories.
        /// </summary>
        public float CCClassDelta, MusicVolume, SFXVolume;

        float _elasticBanding;

        public bool BypassStorage = false;

        /// <summary>
        /// A 3 by 3 grid that is saved and loaded as nine Int16 values, row by row (x outer, y
        /// inner).
        /// </summary>
        public Award[,] Awards;

        /// <summary>
        /// Only a few values are set through fields; the rest go through the property setters.
        /// </summary>
        public GameOptions()
        {
            _lapCount = 3;
            _gameType = GameType.Race;
            _series = GameSeries.Party;
            _raceCount = 1;
            _visitedLevels = new List<string>();
            _state = GameState.PlayerSelect;
            MusicVolume = 1.0f;
            SFXVolume = 1.0f;
            this.Awards = new Award[3,3];
            // The field is set directly, so the Class setter does not run here. That is why
            // CCClassDelta is set to 1 below by hand, which matches what the setter gives for
            // cc500.
            _ccClass = CCClass.cc500;
            //default settings
            HasWeaponsEnabled = true;
            CCClassDelta=1f;
            ElasticBanding = .2f;
            MaxPartyRoundCount = 5;
            HumanOnly = false;
            PenaltiesEnabled = true;
            ShopEnabled = false;
        }

        public bool HasWeaponsEnabled
        {
            get
            {
                return _hasWeaponsEnabled;
            }
            set
            {
                _hasWeaponsEnabled = value;
            }
        }

        public int LevelCount
        {
            get
            {
                return _levelCount;
            }
            set
            {
                _levelCount = value;
            }
        }

        public bool HumanOnly
        {
            get
            {
                return _humanOnly;
            }
            set
            {
                _humanOnly = value;
            }
        }

        public bool PenaltiesEnabled
        {
            get
            {
                return _penaltiesEnabled;
            }
            set
            {
                _penaltiesEnabled = value;
            }
        }

        public bool ShopEnabled
        {
            get
            {
                return _shopEnabled;
            }
            set
            {
                _shopEnabled = value;
            }
        }

        /// <summary>
        /// The setter refreshes the party HUD at once, so ScreenManager.colMan.PartyHUD must
        /// already exist before this is assigned.
        /// </summary>
        public PlayerObject PlayerWithControl
        {
            get
            {
                return _playerWithControl;
            }
            set
            {
                _playerWithControl = value;
                ScreenManager.colMan.PartyHUD.SetControlHUD();
            }
        }

        public int PartyRoundCount
        {
            get
            {
                return _partyRoundCount;
            }
            set
            {
                _partyRoundCount = value;
            }
        }

        public int MaxPartyRoundCount
        {
            get
            {
                return _maxPartyRoundCount;
            }
            set
            {
                _maxPartyRoundCount = value;
            }
        }

        public bool WinnerTakesItAll
        {
            get
            {
                return _winnerTakesItAll;
            }
            set
            {
                _winnerTakesItAll = value;
            }
        }

        public int LapCount
        {
            get
            {
                return _lapCount;
            }
            set
            {
                _lapCount = value;
            }
        }

        public GameType GameType
        {
            get
            {
                return _gameType;
            }

            set
            {
                _gameType = value;
            }
        }

        public GameSeries Series
        {
            get
            {
                return _series;
            }
            set
            {
                _series = value;
            }
        }

        public int RaceCount
        {
            get
            {
                return _raceCount;
            }
            set
            {
                _raceCount = value;
            }
        }

        /// <summary>
        /// The getter adds a prefix for the mode: Battle level 2 reads "B2", Drag level 2 reads
        /// "D2", and Race level 7 reads "7". The setter needs a plain number string, because it
        /// parses the value into _levelNumber after recording it as visited.
        /// </summary>
        public string CurrentLevel
        {
            get
            {
                if (this.GameType == GameType.Battle)
                    return "B" + _levelNumber;
                if (this.GameType == GameType.Drag)
                    return "D" + _levelNumber;
                return _levelNumber.ToString();
            }
            set
            {
                VisitedLevels.Add(value);
                // Keeps the history to at most eight entries by removing the oldest.
                while (VisitedLevels.Count > 8)
                {
                    VisitedLevels.RemoveAt(0);
                }
                _levelNumber = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Sets the speed multiplier along with the class. For example, cc250 gives 0.9, cc500
        /// gives 1, and any other class gives 1.2.
        /// </summary>
        public CCClass Class
        {
            get
            {
                return _ccClass;
            }
            set
            {
                _ccClass = value;
                switch (_ccClass)
                {
                    case CCClass.cc250:
                        CCClassDelta = .9f;
                        break;
                    case CCClass.cc500:
                        CCClassDelta = 1f;
                        break;
                    default:
                        CCClassDelta = 1.2f;
                        break;
                }
            }
        }

        public float ElasticBanding
        {
            get
            {
                return _elasticBanding;
            }
            set
            {
                _elasticBanding = value;
            }
        }

        /// <summary>
        /// When an in-game list exists, the new state is pushed to each player before it is stored
        /// here. This keeps the players' state in step with the game state.
        /// </summary>
        public GameState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (ScreenManager.colMan.players.InGamePlayers!=null)
                    foreach (PlayerObject player in ScreenManager.colMan.players.InGamePlayers)
                    {
                        player.state = value;
                    }
                _state = value;
            }
        }

        public List<String> VisitedLevels
        {
            get
            {
                return _visitedLevels;
            }
        }

        /// <summary>
        /// Time trial leaves every value unchanged. The random series keeps drawing until it finds
        /// a level not in VisitedLevels. The party series only resets RaceCount and keeps the
        /// current level. Any other series plays five races, starting at the series value times
        /// five; for example, a series value of 2 starts at level "10".
        /// </summary>
        public void SelectFirstLevel()
        {
            if (this.GameType == GameType.TimeTrial)
                return;
            LevelCount = 1;
            if (this.Series == GameSeries.Random)
            {
                string newLevel = ScreenManager.colMan.rand.Next(ScreenManager.colMan.maxLevels).ToString();

                while (VisitedLevels.Contains(newLevel))
                {
                    newLevel = ScreenManager.colMan.rand.Next(ScreenManager.colMan.maxLevels).ToString();
                }
                CurrentLevel = newLevel;
            }
            else if (this.Series == GameSeries.Party)
            {
                RaceCount = 1;
            }
            else
            {
                RaceCount = 5;
                CurrentLevel = (((int)Series) * 5).ToString();
            }
        }

        /// <summary>
        /// In the random series, the number of redraws is capped at maxLevels, so a visited level
        /// can still be chosen. The party series outside edit mode and Drag keep the same level.
        /// Battle cycles through 0, 1, 2, 0. Other modes step forward and wrap at maxLevels.
        /// </summary>
        public void SelectNextLevel()
        {
            if (!ScreenManager.colMan.InEditMode && this.Series == GameSeries.Random)
            {
                int breaker = 0;
                string newLevel = ScreenManager.colMan.rand.Next(ScreenManager.colMan.maxLevels).ToString();
                while (VisitedLevels.Contains(newLevel) && breaker<ScreenManager.colMan.maxLevels)
                {
                    newLevel = ScreenManager.colMan.rand.Next(ScreenManager.colMan.maxLevels).ToString();
                    breaker++;
                }
                CurrentLevel = newLevel;
            }
            else if (!ScreenManager.colMan.InEditMode && this.Series == GameSeries.Party)
            {
            }
            else if (this.GameType == GameType.Drag)
            {

            }
            else if (this.GameType == GameType.Battle)
            {
                _levelNumber++;
                if (_levelNumber >= 3)
                    _levelNumber = 0;
            }
            else
            {
                _levelNumber++;
                if (_levelNumber >= ScreenManager.colMan.maxLevels)
                    _levelNumber = 0;
            }
            // Every path ends by recording the level and counting it toward the series.
            // SeriesComplete reads this count.
            VisitedLevels.Add(CurrentLevel);
            LevelCount++;
        }

        /// <summary>
        /// Steps back with wrap-around. In Battle, level 0 goes to 2; in other modes it goes to
        /// maxLevels - 1. The history is then cleared, so random picks can reuse any level.
        /// </summary>
        public void SelectPrevLevel()
        {
            _levelNumber--;
            if (this.GameType == GameType.Battle)
            {
                if (_levelNumber < 0)
                    _levelNumber = 2;
            }
            else
            {
                if (_levelNumber < 0)
                    _levelNumber = ScreenManager.colMan.maxLevels - 1;
            }
            VisitedLevels.Clear();
        }

        /// <summary>
        /// Uses an exact match. For example, with RaceCount 5, LevelCount starts at 1 and reaches 5
        /// after four SelectNextLevel calls.
        /// </summary>
        public bool SeriesComplete()
        {
            return (LevelCount == RaceCount);
        }

        internal void EndGame()
        {
            State = GameState.PlayerSelect;
        }

        /// <summary>
        /// Clears party points and stats for every player object. Players currently in game also
        /// get their meter and item slots reset, with only the first slot set to 3.
        /// </summary>
        public void ResetParty()
        {


            int offCnt = 0;
            foreach (PlayerObject player in ScreenManager.colMan.players.objects.OfType<PlayerObject>())
            {
                player.PartyPoints.Clear();
                player.stats.ClearAllStats();
                if (player.inGame)
                {
                    player.galdalorMeter = MeterReadings.Two;
                    for (int y = 0; y < player.items.Length; y++)
                        player.items[y].subType = 0;
                    player.items[0].subType = 3;
                }
                // Spaces the point lists 200 pixels apart around the screen centre, using the
                // number of party players. For example, with width 1280 and four party players:
                // 640 - 400 + 100 = 340, then 540, 740 and 940. offCnt advances for every player
                // object, including those not in the party.
                int partyX = ScreenManager.colMan.device.Viewport.Width / 2 - (PartyPoints.listWidth * ScreenManager.colMan.players.InPartyPlayers.Length / 2) + PartyPoints.halfListWidth + (PartyPoints.listWidth * offCnt);
                player.PartyPoints.SetListCentre(partyX);
                offCnt++;
            }

            VisitedLevels.Clear();
            ScreenManager.colMan.resultsTable.roundTypes.Clear();
            PartyRoundCount = 1;
            WinnerTakesItAll = false;
        }

        /// <summary>
        /// With HumanOnly set, only party players race. Otherwise every player not yet in game is
        /// added as a ghost-controlled racer with AI weapon defaults.
        /// </summary>
        public GameScreen StartRace()
        {
            ScreenManager.colMan.options.HasWeaponsEnabled = true;
            if (ScreenManager.colMan.options.HumanOnly)
            {
                foreach (PlayerObject player in ScreenManager.colMan.players.InGamePlayers)
                {
                    player.inGame = false;
                }
                foreach (PlayerObject player in ScreenManager.colMan.players.InPartyPlayers)
                {
                    player.inGame = true;
                }
            }
            else
            {
                for (int y = 0; y < ScreenManager.colMan.players.count; y++)
                {
                    // The players collection is walked by index up to count; each entry is treated
                    // as a PlayerObject.
                    PlayerObject player = (PlayerObject)ScreenManager.colMan.players.objects[y];
                    if (!player.inGame)
                    {
                        player.controlType = ControlType.Ghost;
                        player.inGame = true;
                        GhostData.SetAIWeaponDefaults(player);
                    }
                }
            }

            // Called only after all inGame flags are final, so the rebuilt in-game list matches
            // them.
            ScreenManager.colMan.players.SetInGamePlayers();

            return new GameplayScreen();
        }

        /// <summary>
        /// Battles are a single round with only the human party players. Weapons are always on, and
        /// the light position is fixed for the arena.
        /// </summary>
        public GameScreen StartBattle()
        {
            ScreenManager.colMan.worldLightPostion = new Vector4(100, 100, 40, 0);
            ScreenManager.colMan.options.HasWeaponsEnabled = true;
            LevelCount = 1;
            RaceCount = 1;

            foreach (PlayerObject player in ScreenManager.colMan.players.InGamePlayers)
            {
                player.inGame = false;
            }
            foreach (PlayerObject player in ScreenManager.colMan.players.InPartyHumanPlayers)
            {
                player.inGame = true;
            }

            ScreenManager.colMan.players.SetInGamePlayers();

            return new GameplayScreen();
        }

        /// <summary>
        /// Follows the same player setup as StartRace, but with weapons off, and ghosts get no AI
        /// weapon defaults.
        /// </summary>
        public GameScreen StartDrag()
        {
            ScreenManager.colMan.worldLightPostion = new Vector4(100, 100, 40, 0);
            ScreenManager.colMan.options.State = GameState.PreRace;
            ScreenManager.colMan.options.HasWeaponsEnabled = false;
            
            if (ScreenManager.colMan.options.HumanOnly)
            {
                foreach (PlayerObject player in ScreenManager.colMan.players.InGamePlayers)
                {
                    player.inGame = false;
                }
                foreach (PlayerObject player in ScreenManager.colMan.players.InPartyPlayers)
                {
                    player.inGame = true;
                }
            }
            else
            {
                for (int y = 0; y < ScreenManager.colMan.players.count; y++)
                {
                    PlayerObject player = (PlayerObject)ScreenManager.colMan.players.objects[y];
                    if (!player.inGame)
                    {
                        player.controlType = ControlType.Ghost;
                        player.inGame = true;
                    }
                }
            }
            LevelCount = 1;
            RaceCount = 1;

            

            ScreenManager.colMan.players.SetInGamePlayers();

            // State is set again after the in-game list is rebuilt, so the setter also reaches
            // players who were just added.
            ScreenManager.colMan.options.State = GameState.PreRace;

            return new GameplayScreen();
        }

        /// <summary>
        /// Removes the first player that is not human-controlled and stops there, because setting y
        /// to count ends the loop. Any later non-human players keep their inGame flag.
        /// </summary>
        public GameScreen StartTimeTrial()
        {
            HasWeaponsEnabled = false;
            for (int y = 0; y < ScreenManager.colMan.players.count; y++)
            {
                PlayerObject player = (PlayerObject)ScreenManager.colMan.players.objects[y];
                if (!player.controlType.IsHuman)
                {
                    player.inGame = false;
                    y = ScreenManager.colMan.players.count;
                }
            }
            ScreenManager.colMan.players.SetInGamePlayers();
            State = GameState.PreRace;
            return new GameplayScreen();
        }

        #region settings

        /// <summary>
        /// Reads awards, then music and effects volume, then the safe-area X and Y, in the same
        /// order SaveDefaults writes them. A missing file returns early and keeps the current
        /// values.
        /// </summary>
        internal void LoadDefaults()
        {
            try{
            using StorageContainer container = 
                ScreenManager.colMan.storageDevice.OpenContainer("BelbeTro");

            // Get the path of the save game.
            string filename = Path.Combine(container.Path, "savegame.sav");

            // Check to see if the save exists.
            if (!File.Exists(filename))
            {
                // If not, we're done.
                return;
            }
            using BinaryReader reader =
                 new BinaryReader(
                         File.Open(filename, FileMode.Open, FileAccess.Read));

            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                    this.Awards[x, y] = (Award)reader.ReadInt16();

            // Volumes are read inside their own try block. A file holding only the awards still
            // loads, and both volumes fall back to 1.
            try
            {
                this.MusicVolume = reader.ReadSingle();
                this.SFXVolume = reader.ReadSingle();
            }
            catch (Exception x)
            {
                this.MusicVolume = 1f;
                this.SFXVolume = 1f;
            }
            // Applies the volumes to the audio engine's "Music" and "Default" categories. This
            // runs whether or not the file held them.
            ScreenManager.colMan.audioManager.audioEngine.GetCategory("Music").SetVolume(MusicVolume);
            ScreenManager.colMan.audioManager.audioEngine.GetCategory("Default").SetVolume(SFXVolume);

            // The safe-area margins fall back to 40 and 30 when the file ends before them.
            try
            {
                CollectionManager.safeX = reader.ReadInt32();
                CollectionManager.safeY = reader.ReadInt32();
            }
            catch (Exception x)
            {
                CollectionManager.safeX = 40;
                CollectionManager.safeY = 30;
            }
            reader.Close();

                  container.Dispose();
            }
            catch (Exception x)
            {

            }
        }

        /// <summary>
        /// Rewrites the whole file (FileMode.Create). Any change to the field order here must be
        /// matched in LoadDefaults.
        /// </summary>
        internal void SaveDefaults()
        {
            try
            {
            // Open the file, creating it if necessary
            StorageContainer container = 
                ScreenManager.colMan.storageDevice.OpenContainer("BelbeTro");

            // Get the path of the save game.
            string filename = Path.Combine(container.Path, "savegame.sav");
            BinaryWriter writer =
                new BinaryWriter(
                    File.Open(filename, FileMode.Create));
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                    writer.Write((short)this.Awards[x, y]);
            // Write the data to the file
            writer.Write(this.MusicVolume);
            writer.Write(this.SFXVolume);
            writer.Write(CollectionManager.safeX);
            writer.Write(CollectionManager.safeY);


            // Flush the file and close
            writer.Close();

            container.Dispose();

            }
            catch (Exception x)
            {
            }
        }


        /// <summary>
        /// Returns false only when no gamer is signed in. Otherwise it returns true at once, and if
        /// no connected device is stored, the device selector opens asynchronously and GetDevice
        /// finishes the load later.
        /// </summary>
        public bool LookupProfileData()
        {
            if (Gamer.SignedInGamers.Count == 0)
            {
                return false;
            }


            if (ScreenManager.colMan.storageDevice == null || !ScreenManager.colMan.storageDevice.IsConnected)
            {
                try
                {
                    Guide.BeginShowStorageDeviceSelector(GetDevice,
                        "GetDeafaultSavegameLocation");
                }catch (Exception x) {
                
                }
            }
            return true;
        }

        /// <summary>
        /// Callback for the storage selector. The chosen device is kept and the saved settings are
        /// loaded only when it is not null and is connected.
        /// </summary>
        void GetDevice(IAsyncResult result)
        {
            StorageDevice device = Guide.EndShowStorageDeviceSelector(result);

            if (device != null)
            {
                if (device.IsConnected)
                {
                    // Store the selected storage device.
                    ScreenManager.colMan.storageDevice = device;
                    ScreenManager.colMan.options.LoadDefaults();
                }
            }

        }

        /// <summary>
        /// Replaces every award with the enum's default value and writes the change to storage at
        /// once.
        /// </summary>
        internal void ClearAwards()
        {
            this.Awards = new Award[3, 3];
            SaveDefaults();
        }
        #endregion
    }
}
