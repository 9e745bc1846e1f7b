/*
 * Gradient noise on a 256-cell lattice that repeats along every axis. Initialize fills a seeded
 * permutation table and three gradient component tables. Noise1, Noise2 and Noise3 then blend the
 * contributions of the 2, 4 or 8 surrounding lattice points using the smoothstep weight 3t^2-2t^3.
 * Initialize must run before any Noise call, since the constructor leaves the tables zeroed and
 * every result would be 0. The same seed always gives the same noise.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace ParticleSystem {
	public class Perlin {
		
		// precomputed permutation table
		private byte[] mPermutationTable;

		// precomputed gradient tables
		private float[] mGradientX;
		private float[] mGradientY;
		private float[] mGradientZ;
				
		// volume size
		private int mSize = 1024;

		// size mask
		private int mMask = 255;
		
		// create a new Perlin noise class
		public Perlin() {
			 
			// Tables hold 1024 entries, but every lookup is masked to the range 0..255.
			mPermutationTable = new byte[mSize];
			mGradientX = new float[mSize];
			mGradientY = new float[mSize];
			mGradientZ = new float[mSize];
		}
		
		/// <summary>
		/// Fills the identity, then swaps each entry with a random slot in 0..255; the cast to byte
		/// keeps the low eight bits, so entry 300 starts as 44. Keep the order of rnd calls, 1024
		/// swap draws then 3072 gradient draws, or a given seed yields different noise.
		/// </summary>
		public void Initialize(int nSeed) {
			
			int i;
			int j;
			int n;

			Random rnd = new Random(nSeed);

			for(i = 0; i < mSize; i++) {

				mPermutationTable[i] = (byte)i;
			}

			for(i = 0; i < mSize; i++) {

				j = rnd.Next(Int32.MaxValue) & mMask;
				n = mPermutationTable[i];
				mPermutationTable[i] = mPermutationTable[j];
				mPermutationTable[j] = (byte)n;
			}

			for(i = 0; i < mSize; i++) {
				
				// Next(Int32.MaxValue) is below 2^31-1, so dividing by 2^30 and subtracting 1
				// gives a component in [-1, 1).
				mGradientX[i] = rnd.Next(Int32.MaxValue) / 1073741824.0f - 1.0f;
				mGradientY[i] = rnd.Next(Int32.MaxValue) / 1073741824.0f - 1.0f;
				mGradientZ[i] = rnd.Next(Int32.MaxValue) / 1073741824.0f - 1.0f;
			}
		}       

		// 1D noise
		public float Noise1(float x) {

			// Floor keeps negative inputs in the right cell: x = -0.5 gives X0 = -1, which masks
			// to 255. For x = 2.25, u = 0.25, v = -0.75 and the weight is 0.15625, blending
			// 0.25*g[2] toward -0.75*g[3]; at whole numbers the result is 0. Coordinates index the
			// X gradients directly, without the permutation table.
			int X0 = (int)Math.Floor(x);
			int X1 = X0 + 1;

			float u = x - X0;
			float v = u - 1.0f;          

			X0 &= mMask;
			X1 &= mMask;

			float gradient0 = mGradientX[X0] * u;
			float gradient1 = mGradientX[X1] * v;

			// interpoate between gradients
			float t = (3.0f - 2.0f * u) * u * u;

			float result = gradient0 + t * (gradient1 - gradient0);

			return result;
		}
		
		// 2D noise
		public float Noise2(float x, float y) {

			// Corner gradient indices hash X and then Y through the permutation table; + binds
			// tighter than &, so each sum is masked to 0..255 before indexing. Each corner
			// contributes the dot product of its gradient with the offset from that corner.
			int X0 = (int)Math.Floor(x);
			int X1 = X0 + 1;

			float u = x - X0;
			float v = u - 1.0f;

			int Y0 = (int)Math.Floor(y);
			int Y1 = Y0 + 1;

			float w = y - Y0;
			float s = w - 1.0f;

			X0 &= mMask;
			X1 &= mMask;
			Y0 &= mMask;
			Y1 &= mMask;

			// get gradient indices
			int gi0 = mPermutationTable[Y0 + mPermutationTable[X0]	& mMask];
			int gi1 = mPermutationTable[Y0 + mPermutationTable[X1]	& mMask];
			int gi2 = mPermutationTable[Y1 + mPermutationTable[X0]	& mMask];
			int gi3 = mPermutationTable[Y1 + mPermutationTable[X1]	& mMask];

			// compute gradients
			float gu0 = mGradientX[gi0] * u + mGradientY[gi0] * w;
			float gu1 = mGradientX[gi1] * v + mGradientY[gi1] * w;
			float gu2 = mGradientX[gi2] * u + mGradientY[gi2] * s;
			float gu3 = mGradientX[gi3] * v + mGradientY[gi3] * s;

			// interpolate in x-direction
			float h = (3.0f - 2.0f * u) * u * u;
			// a - h*(a-b) is the linear blend from the left corner to the right one, weighted by
			// the smoothed h.
			float a = gu0 - h * (gu0 - gu1);
			float b = gu2 - h * (gu2 - gu3);
			
			// interpolate in y-direction
			float k = (3.0f - 2.0f * w) * w * w;
			float result = a - k * (a - b);

			return result;
		}

		// 3D noise
		public float Noise3(float x, float y, float z) {

			// Same scheme as Noise2, with a third hash level for Z over eight cube corners; the
			// corners are blended along x, then y, then z, each with its own smoothstep weight.
			int X0 = (int)Math.Floor(x);
			int X1 = X0 + 1;
			
			float u = x - X0;
			float v = u - 1.0f;

			int Y0 = (int)Math.Floor(y);
			int Y1 = Y0 + 1;

			float w = y - Y0;
			float s = w - 1.0f;

			int Z0 = (int)Math.Floor(z);
			int Z1 = Z0 + 1;
	
			float h = z - Z0;
			float k = h - 1.0f;

			X0 &= mMask;
			X1 &= mMask;
			Y0 &= mMask;
			Y1 &= mMask;
			Z0 &= mMask;
			Z1 &= mMask;
	
			// get gradient indices
			int gi0 = mPermutationTable[Z0 + mPermutationTable[Y0 + mPermutationTable[X0]	& mMask]	& mMask];
			int gi1 = mPermutationTable[Z0 + mPermutationTable[Y0 + mPermutationTable[X1]	& mMask]	& mMask];
			int gi2 = mPermutationTable[Z0 + mPermutationTable[Y1 + mPermutationTable[X0]	& mMask]	& mMask];
			int gi3 = mPermutationTable[Z0 + mPermutationTable[Y1 + mPermutationTable[X1]	& mMask]	& mMask];

			int gi4 = mPermutationTable[Z1 + mPermutationTable[Y0 + mPermutationTable[X0]	& mMask]	& mMask];
			int gi5 = mPermutationTable[Z1 + mPermutationTable[Y0 + mPermutationTable[X1]	& mMask]	& mMask];
			int gi6 = mPermutationTable[Z1 + mPermutationTable[Y1 + mPermutationTable[X0]	& mMask]	& mMask];
			int gi7 = mPermutationTable[Z1 + mPermutationTable[Y1 + mPermutationTable[X1]	& mMask]	& mMask];

			// compute gradients
			float gu0 = mGradientX[gi0] * u + mGradientY[gi0] * w + mGradientZ[gi0] * h;
			float gu1 = mGradientX[gi1] * v + mGradientY[gi1] * w + mGradientZ[gi1] * h;
			float gu2 = mGradientX[gi2] * u + mGradientY[gi2] * s + mGradientZ[gi2] * h;
			float gu3 = mGradientX[gi3] * v + mGradientY[gi3] * s + mGradientZ[gi3] * h;

			float gu4 = mGradientX[gi4] * u + mGradientY[gi4] * w + mGradientZ[gi4] * k;
			float gu5 = mGradientX[gi5] * v + mGradientY[gi5] * w + mGradientZ[gi5] * k;
			float gu6 = mGradientX[gi6] * u + mGradientY[gi6] * s + mGradientZ[gi6] * k;
			float gu7 = mGradientX[gi7] * v + mGradientY[gi7] * s + mGradientZ[gi7] * k;

			// interpoate in x-direction
			float f = (3.0f - 2.0f * u) * u * u;
			float a = gu0 - f * (gu0 - gu1);
			float b = gu2 - f * (gu2 - gu3);
			float c = gu4 - f * (gu4 - gu5);
			float d = gu6 - f * (gu6 - gu7);

			// interpolate in y-direction
			float g = (3.0f - 2.0f * w) * w * w;
			float e = a - g * (a - b);
			float r = c - g * (c - d);

			// interpolate in z-direction
			float j = (3.0f - 2.0f * h) * h * h;
			float result = e - j * (e - r);

			return result;
		}
	}
}
