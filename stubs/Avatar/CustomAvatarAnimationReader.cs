// Stands in for the content reader of the XNA Custom Avatar Animation sample, which is not in the
// repository. Here it reads the name, the length in ticks and a count of keyframes (bone, time in
// ticks, sixteen matrix floats each); the content stand-in's zero-filled stream gives an empty
// animation.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace CustomAvatarAnimation
{
    public class CustomAvatarAnimationReader : ContentTypeReader<CustomAvatarAnimationData>
    {
        protected override CustomAvatarAnimationData Read(ContentReader input, CustomAvatarAnimationData existingInstance)
        {
            CustomAvatarAnimationData data = new CustomAvatarAnimationData();
            data.Name = input.ReadString();
            data.Length = TimeSpan.FromTicks(input.ReadInt64());
            data.Keyframes = new List<Keyframe>();

            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Keyframe keyframe = new Keyframe();
                keyframe.Bone = input.ReadInt32();
                keyframe.Time = TimeSpan.FromTicks(input.ReadInt64());
                keyframe.Transform = new Matrix
                {
                    M11 = input.ReadSingle(), M12 = input.ReadSingle(), M13 = input.ReadSingle(), M14 = input.ReadSingle(),
                    M21 = input.ReadSingle(), M22 = input.ReadSingle(), M23 = input.ReadSingle(), M24 = input.ReadSingle(),
                    M31 = input.ReadSingle(), M32 = input.ReadSingle(), M33 = input.ReadSingle(), M34 = input.ReadSingle(),
                    M41 = input.ReadSingle(), M42 = input.ReadSingle(), M43 = input.ReadSingle(), M44 = input.ReadSingle()
                };
                data.Keyframes.Add(keyframe);
            }

            return data;
        }
    }
}
