/*
 * Creates the four user-data readers: role, account, unit and profile. Each method returns the
 * built-in default when no IPConfiguration is present. Otherwise it reads a
 * 'TypeName,AssemblyName' setting, loads that assembly and creates the type by reflection. A
 * missing or malformed setting, or a type that cannot be found, throws NotImplementedException
 * with a resource message.
 */
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Roles;
using RentaRel.Framework.AuthorizationProviders.VipConfiguration.Web;
using System;
using System.Reflection;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Account;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Profile;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Units;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers
{
    static class Loader
    {
        internal static void LoadRoleReader(out IRoleReader a_roleService)
        {
            // If configuration is not defined, default can be used
            if (!IPConfiguration.IsPresent)
            {
                a_roleService = new DefaultRoleReader();
                return;
            }

            string roleReader = IPConfiguration.SoleInstance["RoleReader"];
            if (String.IsNullOrEmpty(roleReader))
                throw new NotImplementedException(Resource.RoleServiceNotDefined);

            // Only the first two comma parts are used, first the type's full name and then the
            // assembly name; any further parts, such as a version, are ignored.
            string[] assemblyAndNameSpace = roleReader.Split(',');

            if (assemblyAndNameSpace.Length < 2)
                throw new NotImplementedException(Resource.WrongConfigurationForRoleService);

            // Assembly.Load throws if the named assembly cannot be found, and nothing here catches
            // it.
            Assembly a = Assembly.Load(assemblyAndNameSpace[1]);
            // CreateInstance returns null when no type of that name exists, which the check below
            // turns into NotImplementedException. A type that exists but does not implement
            // IRoleReader fails the cast with InvalidCastException instead.
            a_roleService = (IRoleReader)a.CreateInstance(assemblyAndNameSpace[0]);

            if (a_roleService == null)
                throw new NotImplementedException(Resource.RoleServiceNotImplementProperInterface);
        }

        internal static void LoadAccountReader(out IAccountReader a_accountReader)
        {
            if (!IPConfiguration.IsPresent)
            {
                // This is the DeafultAccountReader from Readers.Account, the namespace imported
                // here, not the one from Readers.UserAccount.
                a_accountReader = new DeafultAccountReader();
                return;
            }

            string userAccountReader = IPConfiguration.SoleInstance["UserAccountReader"];
            // With configuration present there is no fallback, so an empty UserAccountReader
            // setting is an error.
            if (String.IsNullOrEmpty(userAccountReader))
                throw new NotImplementedException(Resource.UserAccountServiceNotDefined);

            string[] assemblyAndNameSpace = userAccountReader.Split(',');

            if (assemblyAndNameSpace.Length < 2)
                throw new NotImplementedException(Resource.WrongConfigurationForUserAccService);

            Assembly a = Assembly.Load(assemblyAndNameSpace[1]);
            // The same null and cast rules as for the role reader apply here and in the two
            // methods below.
            a_accountReader = (IAccountReader)a.CreateInstance(assemblyAndNameSpace[0]);

            if (a_accountReader == null)
                throw new NotImplementedException(Resource.UserAccServiceNotImplementProperInterface);
        }

        internal static void LoadUnitReader(out IUnitReader a_unitReader)
        {
            if (!IPConfiguration.IsPresent)
            {
                a_unitReader = new DeafultUnitReader();
                return;
            }

            // The unit reader is configured under the HierarchyReader key.
            string hierarchyReader = IPConfiguration.SoleInstance["HierarchyReader"];
            if (String.IsNullOrEmpty(hierarchyReader))
                throw new NotImplementedException(Resource.HierarchyServiceNotDefined);

            string[] assemblyAndNameSpace = hierarchyReader.Split(',');

            if (assemblyAndNameSpace.Length < 2)
                throw new NotImplementedException(Resource.WrongConfigurationForHierarchyService);

            Assembly a = Assembly.Load(assemblyAndNameSpace[1]);
            a_unitReader = (IUnitReader)a.CreateInstance(assemblyAndNameSpace[0]);

            if (a_unitReader == null)
                throw new NotImplementedException(Resource.HierarchyServiceNotImplementProperInterface);
        }

        internal static void LoadProfileReader(out IProfileReader a_profileReader)
        {
            // If configuration is not defined, default can be used
            if (!IPConfiguration.IsPresent)
            {
                a_profileReader = new DefaultProfileReader();
                return;
            }

            string profileReader = IPConfiguration.SoleInstance["ProfileReader"];
            if (String.IsNullOrEmpty(profileReader))
                throw new NotImplementedException(Resource.ProfileServiceNotDefined);

            string[] assemblyAndNameSpace = profileReader.Split(',');

            if (assemblyAndNameSpace.Length < 2)
                throw new NotImplementedException(Resource.WrongConfigurationForProfileService);

            Assembly a = Assembly.Load(assemblyAndNameSpace[1]);
            a_profileReader = (IProfileReader)a.CreateInstance(assemblyAndNameSpace[0]);

            if (a_profileReader == null)
                throw new NotImplementedException(Resource.ProfileServiceNotImplementProperInterface);
        }
    }
}
