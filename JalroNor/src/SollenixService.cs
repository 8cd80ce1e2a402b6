/*
 * Hosts the engine as a Windows service. The constructor creates a worker thread and an
 * unsignalled stop event. OnStart sets logging from the service arguments and starts the worker,
 * which starts ServiceLocator.Instance and then blocks on the event. OnStop and OnShutdown both go
 * through StopSollenixService, which stops the engine and then sets the event, so the worker logs
 * completion and exits.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Sollenix.Commons.Lang;
using System.ComponentModel;
using ServiceLocator = Sollenix.Service.ServiceLocator;

namespace JalroNor
{
    public class SollenixService : ServiceBase
    {
        /// <summary>
        /// Created once per instance; a Thread can be started only once, so each instance supports
        /// a single OnStart.
        /// </summary>
        private readonly Thread m_MainThread;
        private readonly AutoResetEvent m_ServiceStopEvent;
        private IContainer components;

        public SollenixService()
        {
            Logger.Info("Initialize sollenix service");
            Logger.Flush();
            m_MainThread = new Thread(StartSollenixService);
            // Starts unsignalled, so the worker waits until StopSollenixService sets it once.
            m_ServiceStopEvent = new AutoResetEvent(false);
            InitializeComponent();
            Logger.Info("Initialize sollenix service complete");
        }

        /// <summary>
        /// Runs on m_MainThread, so OnStart returns without waiting for the engine to finish
        /// starting; an exception from Start here is not caught on this thread.
        /// </summary>
        private void StartSollenixService()
        {
            Logger.Info("Service initialized");
            ServiceLocator.Instance.Start();
            Logger.Info("Service started");
            // Blocks here until StopSollenixService sets the event, which keeps the thread alive
            // for the service's lifetime.
            m_ServiceStopEvent.WaitOne();
            Logger.Info("Service has been successfully stopped.");
        }

        private void StopSollenixService()
        {
            try
            {
                Logger.Info("Service is stopping.");

                ServiceLocator.Instance.Stop();
            }
            catch (Exception e)
            {
                // The stop error is logged and not rethrown, so OnStop and OnShutdown complete
                // normally when the engine fails to stop.
                Logger.Warn("Error on service stop: {0}.", e.FormatException());
            }
            finally
            {
                // Set even when Stop throws, so the worker thread always ends.
                m_ServiceStopEvent.Set();
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                base.OnStart(args);
                Logger.Info("Starting service");

                if (args != null && args.Length > 0)
                {
                    // Wraps each argument in braces, so ["/debug", "x"] is logged as
                    // "{/debug}{x}".
                    Logger.Info(
                        "Arguments for service: {0}",
                        args.AsEnumerable().Aggregate(string.Empty, (current, next) => current + "{" + next + "}"));

                    Logger.Flush();
                }

                // Overrides the Verbose level set in Program: it becomes Error unless "/debug" is
                // present. Null arguments leave the earlier setting unchanged.
                SetLogLevel(args);
                m_MainThread.Start();
            }
            catch (Exception ex)
            {
                Logger.Fatal("Error on service start {0}", ex.FormatException());

                // Rethrown so the service host sees the start as failed.
                throw;
            }
        }

        protected override void OnStop()
        {
            try
            {
                base.OnStop();
                StopSollenixService();
            }
            catch (Exception ex)
            {
                Logger.Fatal("Error on service start {0}", ex.FormatException());

                throw;
            }
        }

        protected override void OnShutdown()
        {
            try
            {
                base.OnShutdown();
                // Shutdown follows the same stop path as OnStop, so the engine is stopped and the
                // worker released either way.
                StopSollenixService();
            }
            catch (Exception ex)
            {
                Logger.Fatal("Error on service shutdown {0}", ex.FormatException());

                throw;
            }
        }

        private static void SetLogLevel(string[] args)
        {
            if (args == null)
            {
                return;
            }

            // Array.IndexOf uses default string equality, so only the exact, case-sensitive token
            // "/debug" matches.
            bool isVerbose = Array.IndexOf(args, "/debug") >= 0;
            if (isVerbose)
            {
                Logger.MaxSize = 100 * 1024 * 1024;
                Logger.Level = System.Diagnostics.TraceLevel.Verbose;
            }
            else
            {
                Logger.Level = System.Diagnostics.TraceLevel.Error;
            }
        }


        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only on an explicit Dispose, not when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Sollenix service";
        }

    }

}
