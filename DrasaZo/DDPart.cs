/*
 * Pairs a Model with the Matrix used to place it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DrasaZo
{
    public struct DDPart
    {
        public Model model;
        public Matrix matrix;
    }
}
