/*
 * Entry point that records unhandled exceptions, reads the startup flags, sets up logging and
 * makes the executable's folder the working directory. It then either runs the engine
 * interactively in console mode or hands one SollenixService to the Windows service host. Both
 * paths start and stop the same ServiceLocator.Instance.
 */
using System;
using System.ServiceProcess;
using Sollenix.Commons.Lang;
using Sollenix.Domain;
using Sollenix.Service;

namespace JalroNor
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Subscribed first, so exceptions thrown by the later startup steps, or on other
            // threads, are still written as fatal log entries.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            // Must run before SetLogLevel and the mode check, which both read the flags it parses.
            StartupFlags.Initialize(args);

            SetLogLevel();

            using (TimeWatcher.Start("Base init: ")) 
            {
                // The placeholders are swapped on purpose: {1} is the current directory and {0}
                // the base directory, so the message reads "from old to new".
                Logger.Info("Setting CurrentDir from {1} to {0}", AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory);
                Logger.Info("Application version is {0}", "5.10.1167.5997");
                Logger.Flush();

                // Relative paths used after this point resolve against the executable's folder,
                // whatever directory the process was launched from.
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }

            using (TimeWatcher.Start("Select working type: ")) 
            {
                // Console mode returns here, so ServiceBase.Run is never reached in that mode.
                if (StartupFlags.ConsoleMode)
                {
                    GoToConsoleMode();
                    return;
                }
            }

            Logger.Info("Run as Windows service.");
            var servicesToRun = new ServiceBase[]
                {
                    new SollenixService()
                };
            
            // Blocks until the service host ends, with OnStart and OnStop called by the host
            // rather than from here.
            ServiceBase.Run(servicesToRun);
        }

        private static void GoToConsoleMode()
        {
            
            try
            {
                Console.WriteLine("Try to run service in console mode ...");
                ServiceLocator.Instance.Start();
                Console.WriteLine("Running.");
            }
            catch (Exception ex)
            {
                // A start failure is only printed, so the loop below and the stop attempt still
                // run.
                Console.WriteLine(ex);
            }

            // Keeps the engine running until the exact line "close" is typed or input ends; it runs
            // even if start failed, so stop is always attempted.
            while (Console.ReadLine() is string line && line != "close")
            {
            }

            try
            {
                Console.WriteLine("Try to stop service...");
                ServiceLocator.Instance.Stop();
                Console.WriteLine("Service has been stopped.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Stopping service has been failed with error:");
                Console.WriteLine(ex);
                // Waits for one more input line so the error stays visible before the process
                // exits.
                Console.ReadLine();
            }
        }

        private static void SetLogLevel()
        {
            Logger.Location = Locations.ServiceLogDirectory;
            Logger.AutoFlush = true;
            // Verbose in every mode at this point; in service mode, OnStart may lower it again
            // from the service arguments.
            Logger.Level = System.Diagnostics.TraceLevel.Verbose;
            if (StartupFlags.DebugMode)
            {
                // The debug flag only raises the log size cap, because the level is already
                // Verbose.
                Logger.MaxSize = 104857600; //100 MB
            }

            Logger.ClearLogs(3);
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exc = e.ExceptionObject as Exception;
            Logger.Fatal("Unhandled exception: {0}", exc.FormatException());
            Logger.Flush();
        }
    }
}
