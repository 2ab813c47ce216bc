/*
 * Adds model-rendering state to a physics object: bone matrices, a shader technique index, and
 * timed fades of saturation and mask colour. Update first runs the physics update. It then steps
 * each flagged fade by deltaTime until the fade reaches its end and clears its own flag.
 * SetTargetColour starts a colour fade. DoVisbility sets visibility from the shared collection
 * manager's edit mode and game state.
 */
#region Using Statements
using Box2D.Physics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace DrasaZo
{
    /// <summary>
    /// Represents a physics object drawn with a model.
    /// </summary>
    public class ModelObject : PhysicsObject
    {
        /// <summary>
        /// Bone transforms for the model; the constructor without a bones argument passes null
        /// here.
        /// </summary>
        public Matrix[] bones;

        public int shaderTechnique = 0;

        public float colourCount;
        public float height;

        //c# - These are for the party effect
        public Vector4 maskColour = new Vector4(1, 1, 1, 1);
        /// <summary>
        /// Colour that maskColour moves toward while DoColorChange is set; SetTargetColour writes
        /// it.
        /// </summary>
        public Vector4 targetMaskColour = new Vector4(1, 1, 1, 1);
        /// <summary>
        /// Kept within 0..1 by the saturate and desaturate steps in Update.
        /// </summary>
        public float saturation=1;

        public bool DoSaturate =false;
        public bool DoDesaturate = false;
        public bool DoColorChange = false;
        public bool isMasked = true;

        //most objects aren't dummies
        public bool IsDummyObject = false;
        public bool IsDummyVisible = true;
        public bool IsColourable = false;


        public ModelObject(Vector2 size, int subType, Matrix[] bones, bool isStationary, bool isBumpable)
            : base(size, subType, isStationary, isBumpable)
        {
            
            this.bones = bones;

        }

        public ModelObject(Vector2 size, int subType, bool isStationary, bool isBumpable)
            : this(size, subType, null, isStationary, isBumpable)
        {
        }

        public ModelObject(Vector2 size, int subType, Matrix[] bones, bool isStationary, bool isBumpable, RigidBody body)
            : base(size, subType, isStationary, isBumpable, body)
        {

            this.bones = bones;
            

        }

        public override void Reset(float x, float y, float z, bool fullReset, float rand)
        {
            base.Reset(x,y,z,fullReset, rand);
            // Rebuilds worldMatrix after the base reset has placed the object, so the drawn model
            // matches the new position.
            worldMatrix = Transform();
            
        }
        public override void Update(float deltaTime, ref CollectionManager colMan, float decel, int objNumber)
        {
            base.Update(deltaTime, ref colMan, decel, objNumber);
            if (DoSaturate)
            {
                // Rises by one unit per second, so a full fade from 0 takes one second; at
                // deltaTime 0.016 that is about 63 frames.
                saturation += deltaTime;
                if (saturation > 1)
                {
                    saturation = 1;
                    DoSaturate = false;
                }
            }

            if (DoDesaturate)
            {
                saturation -= deltaTime;
                if (saturation < 0)
                {
                    saturation = 0;
                    DoDesaturate = false;
                }
            }

            if (DoColorChange)
            {
                colourCount += deltaTime;
                // Each frame closes a 2*deltaTime share of the remaining gap, so the change slows
                // as the colour nears the target. At deltaTime 0.1 the gap shrinks by 20% per
                // step. After colourCount passes two seconds, the colour snaps exactly to the
                // target.
                maskColour += (targetMaskColour - maskColour) * deltaTime * 2;
                if (colourCount > 2.0f)
                {
                    maskColour = targetMaskColour;
                    DoColorChange = false;
                }
            }

        }

        public void DoVisbility()
        {
            if (GameStateManagement.ScreenManager.colMan.InEditMode)
            {
                IsVisible = true;
            }
            else
            {

                if (!IsDummyVisible)
                {
                    // In play, a dummy marked not visible is shown only in the Breeding state.
                    IsVisible = (GameStateManagement.ScreenManager.colMan.InEditMode || GameStateManagement.ScreenManager.colMan.options.State == GameState.Breeding);
                }
                else
                    IsVisible = true;
            }
        }

        public void SetTargetColour(Vector4 target)
        {
            targetMaskColour = target;
            DoColorChange = true;
            // Resetting the timer restarts the two-second fade even if one was already running.
            colourCount = 0.0f;
        }
        public virtual void DoDummyCollision(ModelObject obj, float deltaTime)
        {
        }
     }

}
