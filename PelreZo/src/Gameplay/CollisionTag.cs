namespace PelreZo.Gameplay
{
    /// <summary>
    /// Values for collision tags used for setting behaviours of objects within the world
    /// </summary>
    public class CollisionTag
    {
        /// <summary>
        /// These values are compared as tags on physics objects, so each one must stay distinct and
        /// keep its value.
        /// </summary>
        public static int Terrain = 1;
        public static int Platform = 2;
        public static int Glider = 3;
		public static int Crate = 4;

        public CollisionTag()
            :base()
        {

        }
    }
}
