/*
 * Holds the user's offer choices as static flags. When called, it runs the partner's setup from
 * the bundle's source folder, with a switch for each chosen item. ApplyPromo reads the flags at
 * the moment it runs, so they must be set before it is queued. IsPromoApplied turns true once the
 * setup has been started, not when it finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GarsaZa.Commons;

namespace GarsaZa.Promo
{
    /// <summary>
    /// The partner offer: the user's four choices, and the partner's setup program that carries
    /// them out when it lies beside the bundle.
    /// </summary>
    public static class YandexPromoEngine
    {
        private const string SETUP_NAME = "YandexSetup.exe";

        public static bool InstallBrowser { get; set; }

        public static bool InstallElements { get; set; }

        public static bool InstallManager { get; set; }

        public static bool SetSearch { get; set; }

        public static bool IsPromoApplied { get; private set; }

        public static bool IsYandexPromoApplies()
        {
            // The offer applies only when the setup file sits in the folder the bundle was started
            // from.
            return File.Exists(GetSetupPath());
        }

        /// <summary>
        /// A WaitCallback: starts the setup quietly with one switch per choice that is on.
        /// </summary>
        public static void ApplyPromo(object state)
        {
            try
            {
                var switches = new List<string>();
                if (InstallBrowser)
                {
                    switches.Add("/browser");
                }

                if (InstallElements)
                {
                    switches.Add("/elements");
                }

                if (InstallManager)
                {
                    switches.Add("/manager");
                }

                if (SetSearch)
                {
                    switches.Add("/search");
                }

                // With nothing chosen or no setup file, nothing runs and IsPromoApplied keeps its
                // value.
                if (switches.Count == 0 || !IsYandexPromoApplies())
                {
                    SollenixBootstrap.Instance.Logger.Message("Promo not applied.");
                    return;
                }

                // Runs hidden and does not wait; with browser and search chosen, the arguments are
                // "/browser /search".
                WindowsTools.ExecuteCommand(GetSetupPath(), StringUtils.Join(" ", switches.ToArray()), false, 0, true);
                IsPromoApplied = true;
                SollenixBootstrap.Instance.Logger.Message("Promo applied.");
            }
            catch (Exception ex)
            {
                // An exception escaping a thread-pool callback would end the process, so any
                // failure is only logged.
                SollenixBootstrap.Instance.Logger.Message("Error on apply promo: {0}.", ex);
            }
        }

        private static string GetSetupPath()
        {
            var source = SollenixBootstrap.Instance.BurnUtils.GetStringBurnVariable(Constants.WIX_BUNDLE_ORIGINAL_SOURCE);
            return Path.Combine(Path.GetDirectoryName(source), SETUP_NAME);
        }
    }
}
