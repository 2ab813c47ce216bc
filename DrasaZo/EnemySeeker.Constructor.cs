/*
 * Builds a seeker enemy of the given size and type with max life 10, an acceleration and cap both
 * of 5, and bumping and rotation turned on.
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

            // this is needed because the parameter has the same name as the inherited field.
            this.lockY = lockY;
        }
    }
}
