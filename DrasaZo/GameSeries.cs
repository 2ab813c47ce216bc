/*
 * Series choices: Mushroom, Flower, Party, Random or Single.
 */
using System;

namespace DrasaZo
{
    public enum GameSeries
    {
        Mushroom,
        Flower,
        Party,
        Random,
        Single
    }
}
