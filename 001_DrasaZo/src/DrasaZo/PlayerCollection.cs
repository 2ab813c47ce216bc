using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class PlayerCollection : ModelCollection
    {
        public int fighterCount;
        public Texture2D[,] textures;
        public Texture2D testDot;
        public Fighter[] fighters;

        public PlayerCollection(GraphicsDevice device, string textureName, int maxObjects, CollectionManager colMan)
            : base(device, textureName, maxObjects, "PerPixel", 1, colMan)
        {
            clearInactive = false;

            fighterCount = 1;
            textures = new Texture2D[fighterCount, 5];
            fighters = new Fighter[fighterCount];
        }

        public Texture2D GetText()
        {
            return texture;
        }

        public void New(float x, float y, float z, ControlType controlType)
        {
            if (count < maxObjects)
            {
                base.New(x, y, z, ((PlayerObject)objects[count]).score == 0);
                SetIntput(count - 1, controlType);
            }
        }

        public void Start(int playerNumber, float x, float y, float z)
        {
            objects[playerNumber - 1].active = ((PlayerObject)objects[playerNumber - 1]).inGame;
            objects[playerNumber - 1].life = objects[playerNumber - 1].maxLife;
            objects[playerNumber - 1].SetPosition(x, y, z);
        }

        public bool AllDead()
        {
            bool someAlive = false;
            foreach (BaseObject player in objects)
            {
                someAlive =someAlive || player.active;
            }

            return !someAlive;
        }

        public void AddScore(float x, float y, int amount, int playerNumber)
        {
            if (playerNumber > -1)
            {
                PlayerObject player = (PlayerObject)objects[playerNumber];
                colMan.highs.New(x, y, 0, amount.ToString(), Justification.Centre, player.colour);
                player.score += amount;
            }
        }

        public void AddScore(float x, float y, ref CollectionManager colMan, int amount, int playerNumber)
        {
            if (playerNumber > -1)
            {
                PlayerObject player = (PlayerObject)objects[playerNumber];
                colMan.highs.New(x, y, 0, amount.ToString(), Justification.Centre, player.colour);
                player.score += amount;
            }
        }

        public void AddScore(float x, float y, ref CollectionManager colMan, int amount, int player, string prefix)
        {
            if (player > -1)
            {
                ((PlayerObject)objects[player]).score += amount;
            }
        }
        
        public void SetIntput(int player, ControlType controlType)
        {
            ((PlayerObject)objects[player]).controlType = controlType;
        }

        public override void LoadContent(ContentManager content)
        {
            testDot = content.Load<Texture2D>("Content\\Img\\TestDot");

            for (int i = 0; i < fighterCount; i++)
            {
                textures[i, 0] = content.Load<Texture2D>("Content\\Fighters\\" + i + "\\Stand");
                textures[i, 1] = content.Load<Texture2D>("Content\\Fighters\\" + i + "\\Punch");
                textures[i, 2] = content.Load<Texture2D>("Content\\Fighters\\" + i + "\\Fall1");
                textures[i, 3] = content.Load<Texture2D>("Content\\Fighters\\" + i + "\\Fall2");
                textures[i, 4] = content.Load<Texture2D>("Content\\Fighters\\" + i + "\\Charge");

                fighters[i] = Loader.LoadFighter(i);
            }

            textureWidth = textures[0, 0].Width;

            base.LoadContent(content);

            for (int i = 0; i < maxObjects; i++)
            {
                objects[i] = new PlayerObject(new Vector2(1, 1), GetBones(0), i + 1);
                objects[i].maxLife = 10;
                objects[i].active = false;
            }
        }

        public void ResetPhysics()
        {
            foreach (PlayerObject player in objects)
            {
                if(player.inGame)
                    player.ResetPhysics(ref colMan);
            }
        }
    }
}
