namespace Talnetec.Effects
{
	/// <summary>
	/// Model that bolmp draws: a placeholder ball, an octahedron of radius 30. Face indices are
	/// 1-based into vertices and normals (facesv) and into texcoords (facest).
	/// </summary>
	public static class bolMpData
	{
		public static double[,] vertices = new double[,] {
			{30,0,0}, {-30,0,0}, {0,30,0}, {0,-30,0}, {0,0,30}, {0,0,-30}
		};
		public static double[,] normals = new double[,] {
			{1,0,0}, {-1,0,0}, {0,1,0}, {0,-1,0}, {0,0,1}, {0,0,-1}
		};
		public static double[,] texcoords = new double[,] {
			{1,0.5}, {0,0.5}, {0.5,1}, {0.5,0}, {0.5,0.5}, {0.5,0.5}
		};
		public static int[,] facesv = new int[,] {
			{1,3,5}, {3,2,5}, {2,4,5}, {4,1,5}, {3,1,6}, {2,3,6}, {4,2,6}, {1,4,6}
		};
		public static int[,] facest = facesv;
	}
}
