/*
 * Static helpers for a 2D game: degree-based angle maths, colours chosen by angle,
 * point-to-segment distance, DXT1/DXT5 texture decoding, avatar bone placement and
 * rotated-rectangle bounding boxes. Each public DXT decoder walks the compressed blocks row by row
 * and hands each block to a private per-block decoder, which writes pixels packed by PackRGBA
 * straight into the caller's image buffer. The only static state is the colour table read by
 * MixedColourFromAngle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using System.Collections.Generic;

namespace DrasaZo
{
	/// <summary>
	/// Axis-aligned box given by its lower and upper corners, as built by GetBoundingBox.
	/// </summary>
	public struct AABB
	{
		public Vector2 Min;
		public Vector2 Max;

		public AABB(Vector2 min, Vector2 max)
		{
			Min = min;
			Max = max;
		}
	};

	public class PooMath
	{
		/// <summary>
		/// One colour per 45-degree sector, indexed from 0 degrees upward by MixedColourFromAngle.
		/// </summary>
		public static Color[] mixedColours = new Color[8] {
			new Color(214,0,0),
			new Color(255,128,0),
			new Color(255,216,0),
			new Color(88,197,0),
			new Color(0,202,220),
			new Color(2,115,255),
			new Color(169,79,254),
			new Color(255,61,216),
		};
		/// <summary>
		/// The result is not normalised. For example, origin (0,0) and target (1,1) give atan(1/-1)
		/// = -45, while target (1,-1) gives 45, which becomes -135 because origin.Y &gt;= target.Y.
		/// </summary>
		public static float FindAngle(Vector2 origin, Vector2 target)
		{
			float angle = MathHelper.ToDegrees((float)Math.Atan((target.X - origin.X) / (origin.Y - target.Y)));
			if (origin.Y >= target.Y) angle -= 180;
			return angle;
		}
		/// <summary>
		/// Returns the angle to targ, shifted by 360 when needed so it lies within 180 degrees of
		/// currentRot. For example, currentRot 350 and a target angle of 10 give 370, so the caller
		/// can turn the short way.
		/// </summary>
		public static float AngleTo(float currentRot, Vector2 pos, Vector2 targ)
		{
			float angle = -MathHelper.ToDegrees((float)Math.Atan((pos.X - targ.X) / (pos.Y - targ.Y))) - 180;
			if (targ.Y >= pos.Y) angle -= 180;
			angle = NormaliseAngle(angle);
			if (Math.Abs(currentRot - angle) > 180)
			{
				if (currentRot < angle) angle -= 360;
				else angle += 360;
			}
			return angle;
		}
		public static float Vector2Angle(Vector2 vector)
		{
			// Nudging Y away from zero avoids a division by zero, so a horizontal vector comes out
			// near 90 or 270.
			if (vector.Y == 0) vector.Y = 0.0001f;
			float angle = -MathHelper.ToDegrees((float)Math.Atan((vector.X) / vector.Y));
			if (vector.Y < 0) angle -= 180;
			while (angle > 360) angle -= 360;
			while (angle < 0) angle += 360;
			return angle;
		}
		/// <summary>
		/// Wraps into the range 0 to 360 with both ends kept, so 360 stays 360. The loops run once
		/// per full turn.
		/// </summary>
		public static float NormaliseAngle(float angle)
		{
			while (angle < 0) angle += 360;
			while (angle > 360) angle -= 360;
			return angle;
		}

		/// <summary>
		/// Hue wheel with six 60-degree sections, each ramping one channel. For 90 degrees, 1.5
		/// gives section 1 with remainder 0.5, so the colour is (0.5, 1, 0). At 360 the section is
		/// 6, which falls through to red, the same as 0.
		/// </summary>
		public static Color ColourFromAngle(float angle)
		{
			angle = NormaliseAngle(angle) / 60;
			int section = (int)angle;
			float remainder = angle - section;
			float off = 0;
			float falling = 1 - remainder;
			// This equals remainder.
			float rising = 1 - (1 - remainder);
			switch (section)
			{
				case 0: return new Color(new Vector3(1, rising, off));
				case 1: return new Color(new Vector3(falling, 1, off));
				case 2: return new Color(new Vector3(off, 1, rising));
				case 3: return new Color(new Vector3(off, falling, 1));
				case 4: return new Color(new Vector3(rising, off, 1));
				case 5: return new Color(new Vector3(1, off, falling));
			}
			return Color.Red;
		}

		public static Color MixedColourFromAngle(float angle)
		{
			angle = NormaliseAngle(angle);
			// The modulo maps 360, which is section 8, back to section 0.
			int section = (int)(angle / 45) % 8;
			return mixedColours[section];
		}

		/// <summary>
		/// The projection is clamped to the segment's ends. For example, with anchor (0,0,0), end
		/// (10,0,0) and point (5,3,0), t is 5 and the distance is 3. With point (-2,0,0), t is -2,
		/// so the result is the distance to the anchor, 2.
		/// </summary>
		public static float DistanceFromPointToLineSegment(Vector3 point, Vector3 anchor, Vector3 end)
		{

			Vector3 V = end - anchor;
			float l = V.Length();

			// Handle case where the line segment is actually just a single point (i.e. A == B):
			if (l == 0) return (point - anchor).Length();
			V.Normalize();

			// The so-called 'project scalar' of (p-A) on v (= N.(p-A)):
			float t = Vector3.Dot(point - anchor, V);

			// handle special cases
			if (t < 0) return (point - anchor).Length();
			if (t > l) return (point - end).Length();

			//Use scalar projection
			return ((point - (anchor + (V * t)))).Length();
		}

		/// <summary>
		/// Red goes in the top byte and alpha in the lowest.
		/// </summary>
		static private uint PackRGBA(byte r, byte g, byte b, byte a)
		{
			return (uint)r << 24 | (uint)g << 16 | (uint)b << 8 | (uint)a;
		}

		/// <summary>
		/// An 8-byte block holds two little-endian RGB565 endpoints, then 32 bits of 2-bit indices,
		/// one per pixel in row-major order starting from the lowest bits.
		/// </summary>
		static unsafe private void DecompressBlockDXT1(uint x, uint y, uint width, byte* blockStorage, uint* image)
		{
			// get the two reference colours
			ushort color0 = (ushort)(*blockStorage + (*(blockStorage + 1) << 8));
			ushort color1 = (ushort)(*(blockStorage + 2) + (*(blockStorage + 3) << 8));
			// Expands 5 bits to 8 with rounding. For example, 31 gives 7921, then (247 + 7921) /
			// 32 = 255, and 0 gives 0. Green uses 6 bits with 64 in place of 32.
			uint channel = (uint)((color0 >> 11) * 255 + 16);
			byte r0 = (byte)((channel/32+channel)/32);
			channel = (uint)(((color0 & 0x07E0) >> 5) * 255 + 32);
			byte g0 = (byte)((channel/64+channel)/64);
			channel = (uint)((color0 & 0x001F) * 255 + 16);
			byte b0 = (byte)((channel/32+channel)/32);
			channel = (uint)((color1 >> 11) * 255 + 16);
			byte r1 = (byte)((channel/32+channel)/32);
			channel = (uint)(((color1 & 0x07E0) >> 5) * 255 + 32);
			byte g1 = (byte)((channel/64+channel)/64);
			channel = (uint)((color1 & 0x001F) * 255 + 16);
			byte b1 = (byte)((channel/32+channel)/32);

			uint code = (uint)(((*(blockStorage + 4)) | (*(blockStorage + 5) << 8) | (*(blockStorage + 6) << 16) | (*(blockStorage + 7) << 24)));

			for (int j = 0; j < 4; j++)
				for (int i = 0; i < 4; i++)
				{
					uint finalColor = 0;
					byte positionCode = (byte)((code >> 2 * (4 * j + i)) & 0x03);

					// The packed endpoints are compared as numbers: a higher color0 selects four
					// colours blended in thirds, and otherwise the block uses three colours plus
					// black for code 3.
					if (color0 > color1)
					{
						switch (positionCode)
						{
							case 0:
								finalColor = PackRGBA(r0, g0, b0, 255);
								break;
							case 1:
								finalColor = PackRGBA(r1, g1, b1, 255);
								break;
							case 2:
								finalColor = PackRGBA((byte)((2 * r0 + r1) / 3), (byte)((2 * g0 + g1) / 3), (byte)((2 * b0 + b1) / 3), 255);
								break;
							case 3:
								finalColor = PackRGBA((byte)((r0 + 2 * r1) / 3), (byte)((g0 + 2 * g1) / 3), (byte)((b0 + 2 * b1) / 3), 255);
								break;
						}
					}
					else
					{
						switch (positionCode)
						{
							case 0:
								finalColor = PackRGBA(r0, g0, b0, 255);
								break;
							case 1:
								finalColor = PackRGBA(r1, g1, b1, 255);
								break;
							case 2:
								finalColor = PackRGBA((byte)((r0 + r1) / 2), (byte)((g0 + g1) / 2), (byte)((b0 + b1) / 2), 255);
								break;
							case 3:
								finalColor = PackRGBA(0, 0, 0, 255);
								break;
						}
					}

					if (x + i < width)
						*(image + ((y + j) * width + (x + i))) = finalColor;
				}
		}

		/// <summary>
		/// Blocks are read row by row at 8 bytes each. width/4 and height/4 truncate, so trailing
		/// partial blocks are skipped; for example, 64x32 reads 16x8 blocks, 1024 bytes. image must
		/// hold width*height values.
		/// </summary>
		static unsafe public void BlockDecompressImageDXT1(uint width, uint height, byte* blockStorage, uint* image)
		{
			uint blockCountX = width / 4;
			uint blockCountY = height / 4;

			for (uint j = 0; j < blockCountY; j++)
			{
				for (uint i = 0; i < blockCountX; i++)
					DecompressBlockDXT1(i * 4, j * 4, width, blockStorage + i * 8, image);
				// Moves the source to the next row of blocks, since the inner loop only offsets
				// it.
				blockStorage += blockCountX * 8;
			}
		}

		/// <summary>
		/// A 16-byte block holds two alpha endpoints, 48 bits of 3-bit alpha indices in bytes 2 to
		/// 7, and then a DXT1-style colour block in bytes 8 to 15.
		/// </summary>
		static unsafe private void DecompressBlockDXT5(uint x, uint y, uint width, byte* blockStorage, uint* image)
		{
			byte alpha0 = *(blockStorage);
			byte alpha1 = *(blockStorage + 1);

			byte* bitmapData = blockStorage + 2;
			// alphaCode2 holds the first 16 index bits and alphaCode1 the remaining 32.
			uint alphaCode1 = (uint)(*(bitmapData+2) | (*(bitmapData + 3) << 8) | (*(bitmapData + 4) << 16) | (*(bitmapData + 5) << 24));
			ushort alphaCode2 = (ushort)(*bitmapData | (*(bitmapData + 1) << 8));

			ushort color0 = (ushort)(*(blockStorage + 8) + (*(blockStorage + 9) << 8));
			ushort color1 = (ushort)(*(blockStorage + 10) + (*(blockStorage + 11) << 8));

			uint temp;

			temp = (uint)(color0 >> 11) * 255 + 16;
			byte r0 = (byte)((temp / 32 + temp) / 32);
			temp = (uint)((color0 & 0x07E0) >> 5) * 255 + 32;
			byte g0 = (byte)((temp/64 + temp)/64); 
			temp = (uint)(color0 & 0x001F) * 255 + 16;
			byte b0 = (byte)((temp/32 + temp)/32);

			temp = (uint)(color1 >> 11) * 255 + 16;
			byte r1 = (byte)((temp / 32 + temp) / 32);
			temp = (uint)((color1 & 0x07E0) >> 5) * 255 + 32;
			byte g1 = (byte)((temp / 64 + temp) / 64);
			temp = (uint)(color1 & 0x001F) * 255 + 16;
			byte b1 = (byte)((temp / 32 + temp) / 32);

			uint code = (uint)(*(blockStorage + 12) | (*(blockStorage + 13) << 8) | (*(blockStorage + 14) << 16) | (*(blockStorage + 15) << 24));

			for (int j = 0; j < 4; j++)
				for (int i = 0; i < 4; i++)
				{
					// This is the index's bit offset. Offset 15, for pixel 5, straddles both
					// words: bit 15 of alphaCode2 plus two low bits of alphaCode1 shifted up by
					// one. Offsets of 18 and above read alphaCode1 at offset minus 16.
					int alphaCodeIndex = 3 * (4 * j + i);
					int alphaCode;

					if (alphaCodeIndex <= 12)
					{
						alphaCode = (alphaCode2 >> alphaCodeIndex) & 0x07;
					}
					else if (alphaCodeIndex == 15)
					{
						alphaCode = (int)((alphaCode2 >> 15) | ((alphaCode1 << 1) & 0x06));
					}
					else 
					{
						alphaCode = (int)((alphaCode1 >> (alphaCodeIndex - 16)) & 0x07);
					}
					
					byte finalAlpha;

					if (alphaCode == 0)
					{
						finalAlpha = alpha0;
					}
					else if (alphaCode == 1)
					{
						finalAlpha = alpha1;
					}
					else
					{
						// Eight levels are blended in sevenths; otherwise six levels are blended
						// in fifths, plus 0 and 255. For example, with alpha0 255, alpha1 0 and
						// code 2, the alpha is 6*255/7 = 218.
						if (alpha0 > alpha1)
						{
							finalAlpha = (byte)(((8 - alphaCode) * alpha0 + (alphaCode - 1) * alpha1) / 7);
						}
						else
						{
							if (alphaCode == 6)
								finalAlpha = 0;
							else if (alphaCode == 7)
								finalAlpha = 255;
							else
								finalAlpha = (byte)(((6 - alphaCode) * alpha0 + (alphaCode - 1) * alpha1) / 5);
						}
					}
					
					byte colorCode = (byte)((code >> 2*(4*j+i)) & 0x03);

					uint finalColor = 0;
					// Colour always uses four-colour blending, whatever the endpoint order.
					switch (colorCode)
					{
						case 0:
							finalColor = PackRGBA(r0, g0, b0, finalAlpha);
							break;
						case 1:
							finalColor = PackRGBA(r1, g1, b1, finalAlpha);
							break;
						case 2:
							finalColor = PackRGBA((byte)((2 * r0 + r1) / 3), (byte)((2 * g0 + g1) / 3), (byte)((2 * b0 + b1) / 3), finalAlpha);
							break;
						case 3:
							finalColor = PackRGBA((byte)((r0 + 2 * r1) / 3), (byte)((g0 + 2 * g1) / 3), (byte)((b0 + 2 * b1) / 3), finalAlpha);
							break;
					}

					if ((x + i) < width) *(image + ((y + j) * width + (x + i))) = finalColor;
				}
		}

		/// <summary>
		/// Same walk as the DXT1 decoder, with 16-byte blocks.
		/// </summary>
		static unsafe public void BlockDecompressImageDXT5(uint width, uint height, byte* blockStorage, uint* image)
		{
			uint blockCountX = width / 4;
			uint blockCountY = height / 4;

			for (uint j = 0; j < blockCountY; j++)
			{
				for (uint i = 0; i < blockCountX; i++) 
					DecompressBlockDXT5(i * 4, j * 4, width, blockStorage + i * 16, image);
				blockStorage += blockCountX * 16;
			}
		} 

		/// <summary>
		/// Writes each bone's world matrix into boneToUpdate, which needs BoneCount entries. A bone
		/// reads its parent's entry from boneToUpdate, so that entry holds this call's result only
		/// when the parent has a lower index. A parent index of -1 uses renderer.World.
		/// </summary>
		public static void BonesToWorldSpace(AvatarRenderer renderer, IList<Matrix> animationBones, List<Matrix> boneToUpdate)
		{
			// Copy convienient properties into strongly typed variables.
			IList<Matrix> BindPose = renderer.BindPose;
			IList<int> ParentBones = renderer.ParentBones;

			for (int boneIndex = 0; boneIndex < AvatarRenderer.BoneCount; ++boneIndex)
			{
				// The base transform of the bone, as placed by the animation is relative to the bones parent bone
				// so we need to store the parent transform in order to properly place thie bone
				Matrix parentTransform = (ParentBones[boneIndex] != -1) ? boneToUpdate[ParentBones[boneIndex]] : renderer.World;

				// Bones are relative to the Bind Pose so multiply by it first. Then transform bone into worldspace
				boneToUpdate[boneIndex] = Matrix.Multiply(
					Matrix.Multiply(animationBones[boneIndex], BindPose[boneIndex]), parentTransform);
			}
		}

		/// <summary>
		/// Computes the half-extents of a sizeX by sizeY rectangle rotated by rotZ degrees about
		/// (x,y). For example, 4x2 at 90 degrees gives half-extents 1 and 2; at 45 degrees both are
		/// about 2.12.
		/// </summary>
		public static AABB GetBoundingBox(ModelObject obj)
		{
			float absSin = (float)Math.Abs(Math.Sin(MathHelper.ToRadians(obj.rotZ)));
			float absCos = (float)Math.Abs(Math.Cos(MathHelper.ToRadians(obj.rotZ)));
			float hw = obj.sizeX/2;
			float hh = obj.sizeY/2;
			float newhw = hw*absCos+hh*absSin;
			float newhh = hw*absSin+hh*absCos;
			Vector2 min = new Vector2(obj.x-newhw, obj.y-newhh);
			Vector2 max = new Vector2(obj.x+newhw, obj.y+newhh);
			return new AABB(min, max);
		}

	}
}
