// Stands in for the animation player of the XNA Custom Avatar Animation sample, which is not in the
// repository. Here it poses the avatar's 71 bones from the keyframes: for each bone the latest
// keyframe at or before the current time, identity where there is none. The game never advances
// the player, so the current time stays at the start.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class CustomAvatarAnimationPlayer
    {
        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes)
        {
            TimeSpan currentTime = TimeSpan.Zero;
            Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
            TimeSpan[] boneTimes = new TimeSpan[AvatarRenderer.BoneCount];

            for (int i = 0; i < bones.Length; i++)
            {
                bones[i] = Matrix.Identity;
                boneTimes[i] = TimeSpan.MinValue;
            }

            foreach (Keyframe keyframe in keyframes)
            {
                if (keyframe.Time <= currentTime && keyframe.Time >= boneTimes[keyframe.Bone])
                {
                    bones[keyframe.Bone] = keyframe.Transform;
                    boneTimes[keyframe.Bone] = keyframe.Time;
                }
            }

            BoneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }
    }
}
