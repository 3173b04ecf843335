/*
 * Starts the application: it shows a startup UI, hooks crash handlers if
 * CrashHandler.HandleCrashes allows, then prepares the UI, product and licensing. It then either
 * runs a validation pass over ".sbf", ".dxf" and ".dwg" files, or lets the controller start up and
 * opens the main window. Crash handlers log the active graphic view, report the exception and end
 * the process.
 */
using System;
using System.Windows;
using IXRARIX.Core.Utility;
using IXRARIX.Data.Management;
using IXRARIX.ShapeBuilder.Management;
using IXRARIX.Licensing;
using IXRARIX.UI.Controls;
using IXRARIX.UI.Graphics;
using IXRARIX.UI.Utilities;
using IXRARIX.ShapeBuilder.Data;
using System.IO;
using IXRARIX.UI.Validation;
using IXRARIX.ShapeBuilder.Validation;

namespace IXRARIX.ShapeBuilder
{
	public partial class App : Application
	{
		StartupUI<Change> StartUp;

		/// <summary>
		/// This throws NullReferenceException if read before OnStartup assigns StartUp.
		/// </summary>
		public BinaryReader UIStream { get { return StartUp.Reader; } }

		void OnStartup(object sender, StartupEventArgs e)
		{
			StartUp = new StartupUI<Change>("ShapeBuilder");

			if (CrashHandler.HandleCrashes())
			{
				Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
				AppDomain.CurrentDomain.UnhandledException += OnUnhandledExceptionEventHandler;
			}

			// In this mode, closing StartUp does not end the application before MainWindow
			// appears; only Shutdown or Environment.Exit does.
			Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
			UIAssignment.SetUI();
			SB.ConstructProduct();
			LicensingServices.CommercialStartup(false);

			if (Validator.Process.WantValidationMode(e.Args))
			{
				StartUp.Close();
				SB.Controller.SetUI(SBValidationUI.Instance);
				SB.Controller.Startup(null);
				SBActions.AddCommands();
				Validator.Process.RunValidation(Controller<ShapeProject, Change>.ProductName, SBActions.Open, ".sbf", ".dxf", ".dwg");
			}
			else
			{
				SB.Controller.SetUI(StartUp);

				// If the controller returns LaunchAction.Exit, the app shuts down before any main
				// window is created.
				if (SB.Controller.Startup(e.Args) == LaunchAction.Exit)
				{
					Shutdown();
					return;
				}

				StartUp.Close();
				var main = new MainWindow();

				MainWindow = main;
				main.Show();
				LicensingServices.ShowStartupUI(main);
			}
		}

		protected override void OnExit(ExitEventArgs e)
		{
			LicensingServices.OnExit();
		}

		private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			SendCrashReport(e.Exception);
		}

		private void OnUnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
		{
			// If ExceptionObject is not an Exception, null is passed on.
			SendCrashReport(e.ExceptionObject as Exception);
		}

		private void SendCrashReport(Exception ex)
		{
			// Unsubscribing first keeps an exception raised while reporting from coming back into
			// this handler.
			Current.DispatcherUnhandledException -= OnDispatcherUnhandledException;
			Log.Error(string.Format("Crash: Graphic view is {0}", BaseGraphics.ActiveViewType));
			SB.Controller.ReportCrash(ex);
			Environment.Exit(-1);
		}
	}
}
