/*
 * Draws a menu button as three textured quads stacked at one position. Only the first quad takes
 * the Color tint; the other two are white and show the next two texture tiles to the right.
 * InitBillBoard must run after Color changes, because it is what copies the tint and the
 * base-class texture and size values into the vertex array that Draw renders. Draw works out an
 * optional time-based fade, draws the quads and then restores the effect's world matrix and alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aurora {
    public class ColorButton2D : MenuButton2D {
        private Color mColor;

        /// <summary>
        /// Setting the tint does not change what is drawn until InitBillBoard rebuilds the
        /// vertices; ColorSelectScreen always calls it right after assigning Color.
        /// </summary>
        public Color Color {
            get { return mColor; }
            set { mColor = value; }
        }

        /// <summary>
        /// Holds three quads of four vertices. Vertices 0–3 use the tint and the start tile, while
        /// 4–7 and 8–11 are white and sample the tiles offset by one and two mDX steps. All three
        /// quads share the same corner positions.
        /// </summary>
        protected VertexPositionColorTexture[] mVPC2 = new VertexPositionColorTexture[12];

        public ColorButton2D(float width, float height, float depth, Texture2D texture) : base(width, height, depth, texture) {
            // White is the default tint, so it leaves the texture's own colors unchanged until a
            // tint is set.
            mColor = Color.White;
        }

        public override void Draw(GraphicsDevice g, BasicEffect eff) {
            // The quads are built around the origin and moved here by a translation to Position.
            // The caller's world matrix is saved first and restored at the end, so other objects
            // drawn with the same effect are not shifted.
            Matrix oldWorld = eff.World;
            eff.World = Matrix.CreateTranslation(Position.X, Position.Y, Position.Z);
            eff.Texture = mBillboardTexture;
            eff.TextureEnabled = true;

            float visibleAlpha = Alpha;

            // With fading on, the button is invisible outside the open interval (Start, End) and
            // fully visible inside it, except within FadeTime of either edge, where alpha ramps
            // linearly. For example, with Start=0, End=1000, FadeTime=200 and MSec=900, alpha is
            // (1000-900)/200 = 0.5.
            if (EnableFade) {
                visibleAlpha = 0;
                if (MSec > Start && MSec < End) {
                    visibleAlpha = 1;
                    if (MSec > End - FadeTime && MSec < End) {
                        visibleAlpha = (End - MSec) / FadeTime;
                    }
                    // The fade-in check runs after the fade-out check, so it wins when the window
                    // is shorter than twice FadeTime and the two ramps overlap.
                    if (MSec > Start && MSec < Start + FadeTime) {
                        visibleAlpha = (MSec - Start) / FadeTime;
                    }
                }
            }

            eff.Alpha = visibleAlpha;
            eff.CurrentTechnique.Passes[0].Apply();

            // Each call draws one quad: a two-triangle strip from four vertices starting at the
            // given offset. The white quad at 4 is drawn first, the tinted quad at 0 next and the
            // quad at 8 last, so later quads are layered over earlier ones.
            g.DrawUserPrimitives(PrimitiveType.TriangleStrip, mVPC2, 4, 2);
            g.DrawUserPrimitives(PrimitiveType.TriangleStrip, mVPC2, 0, 2);
            g.DrawUserPrimitives(PrimitiveType.TriangleStrip, mVPC2, 8, 2);

            // Resets the effect alpha so that objects drawn after this one are not faded by it.
            eff.Alpha = 1;
            eff.World = oldWorld;
        }

        public override void InitBillBoard() {
            // Corners run top-left, top-right, bottom-left, bottom-right, which is the order the
            // triangle strip needs to form a rectangle.
            mVPC2[0].Color = mColor;
            mVPC2[0].TextureCoordinate.X = mStartTexX;
            mVPC2[0].TextureCoordinate.Y = mStartTexY;

            mVPC2[1].Color = mColor;
            mVPC2[1].TextureCoordinate.X = mStartTexX + mDX;
            mVPC2[1].TextureCoordinate.Y = mStartTexY;

            mVPC2[2].Color = mColor;
            mVPC2[2].TextureCoordinate.X = mStartTexX;
            mVPC2[2].TextureCoordinate.Y = mStartTexY + mDY;

            mVPC2[3].Color = mColor;
            mVPC2[3].TextureCoordinate.X = mStartTexX + mDX;
            mVPC2[3].TextureCoordinate.Y = mStartTexY + mDY;


            // X runs from -Width to Width and Y from -Height to Height, so the quad's full size is
            // twice Width by twice Height, centered on the origin.
            mVPC2[0].Position.X = -Width;
            mVPC2[0].Position.Y = Height;
            mVPC2[0].Position.Z = Depth;

            mVPC2[1].Position.X = Width;
            mVPC2[1].Position.Y = Height;
            mVPC2[1].Position.Z = Depth;

            mVPC2[2].Position.X = -Width;
            mVPC2[2].Position.Y = -Height;
            mVPC2[2].Position.Z = Depth;

            mVPC2[3].Position.X = Width;
            mVPC2[3].Position.Y = -Height;
            mVPC2[3].Position.Z = Depth;

            // The box spans from the bottom-left corner to the top-right corner and gets a fixed Z
            // range of -1 to +1, so it does not depend on Depth.
            mBoundingBox = new BoundingBox(new Vector3(mVPC2[2].Position.X, mVPC2[2].Position.Y, -1), 
                                           new Vector3(mVPC2[1].Position.X, mVPC2[1].Position.Y, +1));

            mVPC2[4].Color = Color.White;
            mVPC2[4].TextureCoordinate.X = mStartTexX + mDX;
            mVPC2[4].TextureCoordinate.Y = mStartTexY;

            mVPC2[5].Color = Color.White;
            mVPC2[5].TextureCoordinate.X = mStartTexX + mDX + mDX;
            mVPC2[5].TextureCoordinate.Y = mStartTexY;

            mVPC2[6].Color = Color.White;
            mVPC2[6].TextureCoordinate.X = mStartTexX + mDX;
            mVPC2[6].TextureCoordinate.Y = mStartTexY + mDY;

            mVPC2[7].Color = Color.White;
            mVPC2[7].TextureCoordinate.X = mStartTexX + mDX + mDX;
            mVPC2[7].TextureCoordinate.Y = mStartTexY + mDY;

            // The overlay quads reuse the first quad's corners, so they must be set after
            // positions 0–3 are filled in.
            mVPC2[4].Position = mVPC2[0].Position;
            mVPC2[5].Position = mVPC2[1].Position;
            mVPC2[6].Position = mVPC2[2].Position;
            mVPC2[7].Position = mVPC2[3].Position;


            mVPC2[8].Color = Color.White;
            mVPC2[8].TextureCoordinate.X = mStartTexX + mDX + mDX;
            mVPC2[8].TextureCoordinate.Y = mStartTexY;

            mVPC2[9].Color = Color.White;
            mVPC2[9].TextureCoordinate.X = mStartTexX + mDX + mDX + mDX;
            mVPC2[9].TextureCoordinate.Y = mStartTexY;

            mVPC2[10].Color = Color.White;
            mVPC2[10].TextureCoordinate.X = mStartTexX + mDX + mDX;
            mVPC2[10].TextureCoordinate.Y = mStartTexY + mDY;

            mVPC2[11].Color = Color.White;
            mVPC2[11].TextureCoordinate.X = mStartTexX + mDX + mDX + mDX;
            mVPC2[11].TextureCoordinate.Y = mStartTexY + mDY;

            mVPC2[8].Position = mVPC2[0].Position;
            mVPC2[9].Position = mVPC2[1].Position;
            mVPC2[10].Position = mVPC2[2].Position;
            mVPC2[11].Position = mVPC2[3].Position;
        }

    }
}
