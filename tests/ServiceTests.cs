/*
 * Runs RestEventGrabberService.exe under mono-service in the foreground from a private copy of the
 * test folder, with a Config.json derived from the test template. It waits for the service to
 * report its listening address, then posts one message and waits for the database call log to
 * record it. Finally it sends SIGTERM and expects the process to exit within fifteen seconds after
 * logging "Service OnStop".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void ServiceHostStartsTheServerAndStopsItOnTerm()
        {
            // The service gets its own folder whose Config.json enables the port and the database output only.
            string folder = Path.Combine(TestEnvironment.Work, "service");
            Directory.CreateDirectory(folder);
            // Every file from the test directory is copied so the service finds its assemblies
            // beside it; overwrite allows reruns.
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }
            var config = JObject.Parse(TestEnvironment.Event("Config.json"));
            foreach (var output in new[] { "SerialPortOutputList", "CloudOutput", "RestOutputList" })
            {
                // Only the Enabled flag of these three sections is changed; everything else comes
                // from the template.
                config["Outputs"][output]["Enabled"] = false;
            }
            File.WriteAllText(Path.Combine(folder, "Config.json"), config.ToString());

            var log = new StringBuilder();
            // --no-daemon keeps mono-service in the foreground so its output can be read and its
            // process id can be signalled. -l puts the lock file in the folder, and -d makes the
            // folder the working directory.
            var service = new Process
            {
                StartInfo = new ProcessStartInfo("mono-service",
                    $"--no-daemon -l:{folder}/service.lock -d:{folder} {folder}/RestEventGrabberService.exe")
                {
                    UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
                }
            };
            // The handler runs on another thread, so reads and writes of the builder share one
            // lock.
            service.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            service.Start();
            service.BeginOutputReadLine();
            string Log() { lock (log) return log.ToString(); }
            try
            {
                // Waits up to 200 polls of 100 ms, about twenty seconds, for the service to report
                // it is listening.
                for (int i = 0; i < 200 && !Log().Contains("Conected: http://127.0.0.1:9207"); i++) Thread.Sleep(100);
                Assert.Contains("Loading configuration", Log());

                // Offset taken before posting, so only calls made for this message are searched.
                long offset = TestEnvironment.Length(TestEnvironment.SqlCalls);
                var answer = new HttpClient().PostAsync($"http://127.0.0.1:{TestEnvironment.ServicePort}/api/data/savedata",
                    new StringContent("=<serviceEvent/>", Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
                Assert.True(answer.IsSuccessStatusCode);
                Assert.Contains("<serviceEvent/>", TestEnvironment.WaitForText(TestEnvironment.SqlCalls, offset, t => t.Contains("<serviceEvent/>")));

                // SIGTERM asks the service to stop through its normal stop path rather than
                // killing it.
                Process.Start("kill", $"-TERM {service.Id}").WaitForExit();
                Assert.True(service.WaitForExit(15000));
                Assert.Contains("Service OnStop", Log());
            }
            finally
            {
                // A failed assertion would otherwise leave the service running and holding its
                // port for later runs.
                if (!service.HasExited) service.Kill();
            }
        }
    }
}
