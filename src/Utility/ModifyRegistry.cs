using Microsoft.Win32;

namespace Utility.ModifyRegistry
{
    /// <summary>
    /// Keeps string values under HKEY_CURRENT_USER\Software\Prog3.
    /// </summary>
    public class ModifyRegistry
    {
        private const string m_SubKey = "Software\\Prog3";

        // Null when the key or the value is missing.
        public string Read(string KeyName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(m_SubKey))
            {
                if (key == null)
                    return null;
                return key.GetValue(KeyName) as string;
            }
        }

        public void Write(string KeyName, string Value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_SubKey))
            {
                key.SetValue(KeyName, Value);
            }
        }
    }
}
