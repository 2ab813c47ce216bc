/*
 * Handles a player-type spawn object that does nothing while the grid is in edit mode and calls
 * kill on itself otherwise. It inherits its setup from SpawnObject.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace DrasaZo
{
    class SpawnPlayer:SpawnObject
    {
        public SpawnPlayer(float size, int subType, EnemyType enemyType, float spawnRate, int enemyCount,
            float enemyRadius, float enemyShootRate, float enemyRot, float enemySize, float enemyVel) :
            base(size, subType, enemyType, spawnRate, enemyCount, enemyRadius, enemyShootRate, enemyRot,
            enemySize, enemyVel)
        {
            // A single life is enough for this object, whatever the base constructor set.
            maxLife = 1;
        }

        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            // While editing, the object stays. Otherwise every update calls kill with -1.
            if (!colMan.Grid.inEditMode)
            {
                kill(ref colMan, -1);
            }
        }
    }
}
