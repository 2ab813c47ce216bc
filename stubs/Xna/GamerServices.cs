// Stands in for XNA 3.1 on this machine: gamer services: one signed-in profile, a dashboard that shows nothing, the trial, plain avatars.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Microsoft.Xna.Framework.GamerServices
{
    using Microsoft.Xna.Framework.Storage;
    public class GamerServicesComponent : GameComponent { public GamerServicesComponent(Game game) : base(game) { } }
    public static class Guide
    {
        public static bool IsTrialMode => throw null;
        public static bool IsVisible => throw null;
        public static void ShowSignIn(int paneCount, bool onlineOnly) => throw null;
        public static void ShowMarketplace(PlayerIndex player) => throw null;
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state) => throw null;
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) => throw null;
    }
    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers => throw null;
        public string Gamertag => throw null;
    }
    public sealed class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex => throw null;
        public GamerPrivileges Privileges => throw null;
        public AvatarDescription Avatar => throw null;
    }
    public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection() : base(null) { }
        public SignedInGamer this[PlayerIndex index] => throw null;
    }
    public sealed class GamerPrivileges { public bool AllowPurchaseContent => throw null; }
    public sealed class AvatarDescription { public static AvatarDescription CreateRandom() => throw null; }
    public struct AvatarExpression { }
    public enum AvatarAnimationPreset { Stand0, Celebrate }
    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;
        public AvatarRenderer(AvatarDescription avatarDescription) { }
        public ReadOnlyCollection<Matrix> BindPose => throw null;
        public ReadOnlyCollection<int> ParentBones => throw null;
        public Matrix World { get => throw null; set => throw null; }
        public Matrix View { get => throw null; set => throw null; }
        public Matrix Projection { get => throw null; set => throw null; }
        public void Draw(IList<Matrix> bones, AvatarExpression expression) => throw null;
        public void Dispose() => throw null;
    }
    public class AvatarAnimation : IDisposable
    {
        public AvatarAnimation(AvatarAnimationPreset animationPreset) { }
        public ReadOnlyCollection<Matrix> BoneTransforms => throw null;
        public AvatarExpression Expression => throw null;
        public void Update(TimeSpan elapsedAnimationTime, bool loop) => throw null;
        public void Dispose() => throw null;
    }
}
