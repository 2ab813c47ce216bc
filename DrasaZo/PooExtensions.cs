namespace DrasaZo
{
    public static class PooExtensions
    {
        /// <summary>
        /// The angle in degrees brought into 0 to 360, as PooMath.NormaliseAngle does.
        /// </summary>
        public static float NormaliseAngle(this float angle)
        {
            return PooMath.NormaliseAngle(angle);
        }
    }
}
