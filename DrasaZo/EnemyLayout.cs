/*
 * Saves and restores the enemy placements of a track for the level editor, and draws them.
 * SaveLevel copies each enemy's position, rotation and type from the shared enemy collection into
 * an array and hands it to GenericLoader under the "eny" tag. LoadLevel reads the same tag back
 * and rebuilds the collection from it. The select overlay is drawn only while inSelectMode is set.
 */
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DrasaZo
{
    public partial class EnemyLayout
    {
        Texture2D selectTexture;
        CollectionManager colMan;
        ButtonState oldB1State = ButtonState.Released;
        ButtonState oldB2State = ButtonState.Released;
        EnemyType currentEnemy = EnemyType.Moorey;
        bool inSelectMode = false;
        bool editActive = false;
        Vector2 targetPos = new Vector2();
        EnemyObject targetObj = null;

        public EnemyLayout(CollectionManager colMan)
        {
            this.colMan = colMan;
        }

        /// <summary>
        /// Must run before Draw shows the select overlay, because selectTexture is taken from the
        /// enemy collection's texture.
        /// </summary>
        public void LoadContent()
        {
            selectTexture = colMan.enemies.texture;
        }

        public void Update()
        {
        }

        public void SaveLevel(string level)
        {
            // Makes one entry per live enemy. subType is cast back to EnemyType, so the file
            // stores the kind of enemy.
            Position<EnemyType>[] layout = new Position<EnemyType>[colMan.enemies.count];
            for (int x = 0; x < colMan.enemies.count; x++)
            {
                BaseObject item = colMan.enemies.objects[x];
                layout[x].x = item.x;
                layout[x].y = item.y;
                layout[x].rot = item.rotZ;
                layout[x].type = (EnemyType)item.subType;
            }
            GenericLoader.SaveLevel<EnemyType>(level, layout, layout.Length, "eny");
        }

        public void LoadLevel(string level)
        {
            Position<EnemyType>[] layout = GenericLoader.LoadLevel<EnemyType>(level, "eny");
            // A null result leaves the existing enemies untouched. Otherwise the collection is
            // emptied first, so the loaded enemies replace the old ones instead of being added to
            // them.
            if (layout != null)
            {
                colMan.enemies.Reset();
                int count = layout.Length;
                for (int x = 0; x < count; x++)
                {
                    Position<EnemyType> item = layout[x];
                    colMan.enemies.New(item.x, item.y, 0, item.type, 3 - (int)ScreenManager.colMan.options.Class, item.rot, 1f, 0);
                }
            }
        }

        public void HandleInput(float sSpaceX, float sSpaceY)
        {
           KeyboardState kbs = Keyboard.GetState();
                
        }

        public void Draw(Matrix viewProj)
        {
            colMan.enemies.Draw(viewProj);
            if (inSelectMode)
                DrawEnemySelect();
        }

        private void DrawEnemySelect()
        {
            Rectangle textureDest = new Rectangle(0, 0, 512, 512);
           SpriteBatch sb = new SpriteBatch(colMan.device);
            sb.Begin(SpriteBlendMode.None);
            sb.Draw(selectTexture, textureDest, Color.White);
            sb.End();
        }

        private void PickEnemySelect()
        {

        }
    }
}
