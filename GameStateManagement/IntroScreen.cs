/*
 * Plays the intro sequence: on its first active update it starts the intro music cue and resets
 * the screen timer. Update then steps timeIndex through the cue times, so each crossing selects
 * the next group of splashes and sets off a white flash that fades over one second. Draw renders
 * the current group, sending each splash through either the masked sprite shader or a plain sprite
 * batch, then its caption and the flash overlay. When the last cue passes, or a start, pause,
 * select or cancel input arrives after the first second, Continue may prompt for a sign-in, exits
 * this screen and loads the background and main menu screens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using DrasaZo;

namespace GameStateManagement
{
    public class IntroScreen : GameScreen
    {
		#region Fields

        ContentManager content;

		/// <summary>
		/// One group per cue interval, and timeIndex picks the group that is updated and drawn.
		/// Group 0 is empty and shows before the first cue at 0.75 s, and group 19 shows after the
		/// cue at 63.375 s. Both arrays hold 20 entries, and timeIndex reaching 20 ends the intro.
		/// </summary>
		IEnumerable<Splash>[] splashes;
		/// <summary>
		/// Seconds after the music starts at which timeIndex advances; the values must ascend,
		/// since only the entry at timeIndex is compared.
		/// </summary>
		float[] times = {0.75f, 5.25f, 9.75f, 18.375f, 20.625f, 22.875f, 27.375f, 29.625f, 31.875f, 36.375f, 38.625f, 40.875f, 45.375f, 47.625f, 49.875f, 54.375f, 56.625f, 61.125f, 63.375f, 65.3f};
		/// <summary>
		/// Shared index into times and splashes; it runs from 0 up to times.Length.
		/// </summary>
		int timeIndex = 0;
		/// <summary>
		/// Seconds active: GameScreen's timer, restarted when the intro music starts.
		/// </summary>
		float time { get { return animationTimer; } set { animationTimer = value; } }

		Texture2D flashTex;
        Texture2D galdalorTex;
        Texture2D kartTex;
		Texture2D caddyTex;
		Texture2D f1Tex;
		Texture2D truckTex;
        Texture2D battleTex;
        Texture2D raceTex;
        Texture2D dragTex;
        Texture2D timeTrialTex;
		/// <summary>
		/// Flash strength from 1 down to 0; it is set to 1 at each cue and reduced by elapsed
		/// seconds, so a flash lasts one second.
		/// </summary>
		float flashDelta = 0f;
		Cue musicCue;

		/// <summary>
		/// Guards the one-time start of the music and reset of the timer in Update.
		/// </summary>
		bool introPlayed = false;

        #endregion

        #region Initialization


		public IntroScreen()
        {
			BackMode = GameStateManagement.BackgroundMode.Streak;
            TransitionOnTime = TimeSpan.FromSeconds(0.25);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            ShowsLogo = false;
			IsPopup = true;

			// Positions are offsets from the screen centre, since Draw adds them to it. Textures
			// are passed as lambdas, so fields such as galdalorTex are read when a lambda runs,
			// after LoadGraphicsContent has set them, rather than now while they are still null.
			splashes = new IEnumerable<Splash>[]
				{
					new Splash[]
						{
						},
					new Splash[]
						{
							new Splash(false, 5f, new Vector2(-900f, -400f), new Vector2(900f, -200f), new Vector2(2f, 2f), new Vector2(2f, 2f), 0, 0, Color.White, () => galdalorTex)
						},
					new Splash[]
						{
							new Splash(false, 5f, new Vector2(900f, 500f), new Vector2(-900f, 100f), new Vector2(2f, 2f), new Vector2(2f, 2f), 0, 0, Color.White, () => kartTex)
						},
					new Splash[]
						{
							new Splash(false, 8.5f, new Vector2(-300f, -700f), new Vector2(0f, -150f), Vector2.One, Vector2.One, 0, 0, Color.White, () => galdalorTex),
							new Splash(false, 8.5f, new Vector2(300f, 700f), new Vector2(0f, 150f), Vector2.One, Vector2.One, 0, 0, Color.White, () => kartTex),
						},
					new Splash[]
						{
							new Splash(true, 2f, new Vector2(900f, 200f), new Vector2(-900f, -100f), Vector2.One, Vector2.One, 0, 0, PooMath.mixedColours[0], () => ScreenManager.colMan.players.splashTexs[0], "Hazmat")
						},
					new Splash[]
						{
							new Splash(true, 2f, new Vector2(-600f, 400f), new Vector2(900f, -100f), Vector2.One, Vector2.One, 0, 0, PooMath.mixedColours[7], () => ScreenManager.colMan.players.splashTexs[1], "Peaches")
						},
					new Splash[]
						{
							new Splash(false, 5f, new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(2f, 2f), new Vector2(0.25f, 0.25f), 0, 0, Color.White, () => caddyTex, "The Caddy")
						},
					new Splash[]
						{
							new Splash(true, 2f, new Vector2(300f, -500f), new Vector2(300f, 500f), Vector2.One, Vector2.One, 0, 0, ScreenManager.colMan.players.galdalorColours[3], () => ScreenManager.colMan.players.splashTexs[3], "BravoDor")
						},
					new Splash[]
						{
							new Splash(true, 2f, new Vector2(900f, -300f), new Vector2(-200f, 500f), Vector2.One, Vector2.One, 0, 0, ScreenManager.colMan.players.galdalorColours[2], () => ScreenManager.colMan.players.splashTexs[2], "Helmut")
						},
					new Splash[]
						{
							new Splash(false, 5f, new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(2f, 2f), new Vector2(0.25f, 0.25f), 0, 0, Color.White, () => f1Tex, "The Hornet")
						},
					new Splash[]
						{
							new Splash(true, 2f, new Vector2(-900f, 300f), new Vector2(300f, -500f), Vector2.One, Vector2.One, 0, 0, PooMath.mixedColours[1], () => ScreenManager.colMan.players.splashTexs[4], "Berril")
						},
					new Splash[]
						{
							new Splash(true, 2f, new Vector2(-800f, -400f), new Vector2(900f, 100f), Vector2.One, Vector2.One, 0, 0, PooMath.mixedColours[5], () => ScreenManager.colMan.players.splashTexs[6], "The Captain")
						},
					new Splash[]
						{
							new Splash(false, 5f, new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(1.5f, 1.5f), new Vector2(0.25f, 0.25f), 0, 0, Color.White, () => truckTex, "Truckasaurus")
						},
					new Splash[]
						{
							new Splash(true, 2f, new Vector2(900f, 100f), new Vector2(-900f, 300f), Vector2.One, Vector2.One, 0, 0, PooMath.mixedColours[6], () => ScreenManager.colMan.players.splashTexs[5], "Joe")
						},
					new Splash[]
						{
							new Splash(true, 2f, new Vector2(0f, 500f), new Vector2(0f, 0f), Vector2.One, new Vector2(2f, 2f), 0, 0, PooMath.mixedColours[2], () => ScreenManager.colMan.players.splashTexs[7], "Afro Chimp")
						},
					new Splash[]
						{
							new Splash(false, 5f, new Vector2(200f, -700f), new Vector2(200f, 700f), Vector2.One, Vector2.One, 0, 0, Color.White, () => battleTex),
							new Splash(false, 5f, new Vector2(-300f, 500f), new Vector2(-300f, -500f), Vector2.One, Vector2.One, 0, 0, Color.White, () => raceTex),
							new Splash(false, 5f, new Vector2(-900f, 200f), new Vector2(900f, 200f), Vector2.One, Vector2.One, 0, 0, Color.White, () => dragTex)
						},
					new Splash[]
						{
							new Splash(false, 2f, new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0.25f, 0.25f), new Vector2(1.5f, 1.5f), 0, 0, Color.White, () => ScreenManager.colMan.scores.startTextures[2])
						},
					new Splash[]
						{
							new Splash(false, 2f, new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0.25f, 0.25f), new Vector2(1.5f, 1.5f), 0, 0, Color.White, () => ScreenManager.colMan.scores.startTextures[1])
						},
					new Splash[]
						{
							new Splash(false, 2f, new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(0.25f, 0.25f), new Vector2(1.5f, 1.5f), 0, 0, Color.White, () => ScreenManager.colMan.scores.startTextures[0])
						},
					new Splash[]
						{
							new Splash(false, 2f, new Vector2(0f, -400f), new Vector2(0f, -150f), Vector2.One, Vector2.One, 0, 0, Color.White, () => galdalorTex),
							new Splash(false, 2f, new Vector2(0f, 400f), new Vector2(0f, 150f), Vector2.One, Vector2.One, 0, 0, Color.White, () => kartTex)
						}
				};
        }

        #endregion

        /// <summary>
        /// Loads the title and race-type textures that the splash lambdas return, then has the
        /// screen manager load its own data.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // The content manager is created once and reused when graphics content is reloaded.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            flashTex = content.Load<Texture2D>("Content/Img/PhysicsDefault");
            galdalorTex = content.Load<Texture2D>("Content/Img/TitleGaldalor");
            kartTex = content.Load<Texture2D>("Content/Img/TitleKart");
			caddyTex = content.Load<Texture2D>("Content/Img/TitleCaddy");
			f1Tex = content.Load<Texture2D>("Content/Img/TitleF1");
			truckTex = content.Load<Texture2D>("Content/Img/TitleTruck");
            battleTex = content.Load<Texture2D>("Content/Img/RaceTypeBattle");
            dragTex = content.Load<Texture2D>("Content/Img/RaceTypeDrag");
            raceTex = content.Load<Texture2D>("Content/Img/RaceTypeRace");
            timeTrialTex = content.Load<Texture2D>("Content/Img/RaceTypeTimeTrial");
			ScreenManager.LoadColmanIntroStuff();
			ScreenManager.LoadColman();
        }

        public override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Textures stay loaded on a partial unload; only a full unload releases them.
            if (unloadAllContent)
                content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The frame's elapsed seconds drive both the splash animation and the flash fade.
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (this.IsActive)
            {
				// The music starts on the first active frame, not at construction or load, and the
				// timer is zeroed with it so the values in times are measured from the music's
				// start.
				if (!introPlayed)
				{
					musicCue = ScreenManager.colMan.audioManager.soundBank.GetCue("IntroMusic");
					musicCue.Play();
					time = 0f;
					timeIndex = 0;
					this.introPlayed = true;
				}
				// At most one cue passes per frame: with timeIndex 1 and time 5.3, 5.3 >= 5.25
				// moves timeIndex to 2 and sets the flash, and any later cue waits for the next
				// frame.
				if (timeIndex < times.Length)
				{
					if (time >= times[timeIndex])
					{
						timeIndex++;
						flashDelta = 1f;
					}
				}
				// Once the last cue at 65.3 s has passed, timeIndex equals splashes.Length, which
				// ends the intro through Continue.
				if (timeIndex < splashes.Length)
				{
					foreach (Splash splash in splashes[timeIndex])
					{
						splash.Update(delta);
					}
				}
				else
					this.Continue();
			}

			// The fade runs even when the screen is not active, and it is clamped so the flash
			// test in Draw sees exactly 0 afterwards.
			flashDelta -= delta;
			if (flashDelta < 0f)
			{
				flashDelta = 0f;
			}

		}

		public override void HandleInput(InputState input)
		{
			if (input == null)
                throw new ArgumentNullException("input");

			// Input is ignored while the loading screen runs and during the first second after the
			// timer was last reset.
			if (!ScreenManager.IsLoading && this.time > 1f)
			{
				if (input.StartGame || input.PauseGame || input.MenuSelect || input.MenuCancel)
                {
					// The cue is stopped only on a skip; the natural end at timeIndex 20 reaches
					// Continue without stopping it.
					if (musicCue.IsPlaying)
					   musicCue.Stop(AudioStopOptions.AsAuthored);

					this.Continue();
				}
			}

        }

		/// <summary>
		/// Ends the intro; it is reached from Update after the last cue or from HandleInput on a
		/// skip.
		/// </summary>
		private void Continue()
		{
			// The sign-in prompt is considered only when storage is not bypassed and no connected
			// storage device exists, and it is shown only if LookupProfileData returns false.
			if (!ScreenManager.colMan.options.BypassStorage && (ScreenManager.colMan.storageDevice == null || !ScreenManager.colMan.storageDevice.IsConnected))
            {
				if (!ScreenManager.colMan.options.LookupProfileData())
				{
					MessageBoxScreen messageBox = new MessageBoxScreen("No profiles signed in, unable to save... would you like to sign in now?");
					messageBox.Accepted += SignInMessageBoxAccepted;
					messageBox.Cancelled += SignInMessageBoxCancelled;
					ScreenManager.AddScreen(messageBox);
				}
			}

			// The screen exits and the main menu load starts whether or not the message box was
			// added, so the prompt's answer does not hold up the menu.
			ExitScreen();

			LoadingScreen.Load(ScreenManager, LoadMainMenuScreen, false);
		}

		private void SignInMessageBoxAccepted(object sender, EventArgs e)
		{
			// Opens the sign-in guide with four panes, not limited to online profiles.
			Guide.ShowSignIn(4, false);
		}

		/// <summary>
		/// Event handler for when the user selects cancel on the sign-in message box.
		/// </summary>
		void SignInMessageBoxCancelled(object sender, EventArgs e)
		{
			// Setting BypassStorage makes checks like the one in Continue skip the storage and
			// profile lookup from then on.
			ScreenManager.colMan.options.BypassStorage = true;
		}

		private void LoadMainMenuScreen(object sender, EventArgs e)
        {
			// The background is added before the main menu so it sits beneath it in the screen
			// list.
			this.ScreenManager.AddScreen(new BackgroundScreen());
			// The user has made their selection, now add the main menu.
			this.ScreenManager.AddScreen(new MainMenuScreen());
        }

        

        public override void Draw(GameTime gameTime)
        {
            // TransitionAlpha fades the sprites, captions and shadow as the screen transitions on
            // and off.
            byte fade = TransitionAlpha;
            Color col = new Color((byte)255, (byte)255, (byte)255, fade);

            Viewport vpt = ScreenManager.colMan.device.Viewport;
            // Integer division, so on an odd width or height the centre rounds down by half a
            // pixel.
            Vector2 centre = new Vector2(vpt.Width / 2, vpt.Height / 2);

			SpriteBatch sb = this.ScreenManager.SpriteBatch;
			if (timeIndex < splashes.Length)
			{
				foreach (Splash splash in splashes[timeIndex])
				{
					// Masked splashes need their own batch in Immediate mode, so the shader pass
					// begun after sb.Begin is in effect when the sprite is drawn; the shader is
					// given the current viewport size each time.
					if (splash.IsMasked)
					{
						Effect shader = ScreenManager.colMan.MaskedSpriteShader;
						Viewport viewPort = ScreenManager.colMan.device.Viewport;
						Vector2 viewportSize = new Vector2(viewPort.Width, viewPort.Height);
						shader.Parameters["ViewportSize"].SetValue(viewportSize);
						sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
						shader.Begin();
						shader.CurrentTechnique.Passes[0].Begin();
						sb.Draw(splash.Tex, centre + splash.Pos, null, new Color(splash.Colour, fade), splash.Rot, splash.Origin, splash.Scale, SpriteEffects.None, 0f);
						sb.End();
						shader.CurrentTechnique.Passes[0].End();
						shader.End();
					}
					else
					{
						sb.Begin(SpriteBlendMode.AlphaBlend);
						sb.Draw(splash.Tex, centre + splash.Pos, null, new Color(splash.Colour, fade), splash.Rot, splash.Origin, splash.Scale, SpriteEffects.None, 0f);
						sb.End();
					}

					// Each splash's caption is drawn twice: first a black copy offset by two
					// pixels as a shadow, then the faded white text at (200, 600).
					sb.Begin(SpriteBlendMode.AlphaBlend);

					sb.DrawString(ScreenManager.Font, splash.Text, new Vector2(202f, 602f), new Color(Color.Black, fade));
					sb.DrawString(ScreenManager.Font, splash.Text, new Vector2(200f, 600f), col);

					sb.End();
				}
			}

			sb.Begin(SpriteBlendMode.AlphaBlend);

			// The flash covers the whole viewport on top of the splashes and is skipped while
			// exiting; at flashDelta 0.5 its alpha is 128.
			if (flashDelta > 0f && !IsExiting)
				sb.Draw(flashTex, new Rectangle(0, 0, vpt.Width, vpt.Height), new Color(Color.White, (byte)(256f*flashDelta)));

			sb.End();

			base.Draw(gameTime);
        }
    }
}
