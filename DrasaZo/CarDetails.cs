/*
 * Vehicle presets that hold handling numbers, size, hit points and item count, plus the matrices
 * that place each wheel and burner. Field initializers give the default tuning. The constructor
 * builds the four wheel matrices from the axle positions, half-track and wheel scale. The static
 * presets then change chosen fields through object initializers, which run after the constructor.
 * List holds the presets that are exposed. Pod is not in it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DrasaZo
{
    public class CarDetails
    {
        // default decel is 5
        // default drive speed is 80
        // default velocity multiplier is 2.5
        // rot decel is 8
        // max rotation accel is 35

        public string Name;

        /// <summary>
        /// Default tuning that a preset keeps unless it sets the field in its object initializer.
        /// </summary>
        public float acc = 80, decel = 5, velBias = 2.5f;
        public float rotMaxAcc = 35, rotAcc = 12, rotDecel = 8;
        public float slideTurningDelta = 10, slideChargeMax = .75f;
        public float tyreGrip = 0;
        public float bodyRoll = 50;
        public float bodyHeight = .2f;
        public int HitPoints = 2;
        public int ItemCount = 2;
        public float weight = 1;

        public Vector3 headPos = new Vector3(0, 0, .4f);

        public Matrix baseFrontL;
        public Matrix baseFrontR;

        public Matrix baseBackL;
        public Matrix baseBackR;

        public Matrix lBurnerBaseMatrix = Matrix.CreateTranslation(new Vector3(-.288f, -1.02f, .35f));
        public Matrix rBurnerBaseMatrix = Matrix.CreateTranslation(new Vector3(.288f, -1.02f, .35f));

        public float wheelHeight = .2f;
        public Vector2 size = new Vector2(1, 2);

        /// <summary>
        /// frontY and backY are the Y positions of the axles. offX is the sideways distance of each
        /// wheel from the centre line: left wheels sit at -offX and right wheels at +offX.
        /// </summary>
        public CarDetails(float frontY, float backY, float offX, Vector3 wheelSize)
        {
            Matrix baseMatrix = Matrix.CreateScale(wheelSize);

            baseFrontL = baseMatrix * Matrix.CreateTranslation(-offX, frontY, 0);
            // With XNA row-vector matrices the steps run left to right: scale, then a half turn
            // about Z, then translation. This turns the shared wheel model to face the other way
            // on the right side. For Caddy, the front-right wheel ends up at (0.45, 0.66, 0).
            baseFrontR = baseMatrix * Matrix.CreateRotationZ(MathHelper.ToRadians(180)) * Matrix.CreateTranslation(offX, frontY, 0);

            baseBackL = baseMatrix * Matrix.CreateTranslation(-offX, backY, 0);
            baseBackR = baseMatrix * Matrix.CreateRotationZ(MathHelper.ToRadians(180)) * Matrix.CreateTranslation(offX, backY, 0);
        }

        public static CarDetails Caddy = new CarDetails(.66f, -.68f, .45f, new Vector3(1, 1, 1)) { Name = "Caddy" };
        /// <summary>
        /// Half-size body, 0 hit points and a little less acceleration than the default of 80.
        /// </summary>
        public static CarDetails Pod = new CarDetails(.66f, -.68f, .45f, new Vector3(1, 1, 1)) { Name = "PocketBike", size = new Vector2(.5f,1 ), HitPoints = 0, acc=75 };
        public static CarDetails F1 = new CarDetails(.66f, -.68f, .45f, new Vector3(1, 1, 1)) { Name = "Hornet", size = new Vector2(1.2f, 1.5f), HitPoints = 1,
            slideTurningDelta = 11, slideChargeMax = 1, tyreGrip = -.1f, bodyHeight = .1f, headPos = new Vector3(0, -.2f, .2f),
            lBurnerBaseMatrix = Matrix.CreateTranslation(new Vector3(-.29f, -.86f, .31f)),
            rBurnerBaseMatrix = Matrix.CreateTranslation(new Vector3(.29f, -.86f, .31f)), ItemCount = 3 };
        /// <summary>
        /// The wheels are scaled (2, 1.3, 1.3) and the axles sit wider apart. The burner and head
        /// positions are raised to match the taller body.
        /// </summary>
        public static CarDetails Truck = new CarDetails(.8f, -1.3f, .55f, new Vector3(2f, 1.3f, 1.3f)) { Name = "Truckasauras", tyreGrip = .2f, slideChargeMax = .5f, size = new Vector2(2, 3),
            headPos=new Vector3(0,0,1), lBurnerBaseMatrix = Matrix.CreateTranslation(new Vector3(-.4f, -.5f, 1.4f)), rBurnerBaseMatrix = Matrix.CreateTranslation(new Vector3(.4f, -.5f, 1.4f)),
            bodyRoll = 20, bodyHeight = .3f, wheelHeight = .3f, HitPoints=3, ItemCount=1};

        /// <summary>
        /// The order is Caddy, Truck, F1. Pod is left out, so code that works only through List
        /// never offers it.
        /// </summary>
        public static CarDetails[] List = new CarDetails[] { Caddy, Truck, F1 };

    }
}
