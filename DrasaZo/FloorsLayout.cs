/*
 * Edits the floor objects held in the shared CollectionManager. SaveLevel copies qualifying floors
 * into FloorData records for FloorLoader, and LoadLevel clears the collection and rebuilds it from
 * loaded records. HandleInput sets the select-mode flag that Draw reads each frame, and
 * LoadContent must run before a select-mode Draw because it supplies selectTexture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Box2D.Physics;

namespace DrasaZo
{
    public partial class FloorsLayout
    {
        private Texture2D selectTexture;
        private bool down = false;
        private bool ldown = false;
        private Vector2 tempStart;
        private Vector2 tempEnd;
        private RigidBody temp;
        private float sizeY = 0.25f;
        private int subType = 0;
        private bool isStatic = true;
        private bool inSelectMode = false;
        private bool editActive = false;
        private CollectionManager colMan;
         
        public FloorsLayout(CollectionManager colMan)
        {
            this.colMan = colMan;
        }

        public void LoadContent()
        {
            selectTexture = colMan.floors.texture;
        }

        public void Update()
        {
        }

        public void SaveLevel(string level, bool doVisibility)
        {
            List<FloorData> fd = new List<FloorData>();
            for (int i = 0; i < colMan.floors.count; i++)
            {
                FloorsObject floor = colMan.floors.objects[i] as FloorsObject;
                // Only floors wider than 0.5 are saved, and LoadLevel applies the same threshold,
                // so narrower floors are lost on a save and load.
                if (floor.sizeX > 0.5f)
                {
                    FloorData data = new FloorData();
                    data.x = floor.x;
                    data.y = floor.y;
                    data.type = floor.subType;
                    data.rot = floor.rotZ;
                    data.scaleX = floor.sizeX;
                    data.scaleY = floor.sizeY;
                    data.isStatic = floor.isStatic;

                    fd.Add(data);
                }
            }

            FloorLoader.SaveLevel(level, fd.ToArray(), fd.Count, doVisibility);
        }

        public void LoadLevel(string level, bool doVisibility)
        {
            FloorData[] floors = FloorLoader.LoadLevel(level, doVisibility);
            // A null result leaves the current floors in place; otherwise Reset clears them before
            // any are added.
            if (floors != null)
            {
                colMan.floors.Reset();
                int len = floors.Length;
                for (int i = 0; i < len; i++)
                {
                    FloorData floor = floors[i];
                    // The type must also be below typeCount, so with typeCount 4 a record of type
                    // 4 or above is skipped.
                    if (floor.scaleX > 0.5f && floor.type < colMan.floors.typeCount)
                    {
                        colMan.floors.New(floor);
                    }
                }
            }
        }

        public void HandleInput(float sSpaceX, float sSpaceY)
        {
            KeyboardState curState = Keyboard.GetState();

            //Enter selection mode when the left SHIFT key is pressed
            inSelectMode = (curState.IsKeyDown(Keys.LeftShift));
            if (inSelectMode)
            {
               editActive = true;
            }

    

            // This check runs after the Shift check, so holding Shift together with Space, Ctrl or
            // Alt leaves editActive false.
            if (curState.IsKeyDown(Keys.Space) || curState.IsKeyDown(Keys.LeftControl) || curState.IsKeyDown(Keys.LeftAlt))
            {
                editActive = false;
            }
        }

        private void PickSize()
        {
        }

        public void Draw(Matrix viewProj)
        {

            if (inSelectMode)
            {
                DrawSelect();
            }
        }

        private void DrawSelect()
        {

            // Stretches the whole floors texture over a 512 by 512 square at the top-left,
            // creating and disposing a SpriteBatch on each call.
            Rectangle textureDest = new Rectangle(0, 0, 512, 512);
            SpriteBatch spriteBatch = new SpriteBatch(colMan.device);
            spriteBatch.Begin(SpriteBlendMode.None);
            spriteBatch.Draw(selectTexture, textureDest, Color.White);
            spriteBatch.End();
            spriteBatch.Dispose();
        }
    }
}
