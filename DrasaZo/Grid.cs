/*
 * Provides the keyboard debug controls for the level editor. Update advances a transition timer
 * and polls the keyboard once per frame. Each command key has a latch flag: pressing the key runs
 * its action once and sets the flag, and releasing the key clears it, so holding a key does not
 * repeat the action. The actions toggle edit mode, save and reload the level, clear it, or wipe
 * the time-trial ghost. The arrow keys move the edit camera target while they are held.
 */
using System.Collections.Generic;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public partial class Grid
    {
        float wX, wY, w, hw;

        bool editActive = true;

        public bool transition = false;
        public bool fadeIn = true;
        public bool inEditMode;
        bool selectTileBut;

        int solidTileCount = 0;

        /// <summary>
        /// Set when the level contents are rebuilt (on creation, reset and save); nothing in this
        /// class clears it.
        /// </summary>
        public bool pendingChanges;

        int mouseX, mouseY;
        int selectedTile;

        bool saveBut;
        bool editBut;
        bool resetBut;
        bool spawnBut;
        bool deleteBut;

        Vector2[,] texOff;

        /// <summary>
        /// Seconds since the last SetTransition call; read together with transition and fadeIn.
        /// </summary>
        public float tickCount;

        public Grid(GraphicsDevice device, string textureName)
        {
            inEditMode = false;
            selectTileBut = false;
            editBut = false;
            deleteBut = false;
            spawnBut = false;
            pendingChanges = true;
        }

        /// <summary>
        /// Empties collectibles, floors and enemies and clears physics, which leaves an empty level
        /// to edit.
        /// </summary>
        void ResetGrid(ref CollectionManager colMan)
        {
            colMan.collectibles.Reset();
            colMan.floors.Reset();
            colMan.enemies.Reset();
            colMan.physics.Clear();
            pendingChanges = true;
        }

        public void SetTransition(bool fadeIn)
        {
            this.fadeIn = fadeIn;
            tickCount = 0.0f;
            transition = true;
        }

        public void Update(float deltaTime, CollectionManager colMan)
        {
            tickCount += deltaTime;

            ProcessKeys(ref colMan);
        }

        private void ProcessKeys(ref CollectionManager colMan)
        {
            KeyboardState kState = Keyboard.GetState();

            #region Toggle Edit Mode?
            // F1 toggles between editing and playing. The latch makes a held key toggle only once.
            if (kState.IsKeyDown(Keys.F1))
            {
                if (!editBut)
                {
                    editBut = true;
                    ToggleEditMode(ref colMan);
                }
            }

            if (kState.IsKeyUp(Keys.F1))
            {
                editBut = false;
            }
            #endregion

            #region Select Tiles?
            if (kState.IsKeyDown(Keys.Space))
            {
                if (!selectTileBut)
                {
                    selectTileBut = true;
                    editActive = true;
                }
            }

            if (kState.IsKeyUp(Keys.Space))
            {
                selectTileBut = false;
            }
            #endregion

            #region Save Level?
            // F5 works only in edit mode. It saves enemies, collectibles and floors for the
            // current level. It then resets the floors and reloads them from the saved data, so
            // the live floors match what was written.
            if (kState.IsKeyDown(Keys.F5))
            {
                if (!saveBut)
                {
                    saveBut = true;

                    if (inEditMode)
                    {
                        colMan.enemyEditor.SaveLevel(colMan.options.CurrentLevel);
                        colMan.collectibleEditor.SaveLevel(colMan.options.CurrentLevel);
                        colMan.floorsEditor.SaveLevel(colMan.options.CurrentLevel, false);

                        colMan.floors.Reset();
                        colMan.floorsEditor.LoadLevel(colMan.options.CurrentLevel, false);
                        pendingChanges = true;
                    }
                }
            }

            if (kState.IsKeyUp(Keys.F5))
            {
                saveBut = false;
            }
            #endregion

            #region Reset Level?
            // F12 clears the level in edit mode. Outside edit mode it does something only in a
            // time trial, where it acts on the ghost data.
            if (kState.IsKeyDown(Keys.F12))
            {
                if (!resetBut)
                {
                    resetBut = true;

                    if (inEditMode)
                    {
                        ResetGrid(ref colMan);
                    }
                    else
                    {
                        if (ScreenManager.colMan.options.GameType == GameType.TimeTrial)
                        {
                            GhostData trackGhostData = ScreenManager.colMan.trackGhost.data;

                            PlayerObject player = ScreenManager.colMan.players.InGamePlayers[0];
                            // Gives the first in-game player's ghost a ten-minute lap time and
                            // passes it as the new best lap. The player then gets a fresh, empty
                            // lap packet list.
                            player.GhostData.LapTime = System.TimeSpan.FromMinutes(10);
                            trackGhostData.SetNewBestLapData(player.GhostData);
                            player.GhostData.LapData = new List<PlayerGhostPacket>();
                        }
                    }
                }
            }

            if (kState.IsKeyUp(Keys.F12))
            {
                resetBut = false;
            }
            #endregion

            #region Spawn Entity?
            if (kState.IsKeyDown(Keys.Insert))
            {
                if (!spawnBut)
                {
                    spawnBut = true;

                    if (inEditMode)
                    {
                    }
                }
            }

            if (kState.IsKeyUp(Keys.Insert))
            {
                spawnBut = false;
            }
            #endregion

            #region Delete Entity?
            if (kState.IsKeyDown(Keys.Delete))
            {
                if (!deleteBut)
                {
                    deleteBut = true;
                    if (inEditMode)
                    {
                    }
                }
            }

            if (kState.IsKeyUp(Keys.Delete))
            {
                deleteBut = false;
            }
            #endregion

            #region Toggle Select?
            // Holding Left Control turns selection off; pressing Space turns it back on.
            if (kState.IsKeyDown(Keys.LeftControl))
            {
                editActive = false;
            }

            #endregion

            #region Control Override
            // The camera moves one unit per frame rather than per second, so its speed follows the
            // frame rate. Up raises Y.
            if (kState.IsKeyDown(Keys.Left))
            {
                colMan.editCamTargetPos.X -= 1.0f;
            }

            if (kState.IsKeyDown(Keys.Right))
            {
                colMan.editCamTargetPos.X += 1.0f;
            }

            if (kState.IsKeyDown(Keys.Up))
            {
                colMan.editCamTargetPos.Y += 1.0f;
            }

            if (kState.IsKeyDown(Keys.Down))
            {
                colMan.editCamTargetPos.Y -= 1.0f;
            }
            #endregion
        }

        /// <summary>
        /// The new flag is copied into the shared ScreenManager.colMan, and the level reset acts on
        /// the manager passed in. Entering edit mode also resets the edit camera.
        /// </summary>
        private void ToggleEditMode(ref CollectionManager colMan)
        {
            inEditMode = !inEditMode;
            ScreenManager.colMan.InEditMode = inEditMode;
            colMan.ResetLevel();

            if (inEditMode)
            {
                colMan.ResetEditCam();
            }
        }

        public void Draw(Matrix viewProj, Vector4 worldLightPos)
        {

        }
    }
}
