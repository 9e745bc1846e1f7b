using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aurora
{
    /// <summary>
    /// Extension of the 2D object by using a tilesheet and playing through all the tiles.
    /// </summary>
    public class Animation2D : Object2D
    {
        /// <summary>
        /// The list of animation steps. Important if the tilesheet only has a subset of animation steps and
        /// isn't complete!
        /// </summary>
        private List<AnimPair> mAnimationList;
        /// <summary>
        /// Gets the list of animation steps.
        /// </summary>
        public List<AnimPair> AnimationList
        {
            get { return mAnimationList; }
        }
        private float mMSec;
        /// <summary>
        /// The elapsed animation time.
        /// </summary>
        public new float MSec
        {
            get { return mMSec; }
            set
            {
                mMSec = value;
            }
        }
        private int mCurrentAnimIndex;
        float mAnimSpeed;
	    
        /// <summary>
        /// Initializes a new instance of the <see cref="Aurora.Animation2D"/> class.
        /// </summary>
        /// <param name='width'>
        /// Width.
        /// </param>
        /// <param name='height'>
        /// Height.
        /// </param>
        /// <param name='depth'>
        /// Depth.
        /// </param>
        /// <param name='texture'>
        /// Texture.
        /// </param>
        public Animation2D(float width, float height, float depth, Texture2D texture)
            : base(width, height, depth, texture)
        {
            mAnimationList = new List<AnimPair>();
            mMSec = 0.0f;
            mCurrentAnimIndex = 0;
            mAnimSpeed = 1.0f;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        /// <param name='msec'>
        /// Time since last call.
        /// </param>
        public void Update(float msec)
        {
            // With no steps the object keeps its current tile and the time does not advance.
            int count = mAnimationList.Count;
            if (count == 0)
                return;
            mMSec += msec;
            base.MSec = mMSec;
            // Example: speed 1, time 7.5 and 4 steps give index 7 % 4 = 3; the steps loop forever.
            mCurrentAnimIndex = (int)Math.Floor(mMSec / mAnimSpeed) % count;
            AnimPair pair = mAnimationList[mCurrentAnimIndex];
            ActiveTileX = pair.TileX;
            ActiveTileY = pair.TileY;
            InitBillBoard();
        }
        
        /// <summary>
        /// Draw this instance.
        /// </summary>
        public override void Draw(GraphicsDevice g, BasicEffect eff)
        {
            base.Draw(g, eff);
        }
    }
}
