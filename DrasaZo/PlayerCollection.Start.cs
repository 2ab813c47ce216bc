/*
 * Resets one player slot for a new start: playerNumber is one-based, so slot playerNumber - 1
 * becomes active only if in game, regains full life and moves to the given point.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public partial class PlayerCollection : ModelCollection
    {

        public void Start(int playerNumber, float x, float y, float z)
        {
            objects[playerNumber - 1].active = ((PlayerObject)objects[playerNumber - 1]).inGame;
            objects[playerNumber - 1].life = objects[playerNumber - 1].maxLife;
            objects[playerNumber - 1].SetPosition(x, y, z);
        }
    }
}
