using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace EvveVex
{
    /// <summary>
    /// What the program is and which of its running copies this is. StartMany numbers the copies:
    /// "#N" on the command line asks for copy N, else the lowest free number is taken. Copy N
    /// keeps a named mutex; a start that asks for a running copy hands its command line to it
    /// (OneManyMessage there) and ends.
    /// </summary>
    public static class AppInfo
    {
        private static readonly List<Assembly> _assemblies = new List<Assembly>();
        private static Mutex _mutex;
        private static string[] _args;
        private static string _subject;

        // Called on the UI thread with the lines that a later start of the same copy sent: its
        // folder, its copy number, its program path, then its arguments
        public static Action<string> OneManyMessage;

        public static string Product
        {
            get { return Attribute<AssemblyProductAttribute>(a => a.Product) ?? MainAssembly.GetName().Name; }
        }

        public static string Company
        {
            get { return Attribute<AssemblyCompanyAttribute>(a => a.Company) ?? ""; }
        }

        public static string AppUserDataFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
        }

        // The copy number, "1" until StartMany numbers the copy
        public static string Variant { get; private set; } = "1";

        // The window title: the product, the copy number from the second copy on, the subject
        public static string DefaultTitle
        {
            get
            {
                string title = Variant == "1" ? Product : Product + " #" + Variant;
                return string.IsNullOrEmpty(_subject) ? title : title + " - " + _subject;
            }
        }

        public static void SetSubject(string subject)
        {
            _subject = subject;
        }

        // The n-th argument of the command line (1 is the first), without the "#N" of the copy;
        // "" where there is none
        public static string CmdArg(int n)
        {
            string[] args = Args();
            return n >= 0 && n < args.Length ? args[n] : "";
        }

        private static string[] Args()
        {
            return _args ?? (_args = Args(Environment.GetCommandLineArgs()));
        }

        // The program and its arguments without the "#N" of the copy
        internal static string[] Args(string[] all)
        {
            return all.Take(1).Concat(all.Skip(1).Where(a => CopyNumber(a) == 0)).ToArray();
        }

        // The number of a "#N" argument, else 0
        internal static int CopyNumber(string arg)
        {
            int n;
            return arg.Length > 1 && arg[0] == '#' && int.TryParse(arg.Substring(1), out n) && n > 0 ? n : 0;
        }

        // Assemblies whose settings modules AppWork loads and saves, the program's own the first
        public static void RegAssembly(Type type)
        {
            lock (_assemblies)
            {
                if (_assemblies.Count == 0)
                    _assemblies.Add(MainAssembly);
                if (!_assemblies.Contains(type.Assembly))
                    _assemblies.Add(type.Assembly);
            }
        }

        internal static Assembly[] Assemblies
        {
            get
            {
                RegAssembly(typeof(AppInfo));
                lock (_assemblies)
                    return _assemblies.ToArray();
            }
        }

        private static Assembly MainAssembly
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly; }
        }

        private static string Attribute<T>(Func<T, string> value) where T : Attribute
        {
            var attribute = MainAssembly.GetCustomAttribute<T>();
            return attribute == null || string.IsNullOrEmpty(value(attribute)) ? null : value(attribute);
        }

        /// <summary>
        /// Numbers this copy. forward: a start that asks for a running copy sends it the command
        /// line; exit: such a start ends (else it runs as a new copy with the next free number);
        /// wait: such a start first waits (up to a minute) for that copy to end on what it was
        /// sent (a restart) and then runs as that copy.
        /// </summary>
        public static void StartMany(bool forward = false, bool exit = false, bool wait = false)
        {
            int wanted = Environment.GetCommandLineArgs().Skip(1).Select(CopyNumber).FirstOrDefault(n => n > 0);
            int number = TakeNumber(Product, wanted, out _mutex);
            if (number == 0)
            {
                if (forward)
                    Send(Product + "#" + wanted, string.Join("\n", new[] { Environment.CurrentDirectory, wanted.ToString() }.Concat(Args())));
                for (int i = 0; wait && number == 0 && i < 600; i++)
                {
                    Thread.Sleep(100);
                    number = TakeNumber(Product, wanted, out _mutex);
                }
                if (exit && number == 0)
                    Environment.Exit(0);
                if (number == 0)
                    number = TakeNumber(Product, 0, out _mutex);
            }
            Variant = number.ToString();
            Common.AppDispatcher.Main = Dispatcher.CurrentDispatcher;
            new Thread(() => Listen(Product + "#" + Variant, Common.AppDispatcher.Main)) { IsBackground = true, Name = "OneMany" }.Start();
        }

        /// <summary>
        /// Takes the mutex of copy wanted (0: of the lowest free number) and gives the number; 0
        /// where copy wanted already runs.
        /// </summary>
        internal static int TakeNumber(string product, int wanted, out Mutex mutex)
        {
            for (int n = wanted > 0 ? wanted : 1; ; n++)
            {
                bool created;
                mutex = new Mutex(true, "Local\\" + product + "#" + n, out created);
                if (created)
                    return n;
                mutex.Dispose();
                mutex = null;
                if (wanted > 0)
                    return 0;
            }
        }

        private static void Send(string pipe, string text)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", pipe, PipeDirection.Out))
                {
                    client.Connect(2000);
                    using (var writer = new StreamWriter(client))
                        writer.Write(text);
                }
            }
            catch (Exception e)
            {
                Common.Trace.WriteLine("StartMany: " + e.Message);
            }
        }

        private static void Listen(string pipe, Dispatcher dispatcher)
        {
            try
            {
                while (true)
                {
                    using (var server = new NamedPipeServerStream(pipe, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        string text = new StreamReader(server).ReadToEnd();
                        dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (OneManyMessage != null)
                                OneManyMessage(text);
                        }));
                    }
                }
            }
            catch (Exception e)
            {
                Common.Trace.WriteLine("OneMany: " + e.Message);
            }
        }
    }

    /// <summary>
    /// The program's saved settings: SaveData.xml in the save folder holds, for each assembly
    /// given to AppInfo.RegAssembly, the data of its settings modules (the static Instance of each
    /// AppModule class there).
    /// </summary>
    public static class AppWork
    {
        public const string SaveFileName = "SaveData.xml";
        private static SaveFileXml _file;

        public static string SaveFolder { get; private set; } = Environment.CurrentDirectory;

        // Loads the saved data of the copy (a sub-folder per copy number) into the modules
        public static void Start(string folder)
        {
            SaveFolder = Path.Combine(folder, AppInfo.Variant);
            _file = new SaveFileXml(Path.Combine(SaveFolder, SaveFileName));
            if (File.Exists(_file.FileName))
                _file.Load();
            foreach (AppModule module in Modules())
                _file.GetPartition(module.Assembly).Add(module);
        }

        public static void Save()
        {
            if (_file != null)
                _file.Save();
        }

        // Types that can't load here (e.g. of a missing UI library) are no modules
        private static bool IsModule(Type type)
        {
            try
            {
                return typeof(AppModule).IsAssignableFrom(type) && !type.ContainsGenericParameters;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static IEnumerable<AppModule> Modules()
        {
            foreach (Assembly assembly in AppInfo.Assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types.Where(IsModule))
                {
                    const BindingFlags Static = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
                    FieldInfo field = type.GetField("Instance", Static);
                    PropertyInfo property = field == null ? type.GetProperty("Instance", Static) : null;
                    var module = (field != null ? field.GetValue(null) : property != null ? property.GetValue(null) : null) as AppModule;
                    if (module != null)
                        yield return module;
                }
            }
        }
    }

    /// <summary>
    /// Runs actions on the UI thread's dispatcher timer (from any thread). DoOnce and DoForever run an action after
    /// a delay (and then each period); DoWhile runs a test each period until it gives false;
    /// DoEach runs a sequence one step per tick, so the UI is drawn between its steps.
    /// </summary>
    public class AppTimer
    {
        private readonly DispatcherTimer _timer;
        private readonly Func<bool> _step;

        // The timer stops for good before its next step
        public bool IsCancelled;

        // Steps are skipped while this is set
        public bool IsPaused;

        private AppTimer(Func<bool> step, double delay, double period)
        {
            _step = step;
            _timer = new DispatcherTimer(DispatcherPriority.Normal, Common.AppDispatcher.Dispatcher) { Interval = TimeSpan.FromSeconds(Math.Max(0, delay)) };
            _timer.Tick += (s, e) => Tick(period);
            _timer.Start();
        }

        private void Tick(double period)
        {
            _timer.Interval = TimeSpan.FromSeconds(Math.Max(0.001, period));
            bool more = false;
            try
            {
                more = !IsCancelled && (IsPaused || _step());
            }
            finally
            {
                // A step that fails ends the timer; the error goes on to the program
                if (!more || IsCancelled)
                {
                    IsCancelled = true;
                    _timer.Stop();
                }
            }
        }

        public static AppTimer DoOnce(Action action, double delay = 0)
        {
            return new AppTimer(() => { action(); return false; }, delay, 0);
        }

        public static AppTimer DoForever(Action action, double period, double delay = 0)
        {
            return new AppTimer(() => { action(); return true; }, delay, period);
        }

        public static AppTimer DoWhile(Func<bool> test, double period, double delay = 0)
        {
            return new AppTimer(test, delay, period);
        }

        public static AppTimer DoEach(IEnumerable<object> steps, double period = 0)
        {
            IEnumerator<object> e = steps.GetEnumerator();
            return new AppTimer(e.MoveNext, 0, period);
        }
    }
}

namespace Common
{
    /// <summary>
    /// Runs an action later on the UI thread (the thread that started the program with
    /// AppInfo.StartMany, else this thread).
    /// </summary>
    public static class AppDispatcher
    {
        internal static Dispatcher Main;

        public static Dispatcher Dispatcher
        {
            get { return Main ?? Dispatcher.CurrentDispatcher; }
        }

        public static DispatcherOperation BeginInvoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return Dispatcher.BeginInvoke(action, priority);
        }
    }
}
