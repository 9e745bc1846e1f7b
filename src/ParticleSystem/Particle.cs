using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Linq;

namespace ParticleSystem
{
    /// <summary>
    /// A line segment from the last to the current position, steered by the simulator's flow field
    /// and fading out as it ages.
    /// </summary>
    public class Particle : ICachedInstance
    {
        public Vector3 mPosition = Vector3.Zero;
        public Vector3 mLastPosition = Vector3.Zero;
        public Vector3 mLineFake = Vector3.Zero;
        public Vector3 mDirection = Vector3.Zero;
        public Vector3 mTempDirection = Vector3.Zero;
        public Vector3 mGravity = Vector3.Zero;
        public Color   mColor = Color.White;
        public float   mAge = 0.0f;
        public float   mLifeTime = 0.0f;
        public float   mAlpha = 0.0f;
        public bool    mDestroy = false;
        public VertexPositionColor[] mVertices = new VertexPositionColor[2];

        // correct destination pixel for rendering a 2 pixel line:
        private float mPixelCorrection = 0;
        
        private ParticleSimulator mSimulator = null;
        protected bool mActive = false;

        /// <summary>
        /// Reset does not clear the simulator, so a pooled particle keeps it across Get. It must be
        /// set before the first Update.
        /// </summary>
        public ParticleSimulator Simulator
        {
            set
            {
                mSimulator = value;
                mPixelCorrection = 0;
            }
        }

        public bool Active
        {
            get
            {
                return mActive;
            }

            set
            {
                mActive = value;
            }
        }

        public Particle()
        {
            mSimulator = null;
            Reset();
        }
        /// <summary>
        /// this() runs Reset first, so pos and dir survive here. CachedInstanceManager.Get calls
        /// Reset again and zeroes them.
        /// </summary>
        public Particle(Vector3 pos, Vector3 dir) : this() 
        {
            mPosition = pos;
            mDirection = dir;    
        }

        // Method to reset a per instance data to its initial state
        public void Reset()
        {
            // Associated data
            mDestroy = false;
            mAlpha = 1.0f;
            mAge = 0.0f;
            mLifeTime = 5.0f;
            mPosition = Vector3.Zero;
            mLastPosition = Vector3.Zero;
            mTempDirection = Vector3.Zero;
            mDirection = Vector3.Zero;
            mLineFake = new Vector3(0.01f, 0.01f, 0);
            mGravity = new Vector3(0f, -0.1f, 0f);
            mColor = new Color(1.0f, 0.1f, 0.1f, 1.0f);
        }

        // update per instance data
        public virtual void Update(float msec)
        {
            mLastPosition = mPosition;
            Vector3 flowvector = Vector3.Zero;
            // get the flow vector from the flow field
            bool success = mSimulator.GetFlowVector(mPosition.X, mPosition.Y, out flowvector);
            // no flow vector here means particle lost
            if (!success)
            {
                // The particle is only marked for removal; the rest of the step still runs with
                // whatever flowvector GetFlowVector returned.
                mDestroy = true;
            }

            float flowfieldacceleration = mSimulator.FlowFieldAcceleration;
            // add flow vector to particle direction
            Vector3.Multiply(ref flowvector, flowfieldacceleration * msec, out mTempDirection);
            Vector3.Add(ref mDirection, ref mTempDirection, out mDirection);
            // Keeps motion in the XY plane.
            mDirection.Z = 0f;

            // add direction to particle position
            Vector3.Multiply(ref mDirection, msec, out mTempDirection);
            Vector3.Add(ref mPosition, ref mTempDirection, out mPosition);

            // correct pixel so lines will be single color
            // this is to work around nvidia's hookey algorithm where when
            // a line is rendered that touches an existing pixel anywhere it
            // will add the pixels that touch, eg:
            //
            // line one       |         line 2
            // 0,0, to 0,1    |         0,0 to 1,0
            //
            // 0,0            |          0,0
            //  0,1           |          0,0, 1,0
            //
            // regardless of pixel colors both lines 0,0 pixel will be added
            // which results in 3 different colors of it (if the default SourceBlend mode is set to One the other pixels 0,1 and 1,0 colors will be 'summed').
            // if the default SourceBlend for AlphaBlend is set to SourceAlpha pixels will have correct colors, but this
            // has a visible effect on transparency. the added pixels stay solid, even if they should fade away with the alpha.
            // We could display this somehow accurate by delaying the second line until the pixels faded away,
            // but this is a lot of work for a fade cool effect and you won't notice. so we just correct one pixel to take this flaw out.
            if ( mTempDirection.LengthSquared() != 0 ) 
            { 
                // Normalizing a zero vector gives NaN components, so zero length is skipped.
                Vector3.Normalize(ref mTempDirection, out mTempDirection);
            }
            Vector3.Multiply(ref mTempDirection, mPixelCorrection, out mTempDirection);
            Vector3.Add(ref mLastPosition, ref mTempDirection, out mLastPosition);

            // The base alpha is saved and restored after each fade, so the fade applies to the
            // original alpha instead of compounding every frame.
            byte baseAlpha = mColor.A;
            mVertices[0].Position = mLastPosition;
            mVertices[1].Position = mPosition;
            // The tail uses the age before this step and the head the age after. E.g. lifetime 5,
            // age 2, msec 0.5: tail alpha 0.6 and head 0.5, so a base of 255 becomes 153 and 127.
            mAlpha = 1.0f - (mAge / mLifeTime);
            mColor.A = (byte)(mAlpha * mColor.A);
            mVertices[0].Color = mColor;
            mColor.A = baseAlpha;


            mAge += msec;
            mAlpha = 1.0f - (mAge / mLifeTime);
            if (mAlpha < 0) 
                mAlpha = 0;

            mColor.A = (byte)(mAlpha * mColor.A);
            mVertices[1].Color = mColor;
            mColor.A = baseAlpha;

            // if mAge exceeds mLifeTime destory particle
            if (mAge > mLifeTime)
            {
                // The compare is strict, so at mAge equal to mLifeTime the particle lives one more
                // step with head alpha 0.
                mDestroy = true;
            }
        }
    }
}
