using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace BelleNex
{
	/// <summary>
	/// Start of the program. App runs in a second AppDomain that gets the data App reads
	/// (AppEntryPath and the data folders); one instance runs at a time: a second start hands its
	/// command ("start", "stop" or none = show the window) to the running instance through the
	/// handlers App publishes as AppDomain data, and exits. App is started again in a new domain
	/// when it exits with code 1000 after a language change.
	/// </summary>
	internal static class Launcher
	{
		private const string InstanceName = @"Local\Privador.AutoNormalizer";
		private const int RestartExitCode = 1000;
		private static readonly string[] _handlers = { "nextInstanceHandler", "StartProcessingHandler", "StopProcessingHandler" };

		[STAThread]
		private static int Main(string[] args)
		{
			// In the App domain the same entry point runs App itself.
			if(!AppDomain.CurrentDomain.IsDefaultAppDomain())
			{
				App app = new App();
				app.InitializeComponent();
				return app.Run();
			}

			int command = ParseCommand(args);
			bool firstInstance;
			using(Mutex mutex = new Mutex(true, InstanceName, out firstInstance))
			{
				if(!firstInstance)
				{
					EventWaitHandle signal;
					if(EventWaitHandle.TryOpenExisting(InstanceName + "." + _handlers[command], out signal))
					{
						using(signal)
							signal.Set();
					}
					return 0;
				}

				EventWaitHandle[] signals = new EventWaitHandle[_handlers.Length];
				for(int i = 0; i < signals.Length; i++)
					signals[i] = new EventWaitHandle(false, EventResetMode.AutoReset, InstanceName + "." + _handlers[i]);
				// A start or stop given to the first instance is handed on once App is up.
				if(command != 0)
					signals[command].Set();

				int exitCode;
				do
				{
					exitCode = RunApp(signals);
				}
				while(exitCode == RestartExitCode);

				foreach(EventWaitHandle signal in signals)
					signal.Dispose();
				return exitCode;
			}
		}

		private static int ParseCommand(string[] args)
		{
			foreach(string arg in args)
			{
				string a = arg.TrimStart('/', '-').ToLowerInvariant();
				if(a == "start")
					return 1;
				if(a == "stop")
					return 2;
			}
			return 0;
		}

		private static int RunApp(EventWaitHandle[] signals)
		{
			string entryPath = Assembly.GetEntryAssembly().Location;
			string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Privador", "AutoNormalizer") + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(dataFolder);

			AppDomainSetup setup = new AppDomainSetup
			{
				ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase,
				ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
			};
			AppDomain domain = AppDomain.CreateDomain("BelleNex", null, setup);
			domain.SetData("AppEntryPath", entryPath);
			domain.SetData("ApplicationPrivatesFolder", dataFolder);
			domain.SetData("DataDirectory", dataFolder);
			domain.SetData("ApplicationSettingsFolder", dataFolder);

			ManualResetEvent finished = new ManualResetEvent(false);
			Thread listener = new Thread(() => Listen(domain, signals, finished)) { IsBackground = true };
			listener.Start();
			try
			{
				int exitCode = domain.ExecuteAssembly(entryPath);
				// Exit code 1000 restarts only when App set the language-change flag.
				if(exitCode == RestartExitCode && !true.Equals(domain.GetData("restart-for-change-localization")))
					exitCode = 0;
				return exitCode;
			}
			finally
			{
				finished.Set();
				listener.Join();
				finished.Dispose();
				AppDomain.Unload(domain);
			}
		}

		private static void Listen(AppDomain domain, EventWaitHandle[] signals, WaitHandle finished)
		{
			WaitHandle[] handles = new WaitHandle[signals.Length + 1];
			signals.CopyTo(handles, 0);
			handles[signals.Length] = finished;
			CrossAppDomainDelegate[] posts = { PostNextInstance, PostStartProcessing, PostStopProcessing };
			for(int i; (i = WaitHandle.WaitAny(handles)) < signals.Length;)
			{
				// App publishes its handlers from its static constructor; a signal that comes
				// earlier waits for them.
				while(domain.GetData(_handlers[i]) == null)
				{
					if(finished.WaitOne(100))
						return;
				}
				domain.DoCallBack(posts[i]);
			}
		}

		private static void PostNextInstance() { Post(_handlers[0]); }
		private static void PostStartProcessing() { Post(_handlers[1]); }
		private static void PostStopProcessing() { Post(_handlers[2]); }

		/// <summary>
		/// Runs in the App domain on the listener thread: the handler touches windows, so it is
		/// queued to App's dispatcher, after start-up has finished.
		/// </summary>
		private static void Post(string handlerName)
		{
			CrossAppDomainDelegate handler = (CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData(handlerName);
			Application app;
			for(int n = 0; (app = Application.Current) == null; n++)
			{
				if(n == 100)
					return;
				Thread.Sleep(50);
			}
			app.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, handler);
		}
	}
}
