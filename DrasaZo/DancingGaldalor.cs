/*
 * Poses and draws one player's figure in one of two ways: as a rig of nine separately modelled
 * parts, or as the player's avatar playing a preset animation. LoadContent must run before Update
 * or Draw, because it creates the animation and the bone list and gives each part slot its model.
 * Update and Draw test the same condition to pick a branch. In the part branch, Update turns stick
 * input (or an idle sway) into offsets through DoInput, then chains each part's matrix onto its
 * parent's, so the crutch carries the legs and body and the body carries the head and arms. Draw
 * then renders those matrices, plus a penalty balloon whose size grows with the player's penalty
 * count. ControlType is a small fixed catalogue of controller kinds.
 */
namespace DrasaZo
{
    public class DancingGaldalor
    {

        /// <summary>
        /// Texture used for every body part in the part-based branch; the head uses its own texture
        /// instead.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Texture2D bodyTexture;
        /// <summary>
        /// Six loaded meshes; the two legs share one mesh and the two feet share another.
        /// </summary>
        Microsoft.Xna.Framework.Graphics.Model[] models = new Microsoft.Xna.Framework.Graphics.Model[6];
        /// <summary>
        /// Rebuilt each Update. In the part branch it is a full world matrix. In the avatar branch
        /// it holds only scale and offset, and Draw appends the avatar bone's world matrix.
        /// </summary>
        Microsoft.Xna.Framework.Matrix balloonMatrix;
        public PlayerObject player;
        /// <summary>
        /// Celebrate preset, advanced only in Update's avatar branch; its bone transforms are what
        /// the avatar is drawn with.
        /// </summary>
        Microsoft.Xna.Framework.GamerServices.AvatarAnimation avatarAni;
        /// <summary>
        /// One world-space matrix per avatar bone, refilled each avatar Update; Draw reads entry 19
        /// as the balloon anchor.
        /// </summary>
        System.Collections.Generic.List<Microsoft.Xna.Framework.Matrix> bonesWorldSpace;

        /// <summary>
        /// Multiplies every offset and rotation DoInput derives from the stick, so 0 freezes the
        /// pose and 2 doubles every swing.
        /// </summary>
        public float effortDelta = 1.0f;
        /// <summary>
        /// Slot 0 is the head, 1 the body, 2 the crutch, 3 and 4 the left and right arms, 5 and 6
        /// the legs, 7 and 8 the feet.
        /// </summary>
        DDPart[] Bones = new DDPart[9];
        public Microsoft.Xna.Framework.Vector3 position = new Microsoft.Xna.Framework.Vector3(0, 0, 0);
        Microsoft.Xna.Framework.Vector2 crutchOffset = new Microsoft.Xna.Framework.Vector2();
        Microsoft.Xna.Framework.Vector2 legRotation = new Microsoft.Xna.Framework.Vector2();
        Microsoft.Xna.Framework.Vector2 bodyRotation = new Microsoft.Xna.Framework.Vector2();
        Microsoft.Xna.Framework.Vector2 armRotation = new Microsoft.Xna.Framework.Vector2();

        /// <summary>
        /// Starts above the 1-second idle threshold, so the idle sway begins on the first frame
        /// with no stick input.
        /// </summary>
        float delayTimer = 3.0f;
        /// <summary>
        /// Z rotation applied to the feet and crutch, and through the crutch to every part chained
        /// onto it.
        /// </summary>
        public float rotation = Microsoft.Xna.Framework.MathHelper.ToRadians(180);

        /// <summary>
        /// Only stores the arguments. A null player makes Update and Draw do nothing.
        /// </summary>
        public DancingGaldalor(PlayerObject player, float effortDelta)
        {
            this.player = player;
            this.effortDelta = effortDelta;
        }

        public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            avatarAni = new Microsoft.Xna.Framework.GamerServices.AvatarAnimation(Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset.Celebrate);
            // Filled with identity matrices so the list already holds BoneCount entries before it
            // is first written or before Draw reads entry 19.
            bonesWorldSpace = new System.Collections.Generic.List<Microsoft.Xna.Framework.Matrix>(Microsoft.Xna.Framework.GamerServices.AvatarRenderer.BoneCount);
            for (int i = 0; i < Microsoft.Xna.Framework.GamerServices.AvatarRenderer.BoneCount; i++)
                bonesWorldSpace.Add(Microsoft.Xna.Framework.Matrix.Identity);
            bodyTexture = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Content/DefaultModelTex");
            models[0] = content.Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Fighters/DancingBody");
            models[1] = content.Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Fighters/DancingCrutch");
            models[2] = content.Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Fighters/DancingArmL");
            models[3] = content.Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Fighters/DancingArmR");
            models[4] = content.Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Fighters/DancingLeg");
            models[5] = content.Load<Microsoft.Xna.Framework.Graphics.Model>("Content/Fighters/DancingFoot");

            // The head slot has no model of its own, because Draw picks the head mesh from the
            // player's headIndex.
            Bones[0].model = null;
            Bones[1].model = models[0];
            Bones[2].model = models[1];
            Bones[3].model = models[2];
            Bones[4].model = models[3];
            Bones[5].model = models[4];
            Bones[6].model = models[4];
            Bones[7].model = models[5];
            Bones[8].model = models[5];


        }

        /// <summary>
        /// Relies on matrices built by the latest Update in the same branch; the branch test here
        /// must stay identical to Update's.
        /// </summary>
        public void Draw(Microsoft.Xna.Framework.Matrix view, Microsoft.Xna.Framework.Matrix proj)
        {
            if (player != null)
            {
                Microsoft.Xna.Framework.Matrix vp = view * proj;

                if (player.headIndex < 8 || player.Avatar == null)
                {
                    // Starts at 1 because slot 0, the head, is drawn separately below with its own
                    // texture and mesh.
                    for (int i = 1; i < 9; i++)
                    {
                        GameStateManagement.ScreenManager.colMan.players.DrawModel
                            (GameStateManagement.ScreenManager.colMan.device,
                            vp, Bones[i].matrix, 0, 1.0f, bodyTexture, Bones[i].model,
                            null, player.maskColour, false, 1.0f);
                    }

                    // headIndex must be a valid index into both galdalorTexs and galdalorModels.
                    GameStateManagement.ScreenManager.colMan.players.DrawModel
                        (GameStateManagement.ScreenManager.colMan.device,
                        vp, Bones[0].matrix, 0, 0.5f,
                        GameStateManagement.ScreenManager.colMan.players.galdalorTexs[player.headIndex],
                        GameStateManagement.ScreenManager.colMan.players.galdalorModels[player.headIndex],
                        null, player.maskColour, false, 1.0f);

                    // The balloon appears only when the player has penalties and penalties are
                    // enabled. The hat sits on the head matrix, and the balloon uses
                    // balloonMatrix, which already includes the head.
                    if (player.stats.penaltyCount > 0 && GameStateManagement.ScreenManager.colMan.options.PenaltiesEnabled)
                    {
                        GameStateManagement.ScreenManager.colMan.players.DrawModel
                            (GameStateManagement.ScreenManager.colMan.device,
                            vp, Bones[0].matrix, 0, 1.0f,
                            GameStateManagement.ScreenManager.colMan.players.BalloonTex, GameStateManagement.ScreenManager.colMan.players.BalloonHat,
                           null, Microsoft.Xna.Framework.Graphics.Color.White.ToVector4(), false, 1.0f);

                        GameStateManagement.ScreenManager.colMan.players.DrawModel
                            (GameStateManagement.ScreenManager.colMan.device,
                            vp, balloonMatrix, 0, 1.0f,
                            GameStateManagement.ScreenManager.colMan.players.BalloonTex, GameStateManagement.ScreenManager.colMan.players.Balloon,
                            null, Microsoft.Xna.Framework.Graphics.Color.White.ToVector4(), false, 1.0f);
                    }
                }
                else
                {
                    player.Avatar.View = view;
                    player.Avatar.Projection = proj;
                    // Draws the avatar posed by the animation's current bone transforms and facial
                    // expression.
                    player.Avatar.Draw(avatarAni.BoneTransforms, avatarAni.Expression);
                    // Anchors the balloon to world-space avatar bone 19, which the avatar branch
                    // of Update computes.
                    var balloonBase = PlayerCollection.AvatarBalloonMatrix * bonesWorldSpace[19];
                    if (player.stats.penaltyCount > 0 && GameStateManagement.ScreenManager.colMan.options.PenaltiesEnabled)
                    {
                        GameStateManagement.ScreenManager.colMan.players.DrawModel
                            (GameStateManagement.ScreenManager.colMan.device,
                            vp, balloonBase, 0, 1.0f,
                            GameStateManagement.ScreenManager.colMan.players.BalloonTex, GameStateManagement.ScreenManager.colMan.players.BalloonHat,
                           null, Microsoft.Xna.Framework.Graphics.Color.White.ToVector4(), false, 1.0f);

                        // balloonMatrix is applied first, so its scale and 0.38 lift happen in the
                        // bone's frame.
                        GameStateManagement.ScreenManager.colMan.players.DrawModel
                            (GameStateManagement.ScreenManager.colMan.device,
                            vp, balloonMatrix * balloonBase, 0, 1.0f,
                            GameStateManagement.ScreenManager.colMan.players.BalloonTex, GameStateManagement.ScreenManager.colMan.players.Balloon,
                            null, Microsoft.Xna.Framework.Graphics.Color.White.ToVector4(), false, 1.0f);
                    }
                }

            }
        }

        internal void Update(float deltaTime)
        {
            if (player != null)
            {
                if (player.headIndex < 8 || player.Avatar == null)
                {
                    // Runs first so the offsets and rotations below reflect this frame's input.
                    DoInput(deltaTime);
                    for (int i = 0; i < 9; i++)
                    {
                        Bones[i].matrix = Microsoft.Xna.Framework.Matrix.CreateTranslation(position.X + 0.5f * i, position.Y, position.Z);//Set position
                    }
                    var rotz = Microsoft.Xna.Framework.Matrix.CreateRotationZ(rotation);
                    // Translation comes before the Z rotation, so these parts turn about the world
                    // origin, not about position.
                    Bones[7].matrix = Microsoft.Xna.Framework.Matrix.CreateTranslation(position.X + -0.1f, position.Y, position.Z + 0.1f) * rotz;
                    Bones[8].matrix = Microsoft.Xna.Framework.Matrix.CreateTranslation(position.X + 0.1f, position.Y, position.Z + 0.1f) * rotz;
                    Bones[2].matrix = Microsoft.Xna.Framework.Matrix.CreateTranslation(position.X + crutchOffset.X, position.Y + crutchOffset.Y, position.Z + 0.45f) * rotz;

                    // Stick X tilts the legs about Y and stick Y tilts them about X. The legs hang
                    // 0.1 to either side of the crutch and follow its matrix.
                    var rotLeg = Microsoft.Xna.Framework.Matrix.CreateRotationY(legRotation.X) * Microsoft.Xna.Framework.Matrix.CreateRotationX(-legRotation.Y);
                    Bones[5].matrix = rotLeg * Microsoft.Xna.Framework.Matrix.CreateTranslation(-0.1f, 0, 0) * Bones[2].matrix;
                    Bones[6].matrix = rotLeg * Microsoft.Xna.Framework.Matrix.CreateTranslation(0.1f, 0, 0) * Bones[2].matrix;

                    var rotBody = Microsoft.Xna.Framework.Matrix.CreateRotationY(-bodyRotation.X) * Microsoft.Xna.Framework.Matrix.CreateRotationX(bodyRotation.Y);
                    Bones[1].matrix = rotBody * Bones[2].matrix;
                    // rotBody appears here and again inside the body matrix, so the head tilts
                    // twice as far as the body relative to the crutch.
                    Bones[0].matrix = rotBody * Microsoft.Xna.Framework.Matrix.CreateTranslation(0, 0, 0.3f) * Bones[1].matrix;//Head

                    var headOffset = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, 0, 0.38f));
                    // X widens by 10% per penalty and Z stretches by the penalty count. For
                    // example, 3 penalties gives a scale of (1.3, 1, 3), set 0.38 above the head.
                    // With zero penalties the Z scale is 0, but Draw skips the balloon then.
                    balloonMatrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1 + player.stats.penaltyCount * 0.1f, 1, player.stats.penaltyCount)) * headOffset * Bones[0].matrix;

                    // Each arm sits 0.1 to its side and 0.2 up in the body's frame; the Z
                    // rotations have opposite signs, so the arms swing in mirror image.
                    Bones[3].matrix = Microsoft.Xna.Framework.Matrix.CreateRotationY(-armRotation.X) * Microsoft.Xna.Framework.Matrix.CreateRotationZ(armRotation.Y) * Microsoft.Xna.Framework.Matrix.CreateTranslation(-0.1f, 0, 0.2f) * Bones[1].matrix;//LeftArm
                    Bones[4].matrix = Microsoft.Xna.Framework.Matrix.CreateRotationY(-armRotation.X) * Microsoft.Xna.Framework.Matrix.CreateRotationZ(-armRotation.Y) * Microsoft.Xna.Framework.Matrix.CreateTranslation(0.1f, 0, 0.2f) * Bones[1].matrix;//RightArm
                }
                else
                {
                    Microsoft.Xna.Framework.Matrix headOffset = Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(0, 0, 0.38f));
                    // No head matrix is included here; Draw multiplies in the avatar bone instead.
                    balloonMatrix = Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(1 + player.stats.penaltyCount * 0.1f, 1, player.stats.penaltyCount)) * headOffset;
                    // The true argument loops the animation.
                    avatarAni.Update(System.TimeSpan.FromSeconds(deltaTime), true);
                    // Rotating 90 degrees about X turns the avatar's Y-up axis into this scene's
                    // Z-up axis, and the 180-degree Z turn spins it around. Here position.X is
                    // negated.
                    player.Avatar.World = Microsoft.Xna.Framework.Matrix.CreateRotationX(Microsoft.Xna.Framework.MathHelper.ToRadians(90)) *
                        Microsoft.Xna.Framework.Matrix.CreateRotationZ(Microsoft.Xna.Framework.MathHelper.ToRadians(180)) *
                        Microsoft.Xna.Framework.Matrix.CreateTranslation(-position.X, position.Y, position.Z);
                    // Must follow the World assignment so the bone matrices reflect this frame's
                    // placement.
                    PooMath.BonesToWorldSpace(player.Avatar, avatarAni.BoneTransforms, bonesWorldSpace);
                }

            }
        }
        /// <summary>
        /// Feeds every pose value from the left stick. With no input for more than a second, it
        /// substitutes sin(10t) on X, which gives a swing period of about 0.63 s. It adds cos(10t)
        /// on Y only when LastRacePosition is 0, turning the side-to-side sway into a circle.
        /// </summary>
        private void DoInput(float deltaTime)
        {
            PlayerInput input = player.GetInput(deltaTime);
            if (input.leftStick.X == 0 && input.leftStick.Y == 0)
            {
                delayTimer += deltaTime;
                if (delayTimer > 1.0f)
                {
                    input.leftStick.X = (float)System.Math.Sin(delayTimer * 10);
                    if (player.stats.LastRacePosition == 0)
                        input.leftStick.Y = (float)System.Math.Cos(delayTimer * 10);
                }
            }
            else
                delayTimer = 0;
            // Scale factors per part: crutch 0.1, legs and body 0.25, arms 0.5. Full stick X with
            // effortDelta 1 gives an arm rotation of 0.5 rad, about 29 degrees.
            crutchOffset.X = input.leftStick.X * 0.1f * effortDelta;
            crutchOffset.Y = input.leftStick.Y * 0.1f * effortDelta;

            legRotation.X = input.leftStick.X * 0.25f * effortDelta;
            legRotation.Y = input.leftStick.Y * 0.25f * effortDelta;

            bodyRotation.X = input.leftStick.X * 0.25f * effortDelta;
            bodyRotation.Y = input.leftStick.Y * 0.25f * effortDelta;

            armRotation.X = input.leftStick.X * 0.5f * effortDelta;
            armRotation.Y = input.leftStick.Y * 0.5f * effortDelta;
        }

    }
    /// <summary>
    /// Describes a controller kind by index, display name, and whether a human drives it;
    /// PodiumAwards shows awards only for human kinds.
    /// </summary>
    public class ControlType
    {
        public string Name;
        public bool IsHuman;
        public int Index;

        public ControlType(int index, string name, bool isHuman)
        {
            Index = index;
            Name = name;
            IsHuman = isHuman;
        }
        /// <summary>
        /// Builds a new array on each call, ordered by Index and holding the public instances
        /// themselves, so reference comparison against ControlType.Keys and the others works.
        /// </summary>
        public static ControlType[] List { get { return new ControlType[] { ControlType.Keys, ControlType.XBox, ControlType.NNet, ControlType.StateMachine, ControlType.Ghost }; } }
        static ControlType _keys = new ControlType(0, "Keys", true);
        static ControlType _xBox = new ControlType(1, "XBox", true);
        static ControlType _nNet = new ControlType(2, "NNet", false);
        static ControlType _stateMachine = new ControlType(3, "StateMachine", false);
        static ControlType _ghost = new ControlType(4, "Ghost", false);

        public static ControlType Keys = new ControlType(0, "Keys", true);
        public static ControlType XBox = new ControlType(1, "XBox", true);
        public static ControlType NNet = new ControlType(2, "NNet", false);
        public static ControlType StateMachine = new ControlType(3, "StateMachine", false);
        public static ControlType Ghost = new ControlType(4, "Ghost", false);
    }
}
