// Stands in for XNA 3.1 on this machine: gamer services: one signed-in profile, a dashboard that shows nothing, the trial, plain avatars.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Microsoft.Xna.Framework.GamerServices
{
    using Microsoft.Xna.Framework.Storage;
    public class GamerServicesComponent : GameComponent { public GamerServicesComponent(Game game) : base(game) { } }
    public static class Guide
    {
        /// <summary>
        /// Trial mode is always on here, while in XNA it follows the title's license.
        /// </summary>
        private static bool isTrialMode = true;
        public static bool IsTrialMode => isTrialMode;
        public static bool IsVisible => false;
        public static void ShowSignIn(int paneCount, bool onlineOnly) { }
        public static void ShowMarketplace(PlayerIndex player) { }
        /// <summary>
        /// Runs the callback at once on the caller's thread and returns a completed result, where
        /// XNA shows the selector and completes later.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new StorageDeviceSelectorResult(state);
            if (callback != null)
                callback(result);
            return result;
        }
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) => new StorageDevice();
        sealed class StorageDeviceSelectorResult : IAsyncResult
        {
            public StorageDeviceSelectorResult(object state) { AsyncState = state; }
            public object AsyncState { get; }
            public System.Threading.WaitHandle AsyncWaitHandle { get; } = new System.Threading.ManualResetEvent(true);
            public bool CompletedSynchronously => true;
            public bool IsCompleted => true;
        }
    }
    public abstract class Gamer
    {
        /// <summary>
        /// One gamer is always signed in here, where XNA's collection holds only the profiles
        /// actually signed in.
        /// </summary>
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection(new[] { new SignedInGamer("Player1", PlayerIndex.One) });
        internal string gamertag;
        public static SignedInGamerCollection SignedInGamers => signedInGamers;
        public string Gamertag => gamertag;
    }
    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex) { this.gamertag = gamertag; PlayerIndex = playerIndex; }
        public PlayerIndex PlayerIndex { get; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public AvatarDescription Avatar { get; } = AvatarDescription.CreateRandom();
    }
    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers) : base(gamers) { }
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }
    public sealed class GamerPrivileges { public bool AllowPurchaseContent => false; }
    public sealed class AvatarDescription { public static AvatarDescription CreateRandom() => new AvatarDescription(); }
    public struct AvatarExpression { }
    public enum AvatarAnimationPreset { Stand0, Celebrate }
    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;
        public AvatarRenderer(AvatarDescription avatarDescription)
        {
            Matrix[] bindPose = new Matrix[BoneCount];
            int[] parentBones = new int[BoneCount];
            // Each bone gets an identity bind pose and bone i-1 as its parent, so bone 0's parent
            // is -1, unlike the real avatar skeleton.
            for (int i = 0; i < BoneCount; i++)
            {
                bindPose[i] = Matrix.Identity;
                parentBones[i] = i - 1;
            }
            BindPose = new ReadOnlyCollection<Matrix>(bindPose);
            ParentBones = new ReadOnlyCollection<int>(parentBones);
        }
        public ReadOnlyCollection<Matrix> BindPose { get; }
        public ReadOnlyCollection<int> ParentBones { get; }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public void Draw(IList<Matrix> bones, AvatarExpression expression) { }
        public void Dispose() { }
    }
    public class AvatarAnimation : IDisposable
    {
        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            Matrix[] boneTransforms = new Matrix[AvatarRenderer.BoneCount];
            for (int i = 0; i < boneTransforms.Length; i++)
                boneTransforms[i] = Matrix.Identity;
            BoneTransforms = new ReadOnlyCollection<Matrix>(boneTransforms);
        }
        public ReadOnlyCollection<Matrix> BoneTransforms { get; }
        public AvatarExpression Expression => default(AvatarExpression);
        public void Update(TimeSpan elapsedAnimationTime, bool loop) { }
        public void Dispose() { }
    }
}
