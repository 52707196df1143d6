/*
 * Returns a fixed default version number, the decimal literal 0.91.
 */
namespace App.ProfileData
{
    internal class Defaults
    {
        #region Methods

        public static decimal GetDefaultVersion()
        {
            return 0.91m;
        }

        #endregion Methods
    }
}
