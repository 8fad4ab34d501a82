/*
 * Maps the public instance properties of a subclass to values of the same name under one registry
 * key, in either the current-user or the local-machine hive. The constructor opens or creates the
 * key named by the static root path plus the application name. It loads existing values right
 * away, while a newly created key leaves the properties at their defaults. SaveConfiguration
 * writes every property back and deletes the entries whose property is null.
 */
using System;
using System.Reflection;
using Microsoft.Win32;

namespace RentaRel.Framework.Environment
{
    public class RegistryConfig
    {
        /// <summary>
        /// Shared by all instances; changing it affects only objects constructed afterwards.
        /// </summary>
        private static string Sm_registryPath = @"Software\rentarel.pl\";

        private PropertyInfo[] m_properties;
        private readonly RegistryKey m_keyBase;

        public RegistryConfig(RegistryConfigLocation a_enumRegistryLocation, string a_applicationName)
        {
            if (a_applicationName == null)
                throw new NotSupportedException();

            switch (a_enumRegistryLocation)
            {
                case RegistryConfigLocation.CurrentUser:
                    this.m_keyBase = Registry.CurrentUser;
                    break;
                case RegistryConfigLocation.LocalMachine:
                    this.m_keyBase = Registry.LocalMachine;
                    break;
                default:
                    throw new NotSupportedException();
            }

            // GetType() returns the runtime subclass, so its public properties are included; every
            // one needs both a getter and a setter.
            this.m_properties = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

            string basepath = Sm_registryPath + a_applicationName;
            var key = m_keyBase.OpenSubKey(basepath, true);
            // A newly created key skips LoadConfiguration, so properties keep their initialised
            // values until the first save.
            if (key == null) {
                this.m_keyBase.CreateSubKey(basepath);
                this.m_keyBase = this.m_keyBase.OpenSubKey(basepath, true);
            }
            else {
                this.m_keyBase = key;
                this.LoadConfiguration();
            }
        }

        protected static void SaveValue(RegistryKey a_key, string a_name, object a_value)
        {
            if (a_key == null)
                throw new ArgumentNullException("a_key");

            // A null value removes the entry, and DeleteValue with false does not throw when the
            // entry is already absent.
            if (a_value == null || a_value == String.Empty)
                a_key.DeleteValue(a_name, false);
            else
                a_key.SetValue(a_name, a_value);
        }

        protected void LoadConfiguration()
        {
            foreach (PropertyInfo info in this.m_properties)
            {
                // Missing values keep the property's current value; a stored value of another
                // type is converted to the property's type.
                object def = this.m_keyBase.GetValue(info.Name);

                if (def == null)
                    def = info.GetValue(this, null);
                else if (!info.PropertyType.IsInstanceOfType(def))
                    def = Convert.ChangeType(def, info.PropertyType);

                info.SetValue(this, def, null);
            }
        }

        public void SaveConfiguration()
        {
            foreach (PropertyInfo info in this.m_properties)
            {
                SaveValue(this.m_keyBase, info.Name, info.GetValue(this, null));
            }
        }

        /// <summary>
        /// The application name is appended with no separator, so the root passed here needs its
        /// own trailing backslash.
        /// </summary>
        public static void SetRegistryRootPath(string a_strRegistryPath)
        {
            Sm_registryPath = a_strRegistryPath;
        }
    }
}
