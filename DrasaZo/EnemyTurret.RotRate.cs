/*
 * Adds a rotRate float field to the partial EnemyTurret class.
 */
using System;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public partial class EnemyTurret : EnemyObject
    {

        float rotRate;
    }
}
