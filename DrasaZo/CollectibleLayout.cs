/*
 * Lets the editor save and load a track's collectibles, and draws them. SaveLevel copies each live
 * collectible's position, rotation and subtype into records that GenericLoader stores under the
 * "col" tag. LoadLevel reads those records back, replaces the collection with them, and outside
 * edit mode removes some coins depending on the number of human players. Draw renders the
 * collection and, while inSelectMode is set, a select overlay whose texture LoadContent must have
 * fetched first.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;




namespace DrasaZo
{
    public partial class CollectibleLayout
    {
        Texture2D selectTexture;
        CollectionManager colMan;

        ButtonState oldB1State = ButtonState.Released;
        ButtonState oldB2State = ButtonState.Released;

        int currentEnemy = 0;

        bool inSelectMode = false;
        bool editActive = false;

        public CollectibleLayout(CollectionManager colMan)
        {
            this.colMan = colMan;
        }

        public void LoadContent()
        {
            selectTexture = colMan.collectibles.texture;
           
        }

        public void Update()
        {
        }

        public void SaveLevel(string level)
        {
            // One record per live slot, so record i describes objects[i].
            Position<int>[] levelData = new Position<int>[colMan.collectibles.count];
            for (int i = 0; i < colMan.collectibles.count; i++)
            {
                BaseObject o = colMan.collectibles.objects[i];
                levelData[i].x = o.x;
                levelData[i].y = o.y;
                levelData[i].rot = o.rotZ;
                levelData[i].type = o.subType;
            }
            GenericLoader.SaveLevel(level, levelData, levelData.Length, "col");
        }

        public void LoadLevel(string level)
        {
            Position<int>[] data = GenericLoader.LoadLevel<int>(level, "col");
          
            if (data != null)
            {
                colMan.collectibles.Reset();
                int count = data.Length;
                for( int i = 0; i<count; i++)
                {
                    Position<int> o = data[i];
                    // Records whose type is outside 0 to typeCount minus one, counted by the
                    // manager reached through ScreenManager, are skipped. The saved rotation is
                    // not passed on: each collectible starts at rotation 0.
                    if (o.type >= 0 && o.type < GameStateManagement.ScreenManager.colMan.collectibles.typeCount)
                    {
                        colMan.collectibles.New(o.x, o.y, 0f, (CollectibleType)o.type, false);
                    }
                }
            }


            // This pass runs whether or not a file was loaded. Coins are subtype 0. For each human
            // player missing out of four, a quarter of the coins, rounded down, is removed: 10
            // coins with 2 players gives 2 times 2, so the first 4 coins are killed, and with 4
            // players none are.
            if( !colMan.InEditMode )
            {
                
                CollectibleObject[] coins = colMan.collectibles.objects.OfType<CollectibleObject>().Where(c => c.subType == 0).ToArray();
                int coinsToRemove = (int)Math.Floor((double)coins.Length / 4D) * (4 - colMan.players.InPartyHumanPlayers.Length);
                for (int i = 0; i < coinsToRemove; i++)
                {
                    coins[i].kill();
                }

            }
            
        }

        public void HandleInput(float sSpaceX, float sSpaceY)
        {
            KeyboardState state = Keyboard.GetState();
        }

        public void Draw(Matrix viewProj)
        {
            colMan.collectibles.Draw(viewProj);
            if( inSelectMode )
                DrawEnemySelect();
        }

        

        private void DrawEnemySelect()
        {
            // The overlay fills a 512 by 512 square starting at x 512, drawn with blending off.
            Rectangle r = new Rectangle(512, 0, 512, 512);
            SpriteBatch spriteBatch = new SpriteBatch(colMan.device);
            spriteBatch.Begin(SpriteBlendMode.None);
            spriteBatch.Draw(this.selectTexture, r, Color.White);
            spriteBatch.End();
        }

        private void PickEnemySelect()
        {
            
        }

        

        
    }
}
