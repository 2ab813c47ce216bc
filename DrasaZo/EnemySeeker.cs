/*
 * Defines the seeking enemy and the factory that spawns every enemy type. EnemyCollection.New
 * picks a class from the EnemyType, builds it with the bones for that type, writes it into the
 * next free slot and lets ModelCollection place it. Each frame EnemySeeker asks colMan.players for
 * the nearest player and nudges its body velocity toward that player before the shared EnemyObject
 * update runs.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Box2D.Physics;
#endregion

namespace DrasaZo
{
    public partial class EnemySeeker:EnemyObject
    {

        public EnemySeeker(Vector2 size, int enemyType, bool lockY, Matrix[] bones)
            :
            base(size, enemyType, bones)
        {
            maxLife = 10;
            maxAcc = 5;
            acc = 5;
            bumpable = true;
            doRotation = true;

            this.lockY = lockY;
        }
    }
}
