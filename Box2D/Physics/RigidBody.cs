/*
 * Holds the state of one box-shaped physics body. Set initialises a body with size, position and
 * mass and gives it the next id from the shared counter. The mass setter derives inverse mass and
 * rotational inertia from the current scale, and changes to scale or rotation recompute bb, the
 * half-extents of the box's axis-aligned bounds.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;

#endregion

namespace Box2D.Physics
{
    public class RigidBody
    {
        /// <summary>
        /// Shared across all bodies. Every Set call takes the next value, so a reused body gets a
        /// new id.
        /// </summary>
        public static ulong guid = 0;

        public ulong id;
        public Vector2 position;
        public Vector2 oldPostion;
        public float _rotation;
        public Vector2 velocity;
        public float angularVelocity;
        public Vector2 biasedVelocity;
        public float biasedAngularVelocity;
        public Vector2 _scale;
        public Vector2 bb;
        public bool moving;
        public int inactivity;
        public float friction;
        public float invMass;
        public float I;
        public float invI;
        public bool contactFeet;
        public bool contactHead;
        public Vector2 oldVelocity;
        public Vector2 gForce;
        public BodyType bodyType;
        public int playerNumber;
        public bool doesGravity = true;
        public int hitPoints = 1;
        /// <summary>
        /// The game object that owns the body; null for a plain floor body.
        /// </summary>
        public DrasaZo.PhysicsObject baseObject;

        private float _mass;

        public float mass
        {
            get { return _mass; }
            set
            {
                _mass = value;
                // For a box of width w and height h, I = m(w² + h²)/12, so mass 4 and scale (1.2,
                // 1.5) give I = 1.23. float.MaxValue marks an immovable body whose inverses are
                // zero.
                if (_mass < float.MaxValue)
                {
                    invMass = 1 / _mass;
                    I = _mass * (_scale.X * _scale.X + _scale.Y * _scale.Y) / 12;
                    invI = 1 / I;
                }
                else
                {
                    invMass = 0;
                    I = float.MaxValue;
                    invI = 0;
                }
            }
        }

        public Vector2 scale
        {
            get
            {
                bb = MakeBB();
                return _scale;
            }
            set
            {
                _scale = value;
                bb = MakeBB();
            }
        }

        public float rotation
        {
            get { return _rotation; }
            set
            {
                _rotation = value;
                bb = MakeBB();
            }
        }

        public RigidBody()
        {
        }

        public RigidBody Set(Vector2 w, Vector2 p, float m)
        {
            id = guid++;
            position = p;
            _rotation = 0;
            velocity = Vector2.Zero;
            angularVelocity = 0;
            biasedVelocity = Vector2.Zero;
            biasedAngularVelocity = 0;
            friction = 0.2f;
            // _scale is assigned before mass because the mass setter reads it to compute the
            // inertia.
            _scale = w;
            mass = m;
            bb = MakeBB();
            moving = true;
            inactivity = 0;
            return this;
        }

        public RigidBody Set(DrasaZo.PhysicsObject owner, Vector2 w, Vector2 p, float m)
        {
            baseObject = owner;
            return Set(w, p, m);
        }

        public void AddForce(Vector2 f)
        {
        }

        private Vector2 MakeBB()
        {
            // Rotates two adjacent half-size corners and keeps the larger absolute x and y. With
            // rotation 0 and scale (2, 1) the result is (1, 0.5).
            Mat22 rot = new Mat22(_rotation);
            Vector2 half = 0.5f * _scale;
            Vector2 corner1 = MathPhysics.Abs(rot * half);
            Vector2 corner2 = MathPhysics.Abs(rot * new Vector2(half.X, -half.Y));
            return MathPhysics.Abs(new Vector2(Math.Max(corner1.X, corner2.X), Math.Max(corner1.Y, corner2.Y)));
        }
    }
}
