/*
 * Reads, writes and deletes string values under HKEY_CURRENT_USER below the root path given to the
 * constructor. Each key path splits into a subkey (its directory part) and a value name (its file
 * part): root "App" with "Window\Width" gives subkey "App\Window", value "Width". Failures become
 * null or false.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace RentaRel.Framework.Utility
{
	namespace Registry
	{
        [Obsolete("Zapis do rejestru będzie rozwiązany przez namespace System.Configuration i odpowiedni Provider. Do tego czasu można korzystać z tych klas. JN")]
		public class AccessToRegistry : IAccessToRegistry
		{
			private string m_registryPath;

			public AccessToRegistry(string a_registryPath)
			{
				m_registryPath = a_registryPath;
			}

			#region IAccessToRegistry Members

		    public string Read(string a_keyPath)
		    {
		        RegistryKey key = null;

		        try
		        {
		            // Opens read-only and gives null when the subkey is absent.
		            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Path.Combine(m_registryPath, Path.GetDirectoryName(a_keyPath)));
		            if (key == null)
		                return null;
		            var value = key.GetValue(Path.GetFileName(a_keyPath));
		            return value?.ToString();
		        }
		        catch (Exception)
		        {
		            // Any failure reads as null, so callers cannot tell it from a missing value.
		            return null;
		        }
		        finally
		        {
                    key?.Close();
		        }
		    }

		    public string Read(string a_keyPath, string a_defaultValue)
			{
				return Read(a_keyPath) ?? a_defaultValue;
			}

			public bool Write(string a_keyPath, string a_value)
			{
				try
				{
                    // CreateSubKey builds any missing subkeys before writing.
                    using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Path.Combine(m_registryPath,
                        Path.GetDirectoryName(a_keyPath))))
                    {
                        if (key == null) return false;
                        key.SetValue(Path.GetFileName(a_keyPath), a_value);

                        return true;
                    }
				}
				catch (Exception)
				{
					return false;
				}
			}

		    public bool Del(string a_keyPath)
		    {
		        RegistryKey key = null;

		        try
		        {
		            // Using CreateSubKey here creates the subkey even when the value does not
		            // exist; DeleteValue then throws, which returns false.
		            key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Path.Combine(m_registryPath, Path.GetDirectoryName(a_keyPath)));
		            if (key == null)
		                return false;
		            key.DeleteValue(Path.GetFileName(a_keyPath));

		            return true;
		        }
		        catch (Exception)
		        {
		            return false;
		        }
		        finally
		        {
		            key?.Close();
		        }
		    }

		    #endregion
		}
	}
}
