/*
 * Gives the editor its view of the collectibles held in the shared CollectionManager. It saves
 * each live collectible's position and integer subtype through GenericLoader with the col
 * extension, and recreates the collectibles from such a file. Draw renders the current
 * collectibles and, while inSelectMode is set, a pane showing the collectible texture. That
 * texture is read from colMan.collectibles in LoadContent, so the collection's content must
 * already be loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml;
using System.Xml.Serialization;//Required for using serialization
using System.IO;//Required for read write
using Box2D.Physics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public class CollectibleLayout
    {
        private Texture2D selectTexture;

        private ButtonState oldB1State = ButtonState.Released;
        private ButtonState oldB2State = ButtonState.Released;

        private int currentEnemy = 0;

        private bool inSelectMode = false;
        private bool editActive = false;

        CollectionManager colMan;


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
        public void SaveLevel(int level)
        {
            // Sized by the live count, so slot i of objects maps to record i and nothing past the
            // live range is written.
            Position<int>[] positions = new Position<int>[colMan.collectibles.count];


            for (int i = 0; i < colMan.collectibles.count; i++)
            {
                BaseObject collectible = colMan.collectibles.objects[i];
                positions[i].x = collectible.x;
                positions[i].y = collectible.y;
                positions[i].type = collectible.subType;
            }
            GenericLoader.SaveLevel(level, positions, positions.Length, "col");
        }
        public void LoadLevel(int level)
        {
            //clear out any old collectibles

            Position<int>[] positions = GenericLoader.LoadLevel<int>(level, "col");

            // A null result leaves the existing collectibles untouched; otherwise the collection
            // is emptied first so loaded items replace, rather than add to, the old ones.
            if (positions != null)
            {
                colMan.collectibles.Reset();

                int count = positions.Length;
                for (int i = 0; i < count; i++)
                {
                    Position<int> pos = positions[i];
                    colMan.collectibles.New(pos.x, pos.y, 0, pos.type);
                }
            }
        }
        public void HandleInput(float sSpaceX, float sSpaceY)
        {
            KeyboardState ks = Keyboard.GetState();
        }
        public void Draw(Matrix viewProj)
        {
            colMan.collectibles.Draw(viewProj);

            //if we have the select pane open then we need to draw it
            if (inSelectMode)
            {
                DrawEnemySelect();
            }
        }

        private void DrawEnemySelect()
        {
            //draw the collectibles in pane
            Rectangle rect = new Rectangle(512, 0, 512, 512);
            SpriteBatch spriteBatch = new SpriteBatch(colMan.device);
            spriteBatch.Begin(SpriteBlendMode.None);//begin spritebatch
            spriteBatch.Draw(selectTexture, rect, Color.White);
            spriteBatch.End();
        }
        private void PickEnemySelect()
        {
        }
    }
}
