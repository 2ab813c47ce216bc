/*
 * Holds one car's handling values and the health of four wheel positions and the engine. Setting
 * Details copies the handling values from a CarDetails, then calls Reset to restore every health
 * to 1 and zero hitCount. DoDamage counts a hit and weakens one randomly chosen part, while
 * Destroy sets the engine and both rear parts to 0.
 */
using System;

namespace DrasaZo
{
    public class PlayerCar
    {
        public int hitCount = 0;
        /// <summary>
        /// Default handling values, used until Details is set.
        /// </summary>
        float _acc = 80;
        public float acc => _acc;
        float _decel = 5;
        public float decel => _decel;
        float _velBias = 2.5f;
        public float velBias => _velBias;
        float _rotMaxAcc = 6;
        public float rotMaxAcc => _rotMaxAcc;
        float _rotAcc = 8;
        public float rotAcc => _rotAcc;
        float _rotDecel = 8;
        public float rotDecel => _rotDecel;
        float _slideTurningDelta = 8;
        public float slideTurningDelta => _slideTurningDelta;
        float _slideChargeMax = 2;
        public float slideChargeMax => _slideChargeMax;

        public float frontL = 1;
        public float frontR = 1;
        public float rearL = 1;
        public float rearR = 1;
        public float engine = 1;

        public float friction => 1;

        /// <summary>
        /// Product of the five health values. With one part at 0.5 and the rest at 1 it is 0.5, and
        /// after Destroy it is 0.
        /// </summary>
        public float totalDamage => engine * rearL * rearR * frontL * frontR;
        public CarDetails Details
        {
            set
            {
                _acc = value.acc;
                _decel = value.decel;
                _velBias = value.velBias;
                _rotMaxAcc = value.rotMaxAcc;
                _rotAcc = value.rotAcc;
                _rotDecel = value.rotDecel;
                _slideTurningDelta = value.slideTurningDelta;
                _slideChargeMax = value.slideChargeMax;
                Reset();
            }
        }
        public void Reset()
        {
            frontL = 1;
            frontR = 1;
            rearL = 1;
            rearR = 1;
            engine = 1;
            hitCount = 0;
        }
        public void DoDamage()
        {
            hitCount++;
            System.Random rand = GameStateManagement.ScreenManager.colMan.rand;
            // rand.Next(5) returns 0 to 4, so each of the five parts is equally likely to be hit.
            switch (rand.Next(5))
            {
                case 0: Damage(ref frontL); break;
                case 1: Damage(ref frontR); break;
                case 2: Damage(ref rearL); break;
                case 3: Damage(ref rearR); break;
                case 4: Damage(ref engine); break;
            }
        }
        void Damage(ref float partHealth)
        {
            System.Random rand = GameStateManagement.ScreenManager.colMan.rand;
            // Each hit removes between 0.25 and 0.5, then the value is floored at 0.5. Starting
            // from 1, a part reaches the floor within two hits: 1 - 0.3 = 0.7, then 0.7 - 0.4 =
            // 0.3, which is raised to 0.5.
            partHealth -= 0.25f + ((float)rand.NextDouble() * 0.25f);
            if (partHealth < 0.5f) partHealth = 0.5f;
        }
        internal void Destroy()
        {
            engine = 0;
            rearL = 0;
            rearR = 0;
        }
    }
}
