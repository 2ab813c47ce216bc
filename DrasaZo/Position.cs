/*
 * Serializable placement of x, y and rot, tagged with a generic type value.
 */
using System;

namespace DrasaZo
{
    [Serializable]
    public struct Position<T>
    {
        public float x;
        public float y;
        public float rot;
        public T type;
    }
}
