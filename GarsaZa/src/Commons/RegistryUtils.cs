using Microsoft.Win32;

namespace GarsaZa.Commons
{
    /// <summary>
    /// Key names are full, starting with the hive, as Registry.GetValue and SetValue take them.
    /// </summary>
    public static class RegistryUtils
    {
        public static T GetValue<T>(string keyName, string valueName, T defaultValue)
        {
            // Registry.GetValue gives null for a missing key and the default for a missing value.
            var value = Registry.GetValue(keyName, valueName, null);
            return value is T ? (T)value : defaultValue;
        }

        public static void SetValue(string keyName, string valueName, object value)
        {
            Registry.SetValue(keyName, valueName, value);
        }
    }
}
