/*
 * Shows a pop-up screen with a message and an "Ok / Cancel" prompt, and reports the player's
 * choice through events. HandleInput raises Accepted on a menu select or Cancelled on a menu
 * cancel, and then closes the screen. Draw dims the screens behind it, centres the text in the
 * viewport, and draws a gradient background sized to the text plus a margin. The gradient comes
 * from the shared content manager and must be loaded before the first Draw.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        /// <summary>
        /// Stays null until LoadGraphicsContent is called with loadAllContent true, and Draw uses
        /// it as the background.
        /// </summary>
        Texture2D gradientTexture;

        #endregion
        #region Events

        /// <summary>
        /// Event raised when the user selects ok or cancel on the MessageBox.
        /// </summary>
        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor appends a line break to the message; the
        /// "Ok / Cancel" prompt is drawn beneath it.
        /// </summary>
        public MessageBoxScreen(string message)
        {
            // The trailing line break adds a line to the measured text size, and that extra room
            // holds the prompt that Draw places beneath the message.
            this.message = message + "\n";

            // Marked as a pop-up with short 0.2-second transitions on and off.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadGraphicsContent(bool loadAllContent)
        {
            // Content is loaded only on a full load. A call with false leaves the texture as it
            // was.
            if (loadAllContent)
            {
                gradientTexture = ScreenManager.Content.Load<Texture2D>("Content\\Img\\gradient");
            }
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Select is checked before cancel, so if both are reported in the same update, the box
            // is accepted.
            if (input.MenuSelect)
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                // Handlers run before the screen starts exiting, and a box with no subscribers
                // still closes.
                ExitScreen();
            }
            else if (input.MenuCancel)
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);

                ExitScreen();
            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // With TransitionAlpha at 255, the integer arithmetic passes 170 to the fade above.
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = ScreenManager.Font.MeasureString(message);
            // Centres the text block. A 200x40 message in an 800x600 viewport starts at (300,280).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            const int hPad = 32;
            const int vPad = 16;

            // Pads the text by 32 pixels on each side and 16 pixels above and below. The 200x40
            // example gives a rectangle at (268,264) that is 264 wide and 72 high.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)textSize.Y + vPad * 2);
            Vector2 promptSize = ScreenManager.Font.MeasureString("\nOk / Cancel");
            // The prompt block is centred inside the message block. Its leading line break pushes
            // the visible prompt down one line.
            Vector2 promptPosition = textPosition + (textSize - promptSize) / 2;

            // The text and background fade in and out with the screen transition.
            Color color = new Color(255, 255, 255, TransitionAlpha);


            // Draw the background rectangle.
            //Message Box: Darken area where messages are
            ScreenManager.SpriteBatch.Begin();
            // The background is drawn first, so the text that follows appears on top of it.
            ScreenManager.SpriteBatch.Draw(gradientTexture, backgroundRectangle, color);

            // Draw the message box text.
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, message, textPosition, color); 
            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "\nOk / Cancel", promptPosition, color);

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }


        #endregion
    }
}
