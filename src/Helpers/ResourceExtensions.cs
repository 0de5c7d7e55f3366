using Windows.ApplicationModel.Resources;

namespace ThunderboltControlApp.Helpers
{
    internal static class ResourceExtensions
    {
        private static readonly ResourceLoader _resLoader = ResourceLoader.GetForViewIndependentUse();

        /// <summary>
        /// The string with this key in the app's resources.
        /// </summary>
        public static string GetLocalized(this string resourceKey)
        {
            return _resLoader.GetString(resourceKey);
        }
    }
}
