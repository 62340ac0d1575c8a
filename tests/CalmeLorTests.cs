using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using ConfigFile;
using Microsoft.Win32;
using MireTo;
using SWTOOLS;
using Xunit;

namespace Tests
{
    public class CalmeLorTests
    {
        const string Url = "opcda:///Test.Simulation/";

        /// <summary>
        /// Runs CalmeLor.exe in an application domain of its own as mono-service does: its Main hands
        /// the service to ServiceBase.Run, which passes it to the RunService hook set here; OnStart,
        /// OnStop and the timer handlers are then called on that service.
        /// </summary>
        public class ServiceHost : MarshalByRefObject
        {
            ServiceBase service;

            public void Run(string exe)
            {
                FieldInfo hook = typeof(ServiceBase).GetField("RunService", BindingFlags.Static | BindingFlags.NonPublic);
                hook.SetValue(null, Delegate.CreateDelegate(hook.FieldType, this, "Take"));
                AppDomain.CurrentDomain.ExecuteAssembly(exe);
            }

            public void Take(ServiceBase[] services) { service = services[0]; }

            public void Call(string method, object[] args)
            {
                try
                {
                    service.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
            }

            object Field(string name)
            {
                return service.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
            }

            Process Proc { get { return (Process)Field("Proc"); } }

            /// <summary>
            /// the client process the service started last: its id (0 for none), whether it ended and how
            /// </summary>
            public int ClientId { get { return Proc == null ? 0 : Proc.Id; } }
            public bool ClientExited { get { return Proc.HasExited; } }
            public int ClientExitCode { get { return Proc.ExitCode; } }

            /// <summary>
            /// ends the service's timers (after a running callback), then a client still running
            /// </summary>
            public void End()
            {
                if (service == null)
                    return;
                foreach (string timer in new[] { "WatchdogTimer", "ApplicationRunCheckTimer" })
                {
                    using (ManualResetEvent done = new ManualResetEvent(false))
                    {
                        ((Timer)Field(timer)).Dispose(done);
                        done.WaitOne(60000);
                    }
                }
                if (Proc != null && !Proc.HasExited)
                {
                    Process.Start("kill", "-CONT " + Proc.Id).WaitForExit();
                    Proc.Kill();
                    Proc.WaitForExit(10000);
                }
            }
        }

        /// <summary>
        /// A system for the service: a client configuration (one item read every second) and the
        /// simulated server. The service starts PROGRAMDIR\FRAKONET-OPC-CLIENT\GarnenoOpcClient.exe
        /// (LayClient), which finds its assemblies through MONO_PATH as under start.sh; the tests run
        /// under Xvfb, so the client has a display.
        /// </summary>
        class ServiceSystem : IDisposable
        {
            public readonly string SystemDir = TestSystem.NewSystemDir();
            public string ClientDir { get { return SystemDir + "PROGRAM/FRAKONET-OPC-CLIENT/"; } }
            public ServiceHost Service;
            AppDomain domain;
            readonly Dictionary<string, string> oldEnvironment = new Dictionary<string, string>();

            public ServiceSystem()
            {
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey("SOFTWARE\\GARNENO\\SYSTEM"))
                    rk.SetValue("PROGRAMDIR", SystemDir + "PROGRAM/");
                Directory.CreateDirectory(ClientDir);
                OPCCLIENT_SETTINGS config = OPCCLIENT_SETTINGS.Create_OpcClientSettings();
                config.OpcServers.Add(new OPCSERVER(Url));
                config.DataPoints.Add(new DATAPOINT { OpcItem = "A.Temp", TimeEvent_Id = 1, OpcServer_Id = 1, DS_Id = 5, GR_Id = 1, Unit = "°C" });
                Directory.CreateDirectory(SystemDir + "KONFIGPRGDATA/TELTATEC-OPC-CLIENT");
                Assert.Null(Config_File.SaveToFile(FOpcTools.GetOpcClientConfigFileName(), config));
                File.WriteAllLines(SystemDir + "SIMULATION.INI", new[] { "[" + Url + "]", "A.Temp = 20.5 0.5" });
                SetEnvironment("OPCTOOLBOX_SIMULATION", SystemDir + "SIMULATION.INI");
                SetEnvironment("MONO_PATH", AppDomain.CurrentDomain.BaseDirectory);
            }

            void SetEnvironment(string name, string value)
            {
                oldEnvironment[name] = Environment.GetEnvironmentVariable(name);
                Environment.SetEnvironmentVariable(name, value);
            }

            public void LayClient()
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarnenoOpcClient.exe"), ClientDir + "GarnenoOpcClient.exe");
            }

            /// <summary>
            /// runs the service's Main and its OnStart, as mono-service does
            /// </summary>
            public void Start()
            {
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalmeLor.exe");
                domain = AppDomain.CreateDomain("CalmeLor", null, new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationFile = exe + ".config"
                });
                Service = (ServiceHost)domain.CreateInstanceAndUnwrap(typeof(ServiceHost).Assembly.FullName, typeof(ServiceHost).FullName);
                Service.Run(exe);
                Service.Call("OnStart", new object[] { new string[0] });
            }

            /// <summary>
            /// waits until the client the service started last runs (another than `before`) and has
            /// set up its INI mailbox (INFO written); returns its process id
            /// </summary>
            public int WaitForClient(int before, int seconds)
            {
                int id = 0;
                Wait(() => (id = Service.ClientId) != 0 && id != before && !Service.ClientExited
                    && FOpcTools.ReadInfo(out string info) == null && !string.IsNullOrEmpty(info), seconds, "the client");
                return id;
            }

            public void Wait(Func<bool> condition, int seconds, string what)
            {
                Stopwatch sw = Stopwatch.StartNew();
                while (!condition())
                {
                    if (sw.Elapsed.TotalSeconds > seconds)
                        throw new System.TimeoutException("waiting for " + what);
                    Thread.Sleep(100);
                }
            }

            public static void Signal(string signal, int id)
            {
                Process.Start("kill", "-" + signal + " " + id).WaitForExit();
            }

            /// <summary>
            /// sets the INI file's last write back, as when the client stopped writing it
            /// </summary>
            public void AgeIni(int seconds)
            {
                File.SetLastWriteTimeUtc(FOpcTools.GetOpcClientIniFileName(), DateTime.UtcNow.AddSeconds(-seconds));
            }

            public int IniCloseRequested()
            {
                List<string> ini;
                Assert.Null(FOpcTools.ReadIni(FOpcTools.GetOpcClientIniFileName(), out ini));
                Assert.True(swtools.INI_GetInteger(ini, "CONTROL", "CloseRequested", out int value));
                return value;
            }

            public void Dispose()
            {
                if (domain != null)
                {
                    Service.End();
                    AppDomain.Unload(domain);
                }
                foreach (var v in oldEnvironment)
                    Environment.SetEnvironmentVariable(v.Key, v.Value);
                try { Directory.Delete(SystemDir, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void Service_StartsTheClient_StopAsksItToCloseThroughTheIni()
        {
            using (ServiceSystem sys = new ServiceSystem())
            {
                sys.LayClient();
                sys.Start();
                sys.WaitForClient(0, 30);

                Stopwatch sw = Stopwatch.StartNew();
                sys.Service.Call("OnStop", new object[0]);
                // the client ended itself on the request (no kill after 20 s) and took the request
                Assert.True(sys.Service.ClientExited);
                Assert.InRange(sw.Elapsed.TotalSeconds, 0, 15);
                Assert.Equal(0, sys.Service.ClientExitCode);
                Assert.Equal(0, sys.IniCloseRequested());
            }
        }

        [Fact]
        public void KilledClient_IsRestartedByTheRunCheck_AlsoAfterARestart()
        {
            using (ServiceSystem sys = new ServiceSystem())
            {
                sys.LayClient();
                sys.Start();
                int first = sys.WaitForClient(0, 30);
                ServiceSystem.Signal("KILL", first);
                int second = sys.WaitForClient(first, 20);
                ServiceSystem.Signal("KILL", second);
                sys.WaitForClient(second, 20);
            }
        }

        [Fact]
        public void StaleIni_WatchdogRestartsTheClient_KillingItWhenItDoesNotClose()
        {
            using (ServiceSystem sys = new ServiceSystem())
            {
                sys.LayClient();
                sys.Start();
                int hung = sys.WaitForClient(0, 30);
                // a hung client: it writes no more INI and does not answer the close request
                ServiceSystem.Signal("STOP", hung);
                sys.AgeIni(60);

                sys.Service.Call("Watchdog", new object[] { null });
                Assert.Throws<ArgumentException>(() => Process.GetProcessById(hung));
                sys.WaitForClient(hung, 20);
            }
        }

        [Fact]
        public void FailedFirstStart_NextWatchdogRestartStartsTheClient()
        {
            using (ServiceSystem sys = new ServiceSystem())
            {
                // no client in the program folder yet: OnStart only logs
                sys.Start();
                Assert.Equal(0, sys.Service.ClientId);

                sys.LayClient();
                sys.AgeIni(60);
                sys.Service.Call("Watchdog", new object[] { null });
                sys.WaitForClient(0, 20);
            }
        }
    }
}
