/*
 * Reads and writes per-user registry values under a base key that the constructor chooses from
 * MainView.GetProduct(). Both accessors join that base key with a caller's subkey under
 * HKEY_CURRENT_USER. They do nothing unless the subkey, the value name and the base key are all
 * non-empty. Failures are swallowed, so callers only ever see the supplied default or a silent
 * no-op.
 */
using System;
using System.Windows;
namespace JaldaVo
{
    class SLRegistry
    {
        /// <summary>
        /// Base key path ending in a backslash. It stays empty for any product the switch does not
        /// list, which makes IsInitialized return false and turns both accessors into no-ops.
        /// </summary>
        private String _sCurrentUserBaseKey = "";
        public SLRegistry()
        {
            switch (MainView.GetProduct())
            {
                case MainView.Product.StudioLinePhotoBasic:
                    _sCurrentUserBaseKey = "Software\\StudioLine\\StudioLine Photo Basic\\";
                    break;
                case MainView.Product.StudioLinePhotoClassic:
                    _sCurrentUserBaseKey = "Software\\StudioLine\\StudioLine Photo Classic\\";
                    break;
                case MainView.Product.StudioLinePhotoPro:
                    _sCurrentUserBaseKey = "Software\\StudioLine\\StudioLine Photo Pro\\";
                    break;
                case MainView.Product.StudioLineWeb:
                    _sCurrentUserBaseKey = "Software\\StudioLine\\StudioLine Web\\";
                    break;
            }
        }

        public bool IsInitialized()
        {
            return !String.IsNullOrEmpty(_sCurrentUserBaseKey);
        }

        /// <summary>
        /// Opens the key read-only. A missing key, a missing value or any exception yields
        /// defaultValue. The subkey is appended directly to a base ending in a backslash, so it
        /// should not start with one.
        /// </summary>
        public Object GetCurrentUserValue(string subkey, string name, Object defaultValue = null)
        {
            if (!String.IsNullOrEmpty(subkey) && !String.IsNullOrEmpty(name) && IsInitialized())
            {
                try
                {
                    Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(_sCurrentUserBaseKey + subkey);
                    if (reg != null)
                    {
                        return reg.GetValue(name, defaultValue);
                    }
                }
                catch
                {

                }
            }
            return defaultValue;
        }

        public void SetCurrentUserValue(string subkey, string name, Object value)
        {
            if (!String.IsNullOrEmpty(subkey) && !String.IsNullOrEmpty(name) && IsInitialized())
            {
                try
                {
                    // CreateSubKey opens the key writable and creates it if it is absent. A null
                    // value deletes the named value instead of writing it; deleting a value that
                    // does not exist throws, and the catch swallows that.
                    Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_sCurrentUserBaseKey + subkey);
                    if (reg != null)
                    {
                        if (value != null)
                        {
                            reg.SetValue(name, value);
                        }
                        else
                        {
                            reg.DeleteValue(name);
                        }
                    }
                }
                catch
                {
                }
            }
        }

    }
}
