namespace Aurora
{
    /// <summary>
    /// Represents a tile in a spritesheet. Before you ask, it's not made with anime in mind. But as it's a name, we like pairs, and it
    /// looks cooler!
    /// </summary>
	public class AnimPair
	{
        /// <summary>
        /// Tile position in x direction 
        /// </summary>
		public int TileX;
        /// <summary>
        /// The tile posiion in y direction.
        /// </summary>
		public int TileY;
        /// <summary>
        /// Initializes a new instance of the <see cref="Aurora.AnimPair"/> class.
        /// </summary>
        /// <param name='tileX'>
        /// Tile posiion in x direction.
        /// </param>
        /// <param name='tileY'>
        /// Tile position in y direction.
        /// </param>
		public AnimPair(int tileX, int tileY)
		{
			TileX = tileX;
			TileY = tileY;
		}
	}
}
