/*
 * Decides how the executable runs: with no arguments it hands a new TService to ServiceBase.Run,
 * otherwise it maps a single switch to a ServiceManagerCommand and passes it to a new
 * ServiceManager, printing usage when the switch is not recognised.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceProcess;
using IService=RentaRel.Framework.Environment.IService;

namespace RentaRel.Framework.Environment
{
    public static class ServiceManagerDriver<TService> where TService : ServiceBase, IService, new()
    {
        /// <summary>
        /// Maps each accepted switch to its command and also supplies the lines that PrintUsage
        /// prints.
        /// </summary>
        private static readonly Dictionary<string, ServiceManagerCommand> Sm_commands = new Dictionary<string, ServiceManagerCommand> {
            {"-console", ServiceManagerCommand.Application},
            {"-install", ServiceManagerCommand.Install},
            {"-uninstall", ServiceManagerCommand.UnInstall},
            {"-start", ServiceManagerCommand.Start},
            {"-stop", ServiceManagerCommand.Stop},
        };

        /// <summary>
        /// With no arguments the process was started by the Service Control Manager, so it runs as
        /// a service.
        /// </summary>
        public static void Run(string[] a_args)
        {
            if (a_args.Length == 0) {
                RunService();
                return;
            }

            ServiceManagerCommand command;
            if (!TryParseCommandLine(a_args, out command)) {
                PrintUsage();
                return;
            }
            // A fresh manager is created for each run and reads its service names from settings in
            // its constructor.
            new ServiceManager<TService>().RunCommand(command);
        }

        private static void PrintUsage()
        {
            string processName = Assembly.GetExecutingAssembly().ManifestModule.Name;
            Console.WriteLine();
            Console.WriteLine("Use:");
            foreach (var pair in Sm_commands)
                Console.WriteLine("  " + processName + " " + pair.Key);
            Console.WriteLine();
            Console.WriteLine("Press any key");
            // ReadKey blocks until a key is pressed before Run returns.
            Console.ReadKey();
        }

        private static void RunService()
        {
            ServiceBase.Run(new TService());
        }

        private static bool TryParseCommandLine(string[] a_args, out ServiceManagerCommand a_command)
        {
            // Unknown is assigned first because an out parameter must be set on every return path.
            a_command = ServiceManagerCommand.Unknown;

            // Exactly one argument is accepted; the match is case-sensitive.
            if (a_args.Length > 1)
                return false;

            // Run handles an empty array first, so index 0 exists when this is called from there.
            string arg = a_args[0];
            if (Sm_commands.ContainsKey(arg)) {
                a_command = Sm_commands[arg];
                return true;
            }

            return false;
        }
    }
}
