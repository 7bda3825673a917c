/*
 * Extension that turns a null string into an empty one and returns any other string unchanged.
 */
namespace MelbeNor.Helpers
{
    public static class StringExtensions
    {
        public static string EmptyIfNull(this string value)
        {
            return value ?? "";
        }
    }
}
