/*
 * Parses plain-text key = value configuration into lookups, either as one flat set of keys or as a
 * dictionary of named sections, and reads values back as string, int, decimal or bool. The
 * file-path overloads open the file in code page 1250 and pass the reader to the same line parsers
 * that the TextReader overloads use. Every instance holds an IDictionary of keys to values. The
 * typed readers check that dictionary first and then either throw or return the caller's default;
 * the two-argument readers call the throwing ones when the key exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RentaRel.Framework.IO
{
    /// <summary>
    /// Konfiguracja aplikacji (plik tekstowy, w postaci wartość = nazwa). Obsługiwane komentarze: '#' i '//'.
    /// Normalna postać pliku:
    /// <example>
    /// # komentarz
    /// key1 = value1
    /// key2 = value2
    /// </example>
    /// Po stronie C# czyta się tak:
    /// <example>
    /// KeyValueConfig conf = KeyValueConfig.ReadFromFile (path_to file);
    /// string val1 = conf.ReadString ("key1");
    /// bool val2 = conf.ReadBool ("key2", false);
    /// </example>
    /// </summary>
    public class KeyValueConfig : IEnumerable
    {
        /// <summary>
        /// Wczytuje plik konfiguracyjny w formacie klucz=wartość
        /// </summary>
        /// <param name="a_filePath">ścieżka do pliku</param>
        /// <returns>konfiguracja z pliku</returns>
        public static KeyValueConfig ReadFromFile(string a_filePath)
        {
            // The private constructor leaves an empty Hashtable, and ReadFile fills it in place.
            KeyValueConfig result = new KeyValueConfig();
            // The reader is disposed when parsing ends, including when ReadFile throws; errors
            // from opening the path go straight to the caller.
            using (TextReader textReader = new StreamReader(a_filePath, Encoding.GetEncoding(1250)))
            {
                result.ReadFile(textReader);
            }
            return result;
        }
        
        /// <summary>
        /// Wczytuje plik konfiguracyjny w formacie klucz=wartość
        /// </summary>
        /// <param name="a_reader">text reader</param>
        /// <returns>konfiguracja z pliku</returns>
        public static KeyValueConfig ReadFromFile(TextReader a_reader)
        {
            KeyValueConfig result = new KeyValueConfig();
            // The caller keeps ownership of a_reader: it is read to its end but not closed here.
            result.ReadFile(a_reader);
            return result;
        }

		/// <summary>
		/// Wczytuje plik konfiguracyjny w formacie
        /// [NAZWA_SEKCJI]
        /// klucz1=wartość1
        /// klucz2=wartość2
        /// [NAZWA_SEKCJI2]
        /// kluczN=wartośćN
        /// </summary>
		/// <param name="a_filePath">ścieżka do pliku</param>
		/// <returns>konfiguracja z pliku</returns>
		public static IDictionary<string, KeyValueConfig> ReadFromSectionFile(string a_filePath)
		{
	        // The dictionary is fully built before the using block disposes the reader, so
	        // returning from inside the block is fine.
	        using (TextReader textReader = new StreamReader(a_filePath, Encoding.GetEncoding(1250)))
			{
				return ReadFromSectionFile(textReader);
			}
		}

		/// <summary>
		/// Wczytuje plik konfiguracyjny w formacie
		/// [NAZWA_SEKCJI]
		/// klucz1=wartość1
		/// klucz2=wartość2
		/// [NAZWA_SEKCJI2]
		/// kluczN=wartośćN
		/// </summary>
		/// <param name="a_filePath">ścieżka do pliku</param>
		/// <param name="a_configs">do dodania kolejnych sekcji do istniejącego ReadFromSectionFile</param>
		/// <returns>konfiguracja z pliku</returns>
		public static IDictionary<string, KeyValueConfig> ReadFromSectionFile(string a_filePath, IDictionary<string, KeyValueConfig> a_configs)
		{
	        // Sections from this file are added into a_configs itself, so a section name already
	        // present there makes the call throw.
	        using (TextReader textReader = new StreamReader(a_filePath, Encoding.GetEncoding(1250)))
			{
				return ReadFromSectionFile(textReader, a_configs);
			}
		}

		/// <summary>
		/// Wczytuje plik konfiguracyjny w formacie
		/// [NAZWA_SEKCJI]
		/// klucz1=wartość1
		/// klucz2=wartość2
		/// [NAZWA_SEKCJI2]
		/// kluczN=wartośćN
		/// </summary>
		/// <param name="a_reader">czytnik danych text reader</param>
		/// <param name="a_configs">do dodania kolejnych sekcji do istniejącego ReadFromSectionFile</param>
		/// <returns>konfiguracja z pliku</returns>
        public static IDictionary<string, KeyValueConfig> ReadFromSectionFile(TextReader a_reader, IDictionary<string, KeyValueConfig> a_configs)
		{
			// No copy is made: a_configs is filled and returned as the same object, so it must not
			// be null.
			IDictionary<string, KeyValueConfig> result = a_configs;
			// Keys met before the first header stay in this instance. The first header finds
			// sectionName null, stores nothing and keeps cfg, so those keys become part of the
			// first named section, or of DEFAULT_SECTION_NAME when there are no headers.
			KeyValueConfig cfg = new KeyValueConfig();
			string sectionName = null;
			for (string line; (line = a_reader.ReadLine()) != null; )
			{
				// Trimming first lets indented comments and headers be recognised; an empty line
				// then falls through to the split, yields one part and is ignored.
				line = line.Trim();
                if (line.StartsWith("#", StringComparison.Ordinal) ||
                    line.StartsWith("//", StringComparison.Ordinal))
					continue;

                if (line.StartsWith("[", StringComparison.Ordinal))
				{
					// Current config is done, put it into a result dictionary
					if (sectionName != null)
					{
						// A section name repeated in the input, or already in a_configs, throws
						// instead of overwriting, so a failed read can leave a_configs holding the
						// sections added before the duplicate.
						if (result.ContainsKey(sectionName))
							throw new Exception("Plik już zawiera sekcję: " + sectionName);
						result.Add(sectionName, cfg);
						// Start a new config
						cfg = new KeyValueConfig();
					}

					// Every '[' and ']' in the line becomes a space before trimming, so "[ Db ]"
					// gives "Db", "[a]b]" gives "a b" and "[]" gives the empty string.
					sectionName = line.Replace ('[', ' ').Replace (']', ' ').Trim ();
				}
				else
				{
					// Split with count 2 cuts only at the first '=', so "url = a=b" stores key
					// "url" with value "a=b"; a line without '=' gives one part and is dropped. A
					// key repeated within a section keeps its last value.
					string[] strArray = line.Split(cfg.m_separators, 2);
					if (strArray.Length >= 2)
						cfg.m_values[strArray[0].Trim()] = strArray[1].Trim();
				}
			}

			// Current config is done, put it into a result dictionary
			if (sectionName == null)
				sectionName = DEFAULT_SECTION_NAME;
			// The last open section is stored after the loop, so an empty input still yields one
			// empty config under DEFAULT_SECTION_NAME. Reading two header-less inputs into one
			// dictionary therefore throws on the second.
			if (result.ContainsKey(sectionName))
				throw new Exception("Plik już zawiera sekcję: " + sectionName);
			result.Add(sectionName, cfg);

			return result;
        }

		/// <summary>
		/// Wczytuje plik konfiguracyjny w formacie
		/// [NAZWA_SEKCJI]
		/// klucz1=wartość1
		/// klucz2=wartość2
		/// [NAZWA_SEKCJI2]
		/// kluczN=wartośćN
		/// </summary>
		/// <param name="a_reader">czytnik danych text reader</param>
		/// <returns>konfiguracja z pliku</returns>
        public static IDictionary<string, KeyValueConfig> ReadFromSectionFile(TextReader a_reader)
		{
			// The new Dictionary uses the default string comparer, so section names are
			// case-sensitive.
			return ReadFromSectionFile(a_reader, new Dictionary<string, KeyValueConfig>());
		}
        
        /// <summary>
        /// Zamienia dowolny IDictionary w konfigurację. Dzięki temu można wczytywać konfigurację z innych niż plik źródeł.
        /// </summary>
        /// <param name="a_dictionary">wszelkie IDictionary z wartościami konfiguracji</param>
        /// <returns>obiekt konfiguracji</returns>
        public static KeyValueConfig FromIDictionary(IDictionary a_dictionary)
        {
            KeyValueConfig result = new KeyValueConfig();
            if (a_dictionary == null)
                a_dictionary = new Hashtable();
            // The given dictionary is kept by reference, not copied, so later changes to it show
            // through. Its values may be any objects, which the typed readers convert or cast.
            result.m_values = a_dictionary;
            return result;
        }
        
        /// <summary>
        /// Czyta napis. Jeżeli parametr nie istnieje, zwraca wartość domyślną.
        /// </summary>
        /// <param name="a_key">klucz czytanej wartości</param>
        /// <param name="a_defaultValue">wartość domyślna, gdy parametr nie istnieje</param>
        /// <returns>wartość tekstowa</returns>
        public string ReadString(string a_key, string a_defaultValue)
        {
            // Presence, not value, decides: a key mapped to a non-string object returns null here,
            // not a_defaultValue.
            if (m_values.Contains(a_key))
                return ReadString(a_key);
            return a_defaultValue;
        }
        
        /// <summary>
        /// Czyta napis, rzuca wyjątek kiedy brak klucza.
        /// </summary>
        /// <param name="a_key">klucz czytanej wartości</param>
        /// <returns>wartość tekstowa</returns>
        public string ReadString(string a_key)
        {
            if (!m_values.Contains(a_key))
                throw new Exception("Brak wymaganego parametru (napis): " + a_key);
            // The 'as' cast yields null when the stored value is not a string, which can happen
            // with a dictionary passed to FromIDictionary; values parsed from text are always
            // strings.
            return m_values[a_key] as string;
        }
        
        /// <summary>
        /// Zwraca wartość klucza jako napis. Gdy klucz nie istnieje, rzuca wyjątkiem.
        /// </summary>
        /// <param name="a_key">nazwa klucza</param>
        /// <returns>napis wartości klucza</returns>
        public string this[string a_key]
        {
        	// Missing keys throw through ReadString; there is no setter, so values cannot be
        	// changed through this class.
        	get { return ReadString(a_key); }
        }
        
        /// <summary>
        /// Czyta liczbę całkowitą. Jeżeli parametr nie istnieje, zwraca wartość domyślną.
        /// </summary>
        /// <param name="a_key">klucz czytanej wartości</param>
        /// <param name="a_default">wartość domyślna, gdy parametr nie istnieje</param>
        /// <returns>wartość liczbowa (całkowita)</returns>
        public int ReadInt(string a_key, int a_default)
        {
            if (m_values.Contains(a_key))
                return ReadInt(a_key);
            return a_default;
        }
        
        /// <summary>
        /// Czyta liczbę całkowitą, rzuca wyjątek kiedy brak klucza.
        /// </summary>
        /// <param name="a_key">klucz czytanej wartości</param>
        /// <returns>wartość liczbowa (całkowita)</returns>
        public int ReadInt(string a_key)
        {
            if (!m_values.Contains(a_key))
                throw new Exception("Brak wymaganego parametru (liczba): " + a_key);
            try
            {
                // Convert.ToInt32 accepts numeric objects as well as strings. Failures such as
                // "12a", or a value above int.MaxValue, are rewrapped below with the key and the
                // raw value, keeping the original as InnerException.
                return Convert.ToInt32(m_values[a_key]);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Wartość parametru '{0}' nie jest liczbą! ({1}) - błąd: {2}", a_key, m_values[a_key], ex.Message), ex);
            }
        }

        /// <summary>
        /// Czyta liczbę dziesiętną. Jeżeli parametr nie istnieje, zwraca wartość domyślną.
        /// </summary>
        /// <param name="a_key">klucz czytanej wartości</param>
        /// <param name="a_default">wartość domyślna, gdy parametr nie istnieje</param>
        /// <returns>wartość liczbowa (zmiennopozycyjna)</returns>
        public decimal ReadDecimal(string a_key, decimal a_default)
        {
            if (m_values.Contains(a_key))
                return ReadDecimal(a_key);
            return a_default;
        }
        
        /// <summary>
        /// Czyta liczbę dziesiętną, rzuca wyjątek kiedy brak klucza.
        /// </summary>
        /// <param name="a_key">klucz czytanej wartości</param>
        /// <returns>wartość liczbowa (zmiennopozycyjna)</returns>
        public decimal ReadDecimal(string a_key)
        {
            if (!m_values.Contains(a_key))
                throw new Exception("Brak wymaganego parametru (liczba): " + a_key);
            try
            {
                // Strings are parsed with the current culture's number format, so the decimal
                // separator that is accepted follows the culture the program runs under.
                return Convert.ToDecimal(m_values[a_key]);
            }
            catch (Exception ex)
            {
            	throw new Exception(string.Format("Wartość parametru '{0}' nie jest liczbą! ({1}) - błąd: {2}", a_key, m_values[a_key], ex.Message), ex);
           }
        }
        
        /// <summary>
        /// Czyta wartość logiczną. Jeżeli parametr nie istnieje, zwraca wartość domyślną.
        /// </summary>
        /// <param name="a_key">klucz czytanej wartości</param>
        /// <param name="a_default">wartość domyślna, gdy parametr nie istnieje</param>
        /// <returns>wartość logiczna (1, T, Y, N, 0)</returns>
        public bool ReadBool(string a_key, bool a_default)
        {
            if (m_values.Contains(a_key))
                return ReadBool(a_key);
            return a_default;
        }
        
        /// <summary>
        /// Czyta wartość logiczną, rzuca wyjątek kiedy brak klucza.
        /// </summary>
        /// <param name="a_key">klucz czytanej wartości</param>
        /// <returns>wartość logiczna (1, T, Y, N, 0)</returns>
        public bool ReadBool(string a_key)
        {
            if (!m_values.Contains(a_key))
                throw new Exception("Brak wymaganego parametru (wart. logiczna): " + a_key);
            try
            {
                object value = m_values[a_key];
                // A real bool can only come from a dictionary given to FromIDictionary; parsed
                // values arrive as strings.
                if (value is bool)
                    return (bool)value;
                string strValue = value as string;
                // Matching is exact and case-sensitive: "True", "yes" and "F" are rejected, and a
                // non-string value gives null here, which matches nothing.
                if (strValue == "1" ||
                    strValue == "true" ||
                    strValue == "T" ||
                    strValue == "Y")
                    return true;
                else if (strValue == "0" ||
                         strValue == "false" ||
                         strValue == "N")
                    return false;
                // This exception exists only to be caught below and wrapped in the message that
                // lists the accepted values.
                throw new ArgumentException("Wartość dla klucza a_key nie jest wartością logiczną", "a_key");
            }
            catch (Exception ex)
            {
            	throw new Exception(string.Format("Wartość parametru '{0}' nie jest wartością logiczną! Akceptowane wartości to 1, T, Y, true, N, 0, false. Znaleziono wartość: '{1}'", a_key, m_values[a_key]), ex);
            }
        }
        
        #region Private
        /// <summary>
        /// Not readonly because FromIDictionary replaces it with the caller's dictionary.
        /// </summary>
        private IDictionary m_values = new Hashtable();
        /// <summary>
        /// Shared by ReadFile and the section parser, which reaches it through the instance it is
        /// filling.
        /// </summary>
        private readonly char[] m_separators = new char[] {'='};
		/// <summary>
		/// Section name used when no [header] appears in the input.
		/// </summary>
		private const string DEFAULT_SECTION_NAME = "DEFAULT_SECTION_NAME";

        /// <summary>
        /// Instances come only from the static factory methods.
        /// </summary>
        private KeyValueConfig()
        {
        }
        
        private void ReadFile(TextReader a_textReader)
        {
            for (string line; (line = a_textReader.ReadLine()) != null; )
            {
                line = line.Trim ();
                // Unlike the section parser, this one skips header lines, so all sections merge
                // into one set and a key repeated in a later section overwrites the earlier value.
                if (line.StartsWith("#", StringComparison.Ordinal) ||
                    line.StartsWith("//", StringComparison.Ordinal) ||
                    line.StartsWith("[", StringComparison.Ordinal))
                    continue;
                // Same first-'=' split and trimming as the section parser; lines without '=' are
                // ignored.
                string[] strArray = line.Split(m_separators, 2);
                if (strArray.Length >= 2)
                    m_values[strArray[0].Trim()] = strArray[1].Trim ();
            }
        }
        #endregion

        /// <summary>
        /// Pobiera wszystkie klucze, obsługiwane przez ten config
        /// </summary>
        /// <returns>
        /// enumeracja enumeratorów
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            // Enumerates keys only, not key/value pairs, so foreach over the config yields each
            // key; for the default Hashtable the order is not defined.
            return m_values.Keys.GetEnumerator();            
        }
    }
}
