/*
 * Runs the pre-race lobby in which up to four local controllers join and each joined player picks
 * a head, a colour and a car. Update polls every plugged-in position through HandlePositionInput,
 * which walks each player through the PlayerSelect, CarSelect and Ready states. HandleInput waits
 * until every joined player is Ready. It then gives the players who did not join a free head,
 * colour, car and grid slot, builds every player's item list in PreloadPlayers, and opens the
 * single- or multi-player mode menu. Heads and wheel colours are kept distinct by stepping an
 * index until no other player shares it. The shared player, option and HUD state lives on
 * ScreenManager.colMan.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Linq;
using System.Collections.Generic;
using DrasaZo;
#endregion

namespace GameStateManagement
{
   

    /// <summary>
    /// Lets each local player join the race and choose a character, a colour and a car.
    /// </summary>
    partial class PlayerSelectScreen : GameScreen
    {
        /// <summary>
        /// Created on the first LoadGraphicsContent and kept afterwards, so reloading graphics
        /// reuses the same manager.
        /// </summary>
        ContentManager content;

        /// <summary>
        /// Holds the four controller positions, each tied to a PlayerObject, its safe area, plug
        /// state and previous input, and counts joined and ready players.
        /// </summary>
        PlayerDisplay playersDisplay;

        /// <summary>
        /// One-pixel-wide bar slice, drawn once per column to build the boost meter in
        /// DrawCarDetails.
        /// </summary>
        Texture2D meterTex;

        Texture2D playerSelectButtons;

        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// 
        public PlayerSelectScreen()
        {
            // Half-second fades in and out; input is only acted on once TransitionPosition reaches
            // zero.
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);

            playersDisplay = new PlayerDisplay();
            // Clears who holds menu control so that the first player to join in
            // HandlePositionInput takes it.
            ScreenManager.colMan.options.PlayerWithControl = null;
            
            // Starts each visit to this screen with nobody in the party.
            ScreenManager.colMan.players.EmptyParty();
        }


        bool bypassStorage = false;

        /// <summary>
        /// Loads graphics content for this screen into its own ContentManager.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
           

            // The null check keeps a single manager when graphics are reloaded without the screen
            // being recreated.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            playersDisplay.LoadContent(content, ScreenManager.GraphicsDevice);
            
            meterTex = content.Load<Texture2D>("Content\\Img\\HorizontalBar");
            playerSelectButtons = content.Load<Texture2D>("Content\\Img\\PlayerSelectInstruction");
           
        }
        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Content is released only on a full unload; a partial unload keeps the textures.
            if (unloadAllContent == true)
                content.Unload();
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Nothing advances while another screen has focus.
            if (IsActive)
            {
                float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

                playersDisplay.Update(delta);
               
                ScreenManager.colMan.wheels.Update(delta);
                // Controller state is read and acted on only while no other screen covers this
                // one, so an overlay cannot trigger joins or choices.
                if(!coveredByOtherScreen)
                {
                    playersDisplay.GetXboxStates();
                    this.HandlePositionInput();
                }
            }
        }
        /// <summary>
        /// Returns to the main menu on pause, and starts the race setup once every joined player is ready.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Input is ignored while the system guide is open.
            if (Guide.IsVisible)
            {
              
            }
            else
            {
                if (input == null)
                    throw new ArgumentNullException("input");

                // Pause returns to the main menu, but the ready check below still runs in the same
                // call.
                if (input.PauseGame)
                {

                    ScreenManager.AddScreen(new MainMenuScreen());
                    ExitScreen();
                }


                // Needs at least one joined player and every joined player Ready; with nobody
                // joined the counts match at 0 but nothing starts.
                if (playersDisplay.ActiveFighterCount > 0 && playersDisplay.ActiveFighterCount == playersDisplay.ReadyFighterCount)
                {
                    // From here on the roster is fixed and the remaining players are set up for
                    // the race.
                    ScreenManager.colMan.players.SetInGamePlayers();
                        
                    // Runs before the loop, so signed-in Xbox players get their gamertags as
                    // names.
                    GetGamerTags();

                    float offsetLine = 1.0f;
                    float offsetLineDelta = 0.0f;
                    int position = 0;

                    // The loop gives each player whose inGame is still false a grid slot, a
                    // race-line offset, a head, a colour and a car; joined players keep their own
                    // choices.
                    foreach (BaseObject obj in ScreenManager.colMan.players.objects)
                    {
                        PlayerObject player = obj as PlayerObject;
                        if (player.inGame == false)
                        {
                            // Grid slots are handed out in list order, starting at 0.
                            player.targetPosition = position;
                            position++;

                            offsetLine -= 0.01f;
                            // Race-line offsets go 0, 0.125, 0.25 and so on for the first, second
                            // and third of these players.
                            player.raceLineOffsetDelta = offsetLineDelta;
                            offsetLineDelta += 0.125f;
                            
                            // Make sure the head index doesn't match another player.
                            do {
                                // The index is stepped before the first test, so the head always
                                // moves on by at least one and wraps from 8 back to 0.
                                player.headIndex++;
                                if (player.headIndex >= 8)
                                    player.headIndex = 0;
                                player.Name = ScreenManager.colMan.players.galdalorNames[player.headIndex];
                            } 
                            while(ScreenManager.colMan.players.objects.Select(other => other as PlayerObject).Where(p => p.headIndex == player.headIndex).Count() > 1);

                            // A White entry marks a head without a fixed colour; such players take
                            // a colour from the wheel instead, kept distinct from other White-head
                            // players.
                            if (ScreenManager.colMan.players.galdalorColours[player.headIndex] == Color.White)
                            {
                                while (ScreenManager.colMan.players.objects.Select(other => other as PlayerObject).Where(p => ScreenManager.colMan.players.galdalorColours[p.headIndex] == Color.White && p.colourIndex == player.colourIndex).Count() > 1)
                                {
                                    player.colourIndex++;
                                    if (player.colourIndex >= PlayerCollection.colours)
                                        player.colourIndex = 0;
                                }
                                player.Colour = PooMath.MixedColourFromAngle(player.colourIndex * PlayerCollection.colourAngle);
                            }
                            else
                            {
                                player.Colour = ScreenManager.colMan.players.galdalorColours[player.headIndex];
                            }
                            
                            // position has already been incremented, so the first two of these
                            // players get car 2, the next two car 0 and any later ones car 1; for
                            // example the third gets slot 2, position becomes 3, and it takes car
                            // 0.
                            if (position < 3)
                            {
                                player.carIndex = 2;
                            }
                            else if (position < 5)
                            {
                                player.carIndex = 0;
                            }
                            else
                            {
                                player.carIndex = 1;
                            }
                        }
                    }

                    // Must run after the car choice, since each player's item array is sized from
                    // its car.
                    this.PreloadPlayers();

                    ScreenManager.colMan.options.ResetParty();

                    // More than one human in the party opens the multiplayer mode menu; otherwise
                    // the single-player one.
                    if (ScreenManager.colMan.players.InPartyHumanPlayers.Length > 1)
                    {
                        ScreenManager.AddScreen(new MultiPlayerModeMenuScreen());
                    }
                    else
                    {
                        ScreenManager.AddScreen(new SinglePlayerModeMenuScreen());
                    }
                             
                    // The mode menu is added before this screen exits, so the screen stack is
                    // never empty.
                    ExitScreen();
                    
                }
              
            }
            
        }

        /// <summary>
        /// For each signed-in gamer, finds the in-party human player driven by an Xbox pad with the
        /// same PlayerIndex and replaces its name with the gamertag; gamers without a matching
        /// player are skipped.
        /// </summary>
        private static void GetGamerTags()
        {
            
            foreach (SignedInGamer signedIn in Gamer.SignedInGamers)
            {
                
                    PlayerObject playerObject = ScreenManager.colMan.players.InPartyHumanPlayers.Where(p => p.controlType == ControlType.XBox && p.inputIndex == signedIn.PlayerIndex).FirstOrDefault();
                    if (playerObject != null)
                    {
                        playerObject.Name = signedIn.Gamertag;
                    }
                
            }
        
        }


        /// <summary>
        /// Rebuilds the avatar of every Xbox-controlled player that matches a signed-in gamer's
        /// PlayerIndex. Any earlier renderer is disposed first, so joining again does not leave the
        /// old one alive.
        /// </summary>
        private static void GetAvatars()
        {
           
            foreach (SignedInGamer signedIn in Gamer.SignedInGamers)
            {
                PlayerObject playerObject = ScreenManager.colMan.players.objects.OfType<PlayerObject>().Where(p => p.controlType == ControlType.XBox && p.inputIndex == signedIn.PlayerIndex).FirstOrDefault();
                if (playerObject != null)
                {
                    if (playerObject.Avatar != null) playerObject.Avatar.Dispose();
                    playerObject.Avatar = new AvatarRenderer(signedIn.Avatar);

                 }
            }
        }




       

        /// <summary>
        /// Prepares every display position's player for the race. Stats are cleared, players who
        /// did not join become Ghost controlled, and each player gets as many items as its car's
        /// ItemCount, each set to subType 0 and marked purchased. Viewports are then rebuilt for
        /// the final roster.
        /// </summary>
        private  void PreloadPlayers()
        {
            
            foreach (PlayerPosition pos in playersDisplay.positions)
            {
                
                PlayerObject player = pos.player;
              
                player.stats.ClearAllStats();


                if (!pos.player.inGame)
                {
                    pos.player.controlType = ControlType.Ghost;

                }

                // For a car with an ItemCount of 3, this gives a three-element array filled by the
                // loop below.
                player.ItemCount = CarDetails.List[player.carIndex].ItemCount;
                player.items = new PlayerItem[CarDetails.List[player.carIndex].ItemCount];
                
                for (int i = 0; i < player.items.Length; i++)
                {
                    player.items[i] = new PlayerItem();
                    player.items[i].subType = 0;
                    player.items[i].IsPurchased = true;
                }
               
            }

           ScreenManager.colMan.SetViewports();
           
        }



        /// <summary>
        /// Visits the four controller positions each frame. A plugged-in joined player's input is
        /// routed by state; a plugged-in player who has not joined joins on a fresh forward press;
        /// an unplugged player who had joined is dropped and loses its HUD entry.
        /// </summary>
        private void HandlePositionInput()
        {
           CollectionManager colMan = ScreenManager.colMan;

            for (int i = 0; i < 4; i++)
            {
                PlayerPosition pos = playersDisplay.positions[i];
                
                
                if (pos.pluggedIn)
                {

                   
                    // A zero time step is passed because only the button and stick state is used
                    // here.
                    PlayerInput gpstate = ScreenManager.colMan.controls.GetInput(0.0f, pos.player.controlType, pos.player.inputIndex, pos.player);
                    

                    // Choices are taken only after the screen has finished transitioning on, so
                    // presses during the fade are ignored.
                    if (pos.player.inGame && TransitionPosition == 0.0f)
                    {
                        switch(pos.player.state)
                        {
                            // In PlayerSelect and CarSelect the colour is handled first; that same
                            // call handles forward and back, so a press can change state before
                            // the head or car step runs in the same frame.
                            case GameState.PlayerSelect :

                                UpdateColourSelect(pos.player, gpstate, pos.oldGamePadState);
                                UpdatePlayerSelect(pos.player, gpstate, pos.oldGamePadState);
                                break;
                            case GameState.CarSelect :
                                UpdateColourSelect(pos.player, gpstate, pos.oldGamePadState);
                                UpdateModelSelect(pos.player, gpstate, pos.oldGamePadState);
                                break;
                            case GameState.Ready :
                                break;
                        }
                    }

                    else if (gpstate.forward && !pos.oldGamePadState.forward)
                    {
                        // Collected before this player is marked in game, so the head check below
                        // compares against the other joined players.
                        List<PlayerObject> playersInGame = new List<PlayerObject>();
                       
                        foreach (BaseObject obj in ScreenManager.colMan.players.objects)
                        {
                            PlayerObject player = obj as PlayerObject;
                            if (player.inGame == true)
                            {
                                playersInGame.Add(player);
                            }
                        }

                        ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuSelect");
                          
                        pos.player.inGame = true;
                        pos.player.state = GameState.PlayerSelect;
                        pos.player.inParty = true;
                        
                        PlayerObject playerObject = pos.player;
                        
                        // Tries at most eight heads, stepping and wrapping at
                        // PlayerCollection.heads until no other joined player has the current one.
                        for (int j = 0; j < 8; j++)
                        {
                            // Make sure the head index doesn't match another player.
                            
                            if (playersInGame.Count(pl => pl.headIndex < 8 && pl.headIndex == playerObject.headIndex) < 1)
                                break;
                            playerObject.headIndex++;
                            if (playerObject.headIndex >= PlayerCollection.heads)
                                playerObject.headIndex = 0;
                        } 
                        
                        playerObject.Name = ScreenManager.colMan.players.galdalorNames[playerObject.headIndex];
                        
                        Color col = ScreenManager.colMan.players.galdalorColours[playerObject.headIndex];
                        // A non-White head colour is used as it is; a White one means the colour
                        // comes from the wheel.
                        if (col != Color.White)
                        {
                            playerObject.Colour = col;
                        }
                        else
                        {
                            // Wheel colours start at 0 and step up until no other joined
                            // White-head player has the same index.
                            pos.player.colourIndex = 0;
                            while (ScreenManager.colMan.players.objects.Select(obj => obj as PlayerObject).Where(p => p.inGame == true && ScreenManager.colMan.players.galdalorColours[p.headIndex] == Color.White && p.colourIndex == playerObject.colourIndex).Count() > 1)
                            {
                                playerObject.colourIndex++;
                                if (playerObject.colourIndex >= PlayerCollection.colours)
                                    playerObject.colourIndex = 0;
                            }
                            playerObject.Colour = PooMath.MixedColourFromAngle(playerObject.colourIndex * PlayerCollection.colourAngle);
                        }
                        
                        // The HUD name sits 10 pixels inside the top-left of this position's safe
                        // area.
                        Vector2 namePos = new Vector2(pos.safeArea.Left + 10, pos.safeArea.Top + 10);
                        colMan.PartyHUD.Add(namePos, pos.player);

                        // The first player to join gets menu control; later joiners leave it as it
                        // is.
                        if (colMan.options.PlayerWithControl == null)
                        {
                            colMan.options.PlayerWithControl = pos.player;
                        }
                        GetAvatars();

                        // Players without a signed-in profile avatar get a random one, so every
                        // joined player has an avatar.
                        if (playerObject.Avatar == null)
                        {
                           playerObject.Avatar = new AvatarRenderer(AvatarDescription.CreateRandom());
                        }
                     
                    }
                    // Saved for every plugged-in position, whatever branch ran, so that the next
                    // frame's edge tests compare against this frame.
                    pos.oldGamePadState = gpstate;

                }
                else
                {
                    // A pulled controller drops its player from the game and removes its HUD
                    // entry.
                    if (pos.player.inGame)
                    {
                          pos.player.inGame = false;
                          HUD hud = ScreenManager.colMan.PartyHUD.Where(h => true).FirstOrDefault(h => h.Player == pos.player);
                          if (hud != null)
                          {
                                ScreenManager.colMan.PartyHUD.Remove(hud);
                          }
                       
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the player's colour in step with its head, reads the right stick as a colour wheel
        /// for heads without a fixed colour, and handles forward and back. Forward moves
        /// PlayerSelect to CarSelect and any other state to Ready; back takes the player out of the
        /// game and party.
        /// </summary>
        private void UpdateColourSelect(PlayerObject playerObject, PlayerInput newState, PlayerInput oldState)
        {
            Color col = ScreenManager.colMan.players.galdalorColours[playerObject.headIndex];
            if (col != Color.White)
            {
                playerObject.Colour = col;
            }
            else
            {
                // Once the head is White, a colour still equal to a fixed head colour is replaced
                // by the wheel colour at colourIndex.
                if (ScreenManager.colMan.players.galdalorColours.Contains(playerObject.Colour))
                {
                    playerObject.Colour = PooMath.MixedColourFromAngle(playerObject.colourIndex * PlayerCollection.colourAngle);
                }
                if (newState.rightStick.X != 0.0f || newState.rightStick.Y != 0.0f)
                {
                    // Maps the stick direction to 0–360 degrees. Pointing right, Atan2(1, 0) is 90
                    // degrees, so the angle is 270 and the index below is 270 / 45 = 6; pointing
                    // up gives 180 and index 4.
                    float angle = 180.0f + MathHelper.ToDegrees((float)Math.Atan2((double)newState.rightStick.X, (double)newState.rightStick.Y));
                    // Each 45-degree slice is one wheel index; straight down reaches 360 and index
                    // 8, which the next check wraps to 0 when colours is 8 or fewer.
                    playerObject.colourIndex = (int)(angle / 45.0f);

                    if (playerObject.colourIndex >= PlayerCollection.colours)
                        playerObject.colourIndex = 0;

                    // Steps on from the chosen index until no other joined White-head player
                    // shares it.
                    while (ScreenManager.colMan.players.objects.Select(obj => obj as PlayerObject).Where(p => p.inGame == true && ScreenManager.colMan.players.galdalorColours[p.headIndex] == Color.White && p.colourIndex == playerObject.colourIndex).Count() > 1)
                    {
                        playerObject.colourIndex++;
                        if (playerObject.colourIndex >= PlayerCollection.colours)
                            playerObject.colourIndex = 0;
                    }
                    playerObject.Colour = PooMath.MixedColourFromAngle(playerObject.colourIndex * PlayerCollection.colourAngle);
                }
                
            }
       

            // Edge-triggered, so holding forward advances only one state.
            if (newState.forward && !oldState.forward)
            {
                if (playerObject.state == GameState.PlayerSelect)
                {
                    playerObject.state = GameState.CarSelect;
                    ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuSelect");
                }
                else
                {
                    ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuSelect");
                    playerObject.state = GameState.Ready;
                }
                
            }


            if (newState.back && !oldState.back)
            {
                    playerObject.state = GameState.PlayerSelect;
                    playerObject.inGame = false;
                    playerObject.inParty = false;
                    HUD hud = ScreenManager.colMan.PartyHUD.Where(h => true).FirstOrDefault(h => h.Player == playerObject);
                    if (hud != null)
                    {
                        ScreenManager.colMan.PartyHUD.Remove(hud);
                    }
                    // If the leaving player held menu control, it passes to the first player in
                    // display order who is still in game, or to null if none are left.
                    if (ScreenManager.colMan.options.PlayerWithControl == playerObject)
                    {
                        ScreenManager.colMan.options.PlayerWithControl = playersDisplay.positions.Select(pos => pos.player).Where(p => p.inGame).FirstOrDefault();
                    }
            }
        }

        /// <summary>
        /// Steps the car choice with a left-stick flick and copies carIndex to subType every call.
        /// </summary>
        private void UpdateModelSelect(PlayerObject playerObject, PlayerInput newState, PlayerInput oldState)
        {
            float moveDeadzone = 0.5f;

           

            // Fires only when the stick moves from inside the ±0.5 dead zone to outside it;
            // holding it over does not repeat, and an old value of exactly 0.5 does not count as
            // inside.
            if ((newState.leftStick.X > moveDeadzone || newState.leftStick.X < -moveDeadzone) && (oldState.leftStick.X < moveDeadzone && oldState.leftStick.X > -moveDeadzone))
            {


                if (newState.leftStick.X > moveDeadzone)
                {
                    // Right steps forward and wraps to 0 at PlayerCollection.cars.
                    playerObject.carIndex++;
                    if (playerObject.carIndex >= PlayerCollection.cars)
                        playerObject.carIndex = 0;
                    ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
                }
                else if (newState.leftStick.X < -moveDeadzone)
                {
                    playerObject.carIndex--;
                    if (playerObject.carIndex < 0)
                        playerObject.carIndex = 2;
                    ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
                }

            }

            // Runs every frame, so subType follows carIndex even without a move.
            playerObject.subType = playerObject.carIndex;

           
        }

        /// <summary>
        /// Steps the head choice on a left-stick flick, skipping heads held by other joined
        /// players, then refreshes the name and, for White heads, a distinct wheel colour.
        /// </summary>
        private void UpdatePlayerSelect(PlayerObject playerObject, PlayerInput newState, PlayerInput oldState)
        {
           

            float moveDeadzone = 0.5f;

            // Same dead-zone edge test as the car selection.
            if ((newState.leftStick.X > moveDeadzone || newState.leftStick.X < -moveDeadzone) && (oldState.leftStick.X < moveDeadzone && oldState.leftStick.X > -moveDeadzone))
            {
                
                // Includes this player, since it is already in game; the loop test therefore looks
                // for a second player with the same head.
                List<PlayerObject> playersInGame = new List<PlayerObject>();
                       
                foreach (BaseObject obj in ScreenManager.colMan.players.objects)
                {
                    PlayerObject player = obj as PlayerObject;
                    if (player.inGame == true)
                    {
                        playersInGame.Add(player);
                    }
                }

                // Steps at least once in the stick's direction and repeats while another joined
                // player shares the head; a menu sound plays on each step.
                do {
                    if (newState.leftStick.X > moveDeadzone)
                    {
                         playerObject.headIndex++;
                         if (playerObject.headIndex >= PlayerCollection.heads)
                                playerObject.headIndex = 0;
                           ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
                    }
                    else if (newState.leftStick.X < -moveDeadzone)
                    {
                        playerObject.headIndex--;
                        if (playerObject.headIndex < 0)
                            playerObject.headIndex = 8;
                        ScreenManager.colMan.audioManager.soundBank.PlayCue("MenuMove");
                    }
                }
                while (playersInGame.Where(p => p.headIndex < 8 && p.headIndex == playerObject.headIndex).Count() > 1);


                    playerObject.Name = ScreenManager.colMan.players.galdalorNames[playerObject.headIndex];
                    if (ScreenManager.colMan.players.galdalorColours[playerObject.headIndex] == Color.White)
                    {
                        while (ScreenManager.colMan.players.objects.Select(obj => obj as PlayerObject).Where(p => ScreenManager.colMan.players.galdalorColours[p.headIndex] == Color.White && p.colourIndex == playerObject.colourIndex).Count() > 1)
                        {
                            playerObject.colourIndex++;
                            if (playerObject.colourIndex >= PlayerCollection.colours)
                                playerObject.colourIndex = 0;
                        }
                        playerObject.Colour = PooMath.MixedColourFromAngle(playerObject.colourIndex * PlayerCollection.colourAngle);
                    }

            }
           
        }

        /// <summary>
        /// Fades all text with TransitionAlpha and draws each joined position's prompt for its
        /// state: the head name in PlayerSelect, car stats in CarSelect, and "Ready" in Ready.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            byte fade = TransitionAlpha;


            // Shadow colours use half the transition alpha; at a fade of 200 they draw at 100.
            Color white = new Color(255, 255, 255, fade);
            Color shadow = new Color(Color.White, (byte)(fade / 2.0f));

            Color black = new Color(0, 0, 0, fade);
            Color blackShadow = new Color(Color.Black, (byte)(fade / 2.0f));

            // The player positions are drawn outside the Begin/End pair below.
            this.playersDisplay.DrawPlayerPositions(this.ScreenManager.SpriteBatch, white, true);

            ScreenManager.SpriteBatch.Begin();


            // Only plugged-in positions whose player has joined get a prompt.
            for(int i = 0; i < 4; i++)
            {
                PlayerPosition pos = this.playersDisplay.positions[i];
                if (pos.pluggedIn && pos.player.inGame)
                {
                    Rectangle area = pos.safeArea;
                    switch (pos.player.state)
                    {
                        case GameState.PlayerSelect:
                            DrawCentreAligned("Select Character", new Vector2(area.X + area.Width / 2, area.Y), 0, shadow, blackShadow);
                            string name = ScreenManager.colMan.players.galdalorNames[pos.player.headIndex];
                            DrawCentreAligned(name, new Vector2(area.X + area.Width / 2, area.Y + area.Height / 2), 0, white, black);
                            // The button guide is drawn 75 pixels left of the area's centre and
                            // against its bottom edge.
                            ScreenManager.SpriteBatch.Draw(playerSelectButtons, new Vector2(area.X + area.Width / 2 - 75, area.Y + area.Height - playerSelectButtons.Height), white);
                            
                            break;
                        case GameState.CarSelect :
                            DrawCentreAligned("Select Car", new Vector2(area.X + area.Width / 2, area.Y), 0, shadow, blackShadow);
                            DrawCarDetails(pos, new Vector2(area.X + area.Width - 120, area.Y + area.Height / 2), white, black);
                            ScreenManager.SpriteBatch.Draw(playerSelectButtons, new Vector2(area.X + area.Width / 2 - 75, area.Y + area.Height - playerSelectButtons.Height), white);
                            break;
                        case GameState.Ready :
                             DrawCentreAligned("Ready", new Vector2(area.X + area.Width / 2, area.Y + area.Height / 2), 0, white, black);
                            
                            break;
                    }
                }
            }

            this.ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }


        /// <summary>
        /// Lays out the selected car's stats around centre: the name above, labels ending at
        /// centre, and values, meter and hearts starting 10 pixels to the right.
        /// </summary>
        private void DrawCarDetails(PlayerPosition pos, Vector2 centre, Color c, Color b)
        {
            int start = 10;
            CarDetails details = CarDetails.List[pos.player.carIndex];
            DrawCentreAligned(details.Name, centre, -75, c, b);
            DrawRightAligned("Boost:", centre, -35, c, b);
            DrawRightAligned("Health:", centre, 0, c, b);
            DrawRightAligned("Items:", centre, 30, c, b);
            DrawLeftAligned(details.ItemCount.ToString(), centre, 30, c, b);

            // Builds the boost meter one pixel column at a time: a slideChargeMax of 2 gives 100
            // copies of the bar slice at offsets 10 to 109.
            for (int i = 0; i < details.slideChargeMax * 50.0f; i++)
            {
                ScreenManager.SpriteBatch.Draw(meterTex, centre + new Vector2(start + i, -25), c);

            }
            Texture2D heart = ScreenManager.colMan.scores.heart;
            // One heart per hit point, placed side by side at the heart texture's width.
            for (int i = 0; i < details.HitPoints; i++)
            {

                ScreenManager.SpriteBatch.Draw(heart, centre + new Vector2(start + (i * heart.Width), -5), c);
            }
        
        }

        /// <summary>
        /// Puts the right edge of the text at centre and draws a one-pixel down-right shadow in b
        /// underneath it.
        /// </summary>
        private void DrawRightAligned(string name, Vector2 centre, int heightOffset, Color c, Color b)
        {
            Vector2 size = ScreenManager.FontSmall.MeasureString(name);
            Vector2 pos = centre + new Vector2(-size.X, heightOffset); 
            this.ScreenManager.SpriteBatch.DrawString(ScreenManager.FontSmall, name, pos + Vector2.One, b);
            this.ScreenManager.SpriteBatch.DrawString(ScreenManager.FontSmall, name, pos, c);
        }

        /// <summary>
        /// Starts the text 10 pixels right of centre, with the same one-pixel shadow.
        /// </summary>
        private void DrawLeftAligned(string name, Vector2 centre, int heightOffset, Color c, Color b)
        {
            Vector2 size = ScreenManager.FontSmall.MeasureString(name);
            Vector2 pos = centre + new Vector2(10, heightOffset);
            this.ScreenManager.SpriteBatch.DrawString(ScreenManager.FontSmall, name, pos + Vector2.One, b);
            this.ScreenManager.SpriteBatch.DrawString(ScreenManager.FontSmall, name, pos, c);
        }

        /// <summary>
        /// Centres the text horizontally on centre using the large font; the shadow is drawn first
        /// so the main text lies on top.
        /// </summary>
        private void DrawCentreAligned(string name, Vector2 centre, int heightOffset, Color c, Color b)
        {
            Vector2 size = ScreenManager.Font.MeasureString(name);
            Vector2 pos = centre + new Vector2(-size.X / 2.0f, heightOffset);
            this.ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, name, pos + Vector2.One, b);
            this.ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, name, pos, c);
        }
       

    }

}
