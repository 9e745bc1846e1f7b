using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aurora
{
    /// <summary>
    /// A 2D object. Used for GUI and sprites.
    /// </summary>
    public class Object2D
    {
        /// <summary>
        /// Four corners drawn as a triangle strip: top left, top right, bottom left, bottom right.
        /// </summary>
        protected VertexPositionColorTexture[] mVPC = new VertexPositionColorTexture[4];
        protected Texture2D mBillboardTexture;
        protected float mStartTexX;
        protected float mStartTexY;
        protected float mDX;
        protected float mDY;
        protected int mTilesX;
        public Vector3 Position;
        
        public Vector3 Direction;
        ///<summary> Width of this object</summary>
        public float Width;
        ///<summary> Height of this object</summary>
        public float Height;
        ///<summary> Depth of this object</summary>
        public float Depth;
        ///<summary> Alpha value of this object</summary>
        public float Alpha;
        ///<summary> Bounding box used for hit testing. </summary>
        protected BoundingBox mBoundingBox;
        /// <summary>
        /// The tiles in X. Better not to change that value at run-time!
        /// </summary>
        public int TilesX
        {
            get { return mTilesX; }
            // Tile count must be positive; zero makes the tile width infinite.
            set
            {
                mTilesX = value;
                // Example: 4 tiles give a tile width of 0.25 in texture space, so tile 3 starts at
                // 0.75.
                mDX = 1.0f / mTilesX;
                mStartTexX = mDX * mActiveTileX;
                InitBillBoard();
            }
        }
        private int mTilesY;
        /// <summary>
        /// The tiles in Y . Better not to change that value at run-time!
        /// </summary>
        public int TilesY
        {
            get { return mTilesY; }
            set
            {
                mTilesY = value;
                mDY = 1.0f / mTilesY;
                mStartTexY = mDY * mActiveTileY;
                InitBillBoard();
            }
        }
        private int mActiveTileX;
        /// <summary>
        /// The tile index in X.
        /// </summary>
        public int ActiveTileX
        {
            get { return mActiveTileX; }
            set
            {
                mActiveTileX = value;
                mStartTexX = mDX * mActiveTileX;
                InitBillBoard();
            }
        }
        private int mActiveTileY;
        /// <summary>
        /// The tile index in Y 
        /// </summary>
        public int ActiveTileY
        {
            get { return mActiveTileY; }
            set
            {
                mActiveTileY = value;
                mStartTexY = mDY * mActiveTileY;
                InitBillBoard();
            }
        }
        /// <summary>
        /// The msec, used for fading only.
        /// </summary>
        public float MSec;
        /// <summary>
        /// The start time of the effect.
        /// </summary>
        public float Start;
        /// <summary>
        /// The end time of the effect.
        /// </summary>
        public float End;
        /// <summary>
        /// The fade time.
        /// </summary>
        public float FadeTime;
        /// <summary>
        /// Whether to enable fade in and fade out effect. Note that you have to set the Start and End parameters manually then.
        /// </summary>
        /// <value><c>true</c> if enable fade; otherwise, <c>false</c>.</value>
        public bool EnableFade;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Aurora.Object2D"/> class.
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
        public Object2D(float width, float height, float depth, Texture2D texture)
        {
            Width = width;
            Height = height;
            Depth = depth;
            Alpha = 1.0f;
            FadeTime = 2.0f;
            EnableFade = false;
            MSec = 0.0f;
            // The tile counts are set before the active tiles so the tile size is known when start
            // coordinates are computed.
            TilesX = 1;
            TilesY = 1;
            mStartTexX = 0.0f;
            mStartTexY = 0.0f;
            ActiveTileX = 0;
            ActiveTileY = 0;
            InitBillBoard();

            Position = Vector3.Zero;
            Direction = Vector3.Zero;
            // Set last; InitBillBoard does not use the texture.
            mBillboardTexture = texture;
        }

        /// <summary>
        /// Draw this instance.
        /// </summary>
        public virtual void Draw(GraphicsDevice g, BasicEffect eff)
        {
            Matrix oldWorld = eff.World;
            float oldAlpha = eff.Alpha;
            // Position is applied as a translation; the vertices stay centred on the origin.
            eff.World = Matrix.CreateTranslation(Position.X, Position.Y, Position.Z);
            eff.Texture = mBillboardTexture;
            eff.TextureEnabled = true;
            float alpha = Alpha;
            if (EnableFade)
            {
                alpha = 0.0f;

                // Outside Start to End the object is fully transparent when fading is on, and the
                // Alpha field is ignored.
                if (MSec > Start && MSec < End)
                {
                    alpha = 1.0f;

                    // Example: Start 0, End 10, FadeTime 2 gives alpha 0.5 at MSec 1 and at MSec
                    // 9; the fade-in check runs second and wins where the two ranges overlap.
                    if (MSec > End - FadeTime && MSec < End)
                        alpha = (End - MSec) / FadeTime;
                    if (MSec > Start && MSec < Start + FadeTime)
                        alpha= (MSec - Start) / FadeTime;
                }
            }
            eff.Alpha = alpha;
            eff.CurrentTechnique.Passes[0].Apply();
           
            g.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleStrip, mVPC, 0, 2);
            // Alpha and World are restored so later draws with the same effect are not affected.
            eff.Alpha = oldAlpha;
            eff.World = oldWorld;
        }


        /// <summary>
        /// Initializes the billboard.
        /// </summary>
        public virtual void InitBillBoard()
        {

            mVPC[0].Color = Color.White;
            mVPC[0].TextureCoordinate.X = mStartTexX;
            mVPC[0].TextureCoordinate.Y = mStartTexY;
            mVPC[1].Color = Color.White;
            mVPC[1].TextureCoordinate.X = mStartTexX + mDX;
            mVPC[1].TextureCoordinate.Y = mStartTexY;
            mVPC[2].Color = Color.White;
            mVPC[2].TextureCoordinate.X = mStartTexX;
            mVPC[2].TextureCoordinate.Y = mStartTexY + mDY;
            mVPC[3].Color = Color.White;
            mVPC[3].TextureCoordinate.X = mStartTexX + mDX;
            mVPC[3].TextureCoordinate.Y = mStartTexY + mDY;

            // Width and Height are half extents: the quad spans -Width to Width and -Height to
            // Height around Position.
            mVPC[0].Position.X = -Width;
            mVPC[0].Position.Y = Height;
            mVPC[0].Position.Z = Depth;
            mVPC[1].Position.X = Width;
            mVPC[1].Position.Y = Height;
            mVPC[1].Position.Z = Depth;
            mVPC[2].Position.X = -Width;
            mVPC[2].Position.Y = -Height;
            mVPC[2].Position.Z = Depth;
            mVPC[3].Position.X = Width;
            mVPC[3].Position.Y = -Height;
            mVPC[3].Position.Z = Depth;
            // Box built from the bottom left and top right corners, with depth -1 to 1 so the Z of
            // a test point hardly matters.
            mBoundingBox = new BoundingBox(new Vector3(mVPC[2].Position.X, mVPC[2].Position.Y, -1.0f), new Vector3(mVPC[1].Position.X, mVPC[1].Position.Y, 1.0f));

        }

        /// <summary>
        /// Determine whether this instance has a point in 2D space, assuming width and height, but ignoring depth.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance contains point; otherwise, <c>false</c>.
        /// </returns>
        /// <param name='pos'>
        /// Position.
        /// </param>
        public bool ContainsPoint(Vector3 pos)
        {

            // Points exactly on the edge count as outside, since only full containment is
            // accepted.
            return mBoundingBox.Contains(pos - Position) == ContainmentType.Contains;
        }
    }
}
