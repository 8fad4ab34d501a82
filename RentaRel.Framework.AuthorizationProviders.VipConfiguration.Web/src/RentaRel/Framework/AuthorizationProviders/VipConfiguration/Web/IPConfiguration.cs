/*
 * Reads the IdentityProvider.Config section of the application configuration into one shared
 * instance and mirrors its values into a static name/value table keyed by the public constants.
 * SoleInstance loads the section on first use and copies its values into that table through
 * InitializeConfigData; after that the string indexer answers lookups from the table. Each
 * property setter writes both the configuration element and the table, so later assignments are
 * seen by the indexer too. The nested classes wrap the child elements (identity provider, readers,
 * request, response, user collector) as typed ConfigurationElement objects.
 */
namespace RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web
{
    using System.Configuration;
    using System.Collections.Specialized;


	public class IPConfiguration : ConfigurationSection
	{
        #region CONSTANTS
        /// <summary>
        /// These are keys of the static table read through the indexer, not XML names. Only
        /// IDENTITY_PROVIDER, FIRST_PAGE and NOT_AUTHORIZE_ACTION also serve as property names; the
        /// type attribute of Readers/Role, for example, is stored under RoleReader.
        /// </summary>
        public const string
            IDENTITY_PROVIDER = "IdentityProvider",
            FIRST_PAGE = "firstPage",
            NOT_AUTHORIZE_ACTION = "notAuthorizeAction",
            USER_COLLECTOR_CONTAINER = "UserCollectorContainer",
            USER_COLLECTOR_MODE = "UserCollectorMode",
            LOGOFF_PAGE = "LogoutPage",
            LOGOFF_REDIRECT_MODE = "LogoutRedirectMode",
            ROLE_READER = "RoleReader",
            USER_ACCOUNT_READER = "UserAccountReader",
            HIERARCHY_READER = "HierarchyReader",
            PROFILE_READER = "ProfileReader",
            REQUEST_CERTIFICATE_PATH = "RequestCertificatePath",
            REQUEST_CERTIFICATE_PASSWORD = "RequestCertificatePassword",
            RESPONSE_CERTIFICATE_PATH = "ResponseCertificatePath"
            ;
        #endregion CONSTANTS
		#region Public Class - IdentityProviderElement
		/// <summary>
		/// Wraps the element holding the url attribute; its Url is copied into the table under
		/// IDENTITY_PROVIDER.
		/// </summary>
		public class IdentityProviderElement : ConfigurationElement
		{
            [ConfigurationProperty("url")]
            public string Url
            {
                get
                {
                    return ((string)(base["url"]));
                }
                set
                {
                    base["url"] = value;
                }
            }
        }
		#endregion Class IdentityProviderElement
		#region Public Class - ReadersElement
		/// <summary>
		/// Groups four ReaderElement children, Role, UserAccount, Hierarchy and Profile, whose type
		/// attributes are copied under ROLE_READER, USER_ACCOUNT_READER, HIERARCHY_READER and
		/// PROFILE_READER respectively.
		/// </summary>
		public class ReadersElement : ConfigurationElement
		{
            [ConfigurationProperty("Role")]
            public ReaderElement RoleReader
            {
                get
                {
                    return ((ReaderElement)(base["Role"]));
                }
                set
                {
                    base["Role"] = value;
                }
            }

            [ConfigurationProperty("UserAccount")]
            public ReaderElement UserAccountReader
            {
                get
                {
                    return ((ReaderElement)(base["UserAccount"]));
                }
                set
                {
                    base["UserAccount"] = value;
                }
            }

            [ConfigurationProperty("Hierarchy")]
            public ReaderElement HierarchyReader
            {
                get
                {
                    return ((ReaderElement)(base["Hierarchy"]));
                }
                set
                {
                    base["Hierarchy"] = value;
                }
            }

            [ConfigurationProperty("Profile")]
            public ReaderElement ProfileReader
            {
                get
                {
                    return ((ReaderElement)(base["Profile"]));
                }
                set
                {
                    base["Profile"] = value;
                }
            }
        }
		#endregion Class ReadersElement
		#region Public Class - ReaderElement
		/// <summary>
		/// Holds a single type attribute as a string; nothing in this class loads or checks the
		/// named type.
		/// </summary>
		public class ReaderElement : ConfigurationElement
		{
            [ConfigurationProperty("type")]
            public string Type
            {
                get
                {
                    return ((string)(base["type"]));
                }
                set
                {
                    base["type"] = value;
                }
            }
        }
		#endregion Class ReaderElement
		#region Public Class - RequestElement
		/// <summary>
		/// Holds the certPath and certPwd attributes, mirrored under REQUEST_CERTIFICATE_PATH and
		/// REQUEST_CERTIFICATE_PASSWORD.
		/// </summary>
		public class RequestElement : ConfigurationElement
		{
            [ConfigurationProperty("certPath")]
            public string CertificatePath
            {
                get
                {
                    return ((string)(base["certPath"]));
                }
                set
                {
                    base["certPath"] = value;
                }
            }

            [ConfigurationProperty("certPwd")]
            public string CertificatePassword
            {
                get
                {
                    return ((string)(base["certPwd"]));
                }
                set
                {
                    base["certPwd"] = value;
                }
            }
        }
		#endregion Class RequestElement
		#region Public Class - ResponseElement
		/// <summary>
		/// Holds only certPath, mirrored under RESPONSE_CERTIFICATE_PATH.
		/// </summary>
		public class ResponseElement : ConfigurationElement
		{
            [ConfigurationProperty("certPath")]
            public string CertificatePath
            {
                get
                {
                    return ((string)(base["certPath"]));
                }
                set
                {
                    base["certPath"] = value;
                }
            }
        }
		#endregion Class ResponseElement
		#region Public Class - UserCollectorElement
		/// <summary>
		/// Holds the mode and container attributes, mirrored under USER_COLLECTOR_MODE and
		/// USER_COLLECTOR_CONTAINER.
		/// </summary>
		public class UserCollectorElement : ConfigurationElement
		{
            [ConfigurationProperty("mode")]
            public string Mode
            {
                get
                {
                    return ((string)(base["mode"]));
                }
                set
                {
                    base["mode"] = value;
                }
            }

            [ConfigurationProperty("container")]
            public string Container
            {
                get
                {
                    return ((string)(base["container"]));
                }
                set
                {
                    base["container"] = value;
                }
            }
        }
		#endregion Class UserCollectorElement
        #region Data members
        /// <summary>
        /// Static, so it is shared by every IPConfiguration object, and a setter on any instance
        /// changes what the indexer returns for all of them. Assigning through its indexer replaces
        /// an existing value, so refilling adds no duplicates, and reading a key never set returns
        /// null.
        /// </summary>
        private static readonly NameValueCollection configData = new NameValueCollection();
        /// <summary>
        /// Set only after InitializeConfigData returns, so if loading throws, the next SoleInstance
        /// access tries again.
        /// </summary>
        private static bool isInitialized;
        private static IPConfiguration instance;
        #endregion Data members

        #region Constants - Private
	    /// <summary>
	    /// Passed to ConfigurationManager.GetSection by both SoleInstance and IsPresent; the
	    /// configuration file must register a section under exactly this name.
	    /// </summary>
	    private const string SECTION_NAME = "IdentityProvider.Config";
        #endregion Constants

        #region Constructors
        /// <summary>
        /// Private, so outside code cannot create an instance with new and goes through
        /// SoleInstance instead.
        /// </summary>
        private IPConfiguration() { }
        #endregion Constructors

        #region Custom elements
        [ConfigurationProperty(IDENTITY_PROVIDER)]
        public IdentityProviderElement IdentityProvider
        {
            get
            {
                return (IdentityProviderElement)base[IDENTITY_PROVIDER];
            }
            // Expects a non-null element because it reads value.Url to refresh the table; the
            // Readers, Request, Response and UserCollector setters have the same requirement.
            set
            {
                base[IDENTITY_PROVIDER] = value;
			    configData[IDENTITY_PROVIDER] = value.Url;
            }
        }

        [ConfigurationProperty(FIRST_PAGE)]
	    public string FirstPage
	    {
		    get
		    {
			    return base[FIRST_PAGE] as string;
		    }
		    // Writes the attribute and the table entry together so the indexer stays in step with
		    // the property; the string setters below follow the same pattern.
		    set
		    {
			    base[FIRST_PAGE] = value;
			    configData[FIRST_PAGE] = value;
		    }
	    }

        /// <summary>
        /// The attribute is logoutPage while the table key is LOGOFF_PAGE, so indexer callers
        /// should use the constant.
        /// </summary>
        [ConfigurationProperty("logoutPage")]
        public string LogoutPage
	    {
		    get
		    {
			    return base["logoutPage"] as string;
		    }
		    set
		    {
			    base["logoutPage"] = value;
			    configData[LOGOFF_PAGE] = value;
		    }
	    }

        /// <summary>
        /// The "redirect" attribute (FORCE or IF-DEFINED) that goes with logoutPage; looked up with
        /// LOGOFF_REDIRECT_MODE.
        /// </summary>
        [ConfigurationProperty(Consts.LogOff.Section.REDIRECT_MODE_ATTRIBUTE)]
        public string LogoutRedirectMode
	    {
		    get
		    {
			    return base[Consts.LogOff.Section.REDIRECT_MODE_ATTRIBUTE] as string;
		    }
		    set
		    {
			    base[Consts.LogOff.Section.REDIRECT_MODE_ATTRIBUTE] = value;
			    configData[LOGOFF_REDIRECT_MODE] = value;
		    }
	    }

        /// <summary>
        /// Backed by the notAuthorizeAction attribute, which is also its table key even though the
        /// property name differs.
        /// </summary>
        [ConfigurationProperty(NOT_AUTHORIZE_ACTION)]
        public string UnauthorizedAccessLandingPage
	    {
		    get
		    {
			    return base[NOT_AUTHORIZE_ACTION] as string;
		    }
		    set 
		    {
			    base[NOT_AUTHORIZE_ACTION] = value;
			    configData[NOT_AUTHORIZE_ACTION] = value;
		    }
	    }

        [ConfigurationProperty("Readers")]
        public ReadersElement Readers
        {
            get
            {
                return (ReadersElement)base["Readers"];
            }
            // Refreshes all four reader entries at once from the new value's children; a Role
            // child with type X, for example, ends up as X under RoleReader.
            set
            {
                base["Readers"] = value;
                configData[ROLE_READER] = value.RoleReader.Type;
                configData[USER_ACCOUNT_READER] = value.UserAccountReader.Type;
                configData[HIERARCHY_READER] = value.HierarchyReader.Type;
                configData[PROFILE_READER] = value.ProfileReader.Type;
            }
        }

        [ConfigurationProperty("Request")]
        public RequestElement Request
        {
            get
            {
                return (RequestElement)base["Request"];
            }
            // Also mirrors the certificate password into the shared table, so it can be read back
            // through the indexer under REQUEST_CERTIFICATE_PASSWORD.
            set
            {
                base["Request"] = value;
                configData[REQUEST_CERTIFICATE_PATH] = value.CertificatePath;
                configData[REQUEST_CERTIFICATE_PASSWORD] = value.CertificatePassword;
            }
        }

        [ConfigurationProperty("Response")]
        public ResponseElement Response
        {
            get
            {
                return (ResponseElement)base["Response"];
            }
            set
            {
                base["Response"] = value;
                configData[RESPONSE_CERTIFICATE_PATH] = value.CertificatePath;
            }
        }

        [ConfigurationProperty("UserCollector")]
        public UserCollectorElement UserCollector
        {
            get
            {
                return (UserCollectorElement)base["UserCollector"];
            }
            set
            {
                base["UserCollector"] = value;
                configData[USER_COLLECTOR_MODE] = value.Mode;
                configData[USER_COLLECTOR_CONTAINER] = value.Container;
            }
        }
        #endregion Custom elements

        #region Misc
        /// <summary>
        /// Copies fourteen values from a loaded section into the table, one for each public key
        /// constant, so every key has an entry after loading. It reads through nested elements such
        /// as IdentityProvider.Url and Readers.RoleReader.Type, so it needs a non-null section; a
        /// null argument throws on the first line, before any entry is written.
        /// </summary>
        private static void InitializeConfigData(IPConfiguration a_configuration)
		{
			configData[IDENTITY_PROVIDER] = a_configuration.IdentityProvider.Url;
			configData[FIRST_PAGE] = a_configuration.FirstPage;
			configData[NOT_AUTHORIZE_ACTION] = a_configuration.UnauthorizedAccessLandingPage;
			configData[USER_COLLECTOR_CONTAINER] = a_configuration.UserCollector.Container;
			configData[USER_COLLECTOR_MODE] = a_configuration.UserCollector.Mode;
			configData[LOGOFF_PAGE] =  a_configuration.LogoutPage;
			configData[LOGOFF_REDIRECT_MODE] = a_configuration.LogoutRedirectMode;
			configData[ROLE_READER] = a_configuration.Readers.RoleReader.Type;
			configData[USER_ACCOUNT_READER] = a_configuration.Readers.UserAccountReader.Type;
			configData[HIERARCHY_READER] = a_configuration.Readers.HierarchyReader.Type;
			configData[PROFILE_READER] = a_configuration.Readers.ProfileReader.Type;
			configData[REQUEST_CERTIFICATE_PATH] = a_configuration.Request.CertificatePath;
			configData[REQUEST_CERTIFICATE_PASSWORD] = a_configuration.Request.CertificatePassword;
			configData[RESPONSE_CERTIFICATE_PATH] = a_configuration.Response.CertificatePath;
		}

        /// <summary>
        /// Loads the section on first access, assigns it to instance inside the call argument,
        /// fills the table and only then marks loading done; later accesses return the cached
        /// object without reading configuration again. When the section is absent, GetSection
        /// yields null and InitializeConfigData throws, so callers that may run without the section
        /// should check IsPresent first.
        /// </summary>
        public static IPConfiguration SoleInstance
        {
            get
            {
                if (!isInitialized)
                {
                    InitializeConfigData(instance = (IPConfiguration) ConfigurationManager.GetSection(SECTION_NAME));

                    isInitialized = true;
                }
                return (instance );               
            }
        }

		/// <summary>
		/// Queries the configuration system on every call, and neither caches the result nor
		/// touches instance or the table.
		/// </summary>
		public static bool IsPresent
		{
			get
			{
				return (ConfigurationManager.GetSection(SECTION_NAME) != null) ;
			}
		}
        /// <summary>
        /// Returns the mirrored value for one of the public key constants, or null for a key never
        /// stored. It reads only the static table, so every lookup is null until SoleInstance has
        /// been read or a setter has run. Example: with a Response element whose certPath is c.cer,
        /// this[RESPONSE_CERTIFICATE_PATH] yields c.cer once SoleInstance has been read.
        /// </summary>
        public string this[string a_key]
        {
            get
            {
                return configData[a_key];
            }
            private set
            {
                configData[a_key] = value;
            }
        }
        #endregion Misc
	}
}
