// Stands in for the animation data and keyframe types of the XNA Custom Avatar Animation sample,
// which is not in the repository. Here they only hold what the content reader gives them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CustomAvatarAnimation
{
    public struct Keyframe
    {
        public int Bone;
        public TimeSpan Time;
        public Matrix Transform;
    }

    public class CustomAvatarAnimationData
    {
        public string Name;
        public TimeSpan Length;
        public List<Keyframe> Keyframes;
    }
}
