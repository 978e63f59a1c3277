/*
 * Starts the tray application: it creates a WPF Application that ends only on an explicit call,
 * runs the startup sequence, and in its finally block disposes the app context and shuts WPF down.
 * Startup checks for an earlier instance, ensures the settings key exists, applies the UI culture,
 * then checks the SPC API library and starts the DPM and SpeechAir controls before entering the
 * message loop. A failed step hides the notify icon and returns, and an unexpected exception is
 * logged and reported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Zentevik.DpmConnectForMinoza.Properties;
using Zentevik.GALNENIA.SpeechExec;

namespace Zentevik.DpmConnectForMinoza
{
	internal static class DpmConnectForMinozaMainClass
	{
		internal const string DpmConnectForMinozaRootRegistryKey = @"SOFTWARE\Zentevik Speech\DpmConnectForMinoza\";

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			Trace.LogEnter("DpmConnectForMinozaMainClass", "Main");

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			var helper = new DpmConnectForMinozaHelper();

			var appContext = new DpmConnectAppContext(helper);
			try
			{
				CreateWpfApplication();

				StartDpmConnectForMinoza(appContext, helper);
			}
			finally
			{
				appContext.Dispose();

				ShutdownWpfApplication();
			}
		}

		internal static void StartDpmConnectForMinoza(DpmConnectAppContext appContext, DpmConnectForMinozaHelper helper)
		{
			try
			{
				if (appContext.RunningInstance == null) return;
				// Only the first instance continues; a second start logs and exits without a
				// message loop.
				if (!appContext.RunningInstance.IsFirst)
				{
					Trace.Log("A Connect for Minoza instance is already running.");
					return;
				}

				// RegistryManager only opens the settings key, so it is created here before anything
				// reads or saves a setting.
				using (Registry.CurrentUser.CreateSubKey(DpmConnectForMinozaRootRegistryKey))
				{
				}

				CultureInfo cultureInfo = appContext.RunningInstance.GetUICultureInfo(new RegistryManager());
#pragma warning disable 618
				Thread.CurrentThread.CurrentUICulture = cultureInfo;
#pragma warning restore 618
				// The culture is applied to the thread before the UI is built, so resource
				// strings, including the error texts below, come out in that language.
				appContext.InitializeUI(cultureInfo.TwoLetterISOLanguageName);

				if (!appContext.RunningInstance.CheckSpcApiDll())
				{
					appContext.HideNotifyIcon();
					return;
				}

				try
				{
					// A missing module surfaces as FileNotFoundException and gets a message naming
					// dpmctrl.dll; other exceptions fall to the outer catch with the generic
					// cannot-start text.
					if (!appContext.RunningInstance.InitializeDpmControl(new DpmController()))
					{
						appContext.HideNotifyIcon();
						return;
					}
				}
				catch (FileNotFoundException ex)
				{
					Trace.LogError(ex);

					helper.ShowError(
						string.Format(CultureInfo.CurrentUICulture
							, Resources.ErrorModuleCannotBeFound
							, "dpmctrl.dll")
						);
					appContext.HideNotifyIcon();
					return;
				}
				var window = new Form();

				if (!appContext.RunningInstance.InitializeSpeechAirControl()) { appContext.HideNotifyIcon(); return; }

				Application.Run(appContext);
			}
			catch (Exception ex)
			{
				Trace.LogError(ex);

				helper.ShowError(
					string.Format(CultureInfo.CurrentUICulture
						, Resources.ErrorProductCannotBeStarted
						, Resources.TextProductName)
					);
			}
		}

		private static void CreateWpfApplication()
		{
			Trace.LogEnter("DpmConnectForMinozaMainClass", "CreateWpfApplication");

			// Create a dummy application.
			var application = new System.Windows.Application();
			// With OnExplicitShutdown the WPF application stays alive as windows close; only
			// ShutdownWpfApplication ends it.
			application.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
		}

		private static void ShutdownWpfApplication()
		{
			Trace.LogEnter("DpmConnectForMinozaMainClass", "ShutdownWpfApplication");

			// Relies on Application.Current having been set by CreateWpfApplication.
			System.Windows.Application.Current.Shutdown();
		}
	}
}
