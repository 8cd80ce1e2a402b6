/*
 * Joins strings with a separator by passing them straight to string.Join.
 */
namespace GarsaZa.Commons
{
    public static class StringUtils
    {
        public static string Join(string separator, string[] values)
        {
            return string.Join(separator, values);
        }
    }
}
