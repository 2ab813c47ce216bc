/*
 * Drives an animated settings menu in which picture items glide and grow toward target positions
 * and sizes. GameSettingsDisplay owns four GameSettingGroup lists of GameSettingItem entries, and
 * LoadContent, Update and Draw fan out from display to groups to items. Selecting an item through
 * ActiveItemIndex or SetItem changes only targets; each Update moves the current values part of
 * the way there and rebuilds the draw rectangle. Reset and ResetGroup collapse items to zero size
 * at the back-buffer centre, reading the device through ScreenManager.colMan.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using GameStateManagement;

namespace DrasaZo
{
    public class GameSettingItem
    {
        private Vector2 _screenCentre;
        /// <summary>
        /// Rebuilt by Update and read by Draw, so Draw shows the state from the latest Update.
        /// </summary>
        private Rectangle _renderRect;

        public GameSettingItem(string texName)
        {
            TextureName = texName;
            CurrentSize = Vector2.Zero;
            TargetSize = Vector2.Zero;
        }

        public GameSettingItem(string texName, bool isTrial)
            : this(texName)
        {
            IsTrial = isTrial;
        }

        public float ConvergenceRate { get; set; }
        public Vector2 CurrentPosition { get; set; }
        public Vector2 TargetPosition { get; set; }
        public Vector2 CurrentSize { get; set; }
        public Vector2 TargetSize { get; set; }

        public bool IsTrial { get; set; }

        public string TextureName { get; set; }
        public Texture2D Tex { get; set; }

        public void LoadContent(ContentManager content)
        {
            // An empty name leaves Tex null, which makes Draw skip the item, so such entries act
            // as invisible slots.
            if (TextureName != string.Empty)
            {
                Tex = content.Load<Texture2D>("Content/Img/" + TextureName);
            }
        }

        public void Draw(SpriteBatch sBatch, Color c)
        {
            if (Tex != null)
            {
                sBatch.Draw(Tex, _renderRect, c);

                // Trial-only items get the lock texture over their bottom-right quarter while in
                // trial mode; for a 200x200 rectangle that is a 100x100 square starting at its
                // centre.
                if (IsTrial && ScreenManager.colMan.isTrial)
                {
                    int w = _renderRect.Width / 2;
                    int h = _renderRect.Height / 2;

                    sBatch.Draw(ScreenManager.colMan.trialLockTex, new Rectangle(_renderRect.X + w, _renderRect.Y + h, w, h), c);
                }
            }
        }

        public void Update(float deltaTime)
        {
            // Each step removes rate*deltaTime of the remaining gap: with rate 5 and deltaTime
            // 0.05, an x of 100 heading for 300 becomes 150, then 187.5, closing in without a
            // fixed end time.
            CurrentPosition -= (CurrentPosition - TargetPosition) * ConvergenceRate * deltaTime;
            CurrentSize -= (CurrentSize - TargetSize) * ConvergenceRate * deltaTime;

            // Position is the centre, so size (256,256) at (640,360) gives a rectangle starting at
            // (512,232); floats are truncated to whole pixels.
            Vector2 topLeft = CurrentPosition - (CurrentSize / 2);
            _renderRect = new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)CurrentSize.X, (int)CurrentSize.Y);
        }
    }

    public class GameSettingGroup
    {
        public GameSettingItem[] Items;

        bool _isActive = false;
        int _displayIndex = 0;

        float _convergenceRate = 0f;
        int _activeItemIndex = 0;

        public bool IsActive { get { return _isActive; } set { _isActive = value; } }
        public int DisplayIndex { get { return _displayIndex; } set { _displayIndex = value; } }

        /// <summary>
        /// Setting the rate copies it into every item, so Items must be assigned before this is
        /// set.
        /// </summary>
        public float ConvergenceRate
        {
            get
            {
                return _convergenceRate;
            }
            set
            {
                _convergenceRate = value;

                foreach (GameSettingItem item in Items)
                {
                    item.ConvergenceRate = value;
                }
            }
        }
        public int ActiveItemIndex
        {
            get
            {
                return _activeItemIndex;
            }
            set
            {
                // Moving the selection shrinks the previous item toward zero and grows the new one
                // toward 256x256; -1 or any out-of-range index is accepted and skips that side,
                // and reassigning the current index changes nothing.
                if (_activeItemIndex != value)
                {
                    if (_activeItemIndex > -1 && _activeItemIndex < Items.Length)
                    {
                        GameSettingItem oldItem = Items[_activeItemIndex];
                        oldItem.TargetSize = Vector2.Zero;
                    }

                    if (value > -1 && value < Items.Length)
                    {
                        GameSettingItem newItem = Items[value];
                        newItem.TargetSize = new Vector2(256, 256);
                    }

                    _activeItemIndex = value;
                }
            }
        }
       
        public void LoadContent(ContentManager content)
        {
            foreach (GameSettingItem item in Items)
            {
                item.LoadContent(content);
            }
        }

        public void Draw(SpriteBatch sBatch, Color c)
        {
            foreach (GameSettingItem item in Items)
            {
                item.Draw(sBatch, c);
            }
        }

        public void Update(float deltaTime)
        {
            foreach (GameSettingItem item in Items)
            {
                item.Update(deltaTime);
            }
        }
    }

    public class GameSettingsDisplay
    {
        int _activeGroupIndex = 0;

        /// <summary>
        /// The last group reuses DisplayIndex 0 and pads its cup entries with empty names, which
        /// load no texture and draw nothing.
        /// </summary>
        public List<GameSettingGroup> Groups = new List<GameSettingGroup>()
        {
            new GameSettingGroup()
            {
                DisplayIndex = 0,
                Items = new GameSettingItem[]
                { 
                    new GameSettingItem("RaceTypeRace"),
                    new GameSettingItem("RaceTypeBattle"),
                    new GameSettingItem("RaceTypeDrag")
                },
            },

            new GameSettingGroup()
            {
                DisplayIndex = 1,
                Items = new GameSettingItem[]
                {
                    new GameSettingItem("CC250"),
                    new GameSettingItem("CC500"),
                    new GameSettingItem("CC1000")
                }
            },
            
            new GameSettingGroup()
            {
                DisplayIndex = 2,
                Items = new GameSettingItem[]
                {
                    new GameSettingItem("Random")
                }
            },

            new GameSettingGroup()
            {
                DisplayIndex = 0,
                Items = new GameSettingItem[]
                {
                    new GameSettingItem(""),
                    new GameSettingItem("Cup1"),
                    new GameSettingItem("Cup2",true),
                    new GameSettingItem(""),
                    new GameSettingItem("")
                }
            }
        };

        public int ActiveGroupIndex 
        { 
            get 
            { 
                return _activeGroupIndex; 
            } 
            set 
            {
                // All groups are cleared first so exactly one ends active; value must index an
                // existing group or the list lookup throws.
                _activeGroupIndex = value;

                foreach (GameSettingGroup group in Groups)
                {
                    group.IsActive = false;
                }

                Groups[value].IsActive = true;
            }
        }

        public void LoadContent(ContentManager content)
        {
            foreach (GameSettingGroup group in Groups)
            {
                group.LoadContent(content);
            }
        }

        public void Draw(SpriteBatch sBatch, Color c)
        {
            foreach (GameSettingGroup group in Groups)
            {
                group.Draw(sBatch, c);
            }
        }

        public void Update(float deltaTime)
        {
            foreach (GameSettingGroup group in Groups)
            {
                group.Update(deltaTime);
            }
        }

       public void Reset()
        {
            foreach (GameSettingGroup group in Groups)
            {
                ResetGroup(group);

                // Snapping current values to the targets and calling Update with 1 moves nothing
                // but rebuilds the draw rectangles, so the collapsed state shows on the next Draw
                // without a glide.
                foreach (GameSettingItem item in group.Items)
                {
                    item.CurrentPosition = item.TargetPosition;
                    item.CurrentSize = item.TargetSize;
                    item.Update(1f);
                }
            }
        }

        public void ResetGroup(int index)
        {
            ResetGroup(Groups[index]);
        }

        /// <summary>
        /// Restores a group's starting state: rate 5, no selection, and every item aiming at zero
        /// size at the back-buffer centre, e.g. (640,360) for 1280x720. Current values are
        /// untouched, so items animate there unless Reset snaps them.
        /// </summary>
        static void ResetGroup(GameSettingGroup group)
        {
            group.ConvergenceRate = 5f;
            group.ActiveItemIndex = -1;

            foreach (GameSettingItem item in group.Items)
            {
                PresentationParameters pres = ScreenManager.colMan.device.PresentationParameters;
                Vector2 screenCentre = new Vector2(pres.BackBufferWidth / 2, pres.BackBufferHeight / 2);

                item.TargetSize = Vector2.Zero;
                item.TargetPosition = screenCentre;
            }
        }

        public void SetItem(int groupIndex)
        {
            PresentationParameters pres = ScreenManager.colMan.device.PresentationParameters;

            GameSettingGroup group = Groups[groupIndex];

            // The selected item is parked 300 pixels from the right edge at a quarter of the
            // height times DisplayIndex+1, so on a 720-high buffer groups 0, 1 and 2 sit at y 180,
            // 360 and 540. ActiveItemIndex must point at an item; after ResetGroup it is -1 and
            // the array lookup throws.
            int yRange = pres.BackBufferHeight / 4;

            group.Items[group.ActiveItemIndex].TargetPosition = new Vector2(pres.BackBufferWidth - 300, yRange * (group.DisplayIndex+1));
            // This 200x200 target replaces the 256x256 set when the item became active.
            group.Items[group.ActiveItemIndex].TargetSize = new Vector2(200, 200);
        }
    }
}
