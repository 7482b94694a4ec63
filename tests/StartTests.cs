/*
 * Runs Optimizer.exe under mono with a private registry and fixed identity variables, then checks
 * the five identity lines it prints. It waits for the standby prompt, sends one line on standard
 * input and checks the reply. The theory runs once with suspend type 0, expecting wake, and once
 * with 0x00200000, expecting suspend.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Optimizer.Tests
{
    public class StartTests
    {
        [Theory]
        [InlineData(0x00000000, "wake")]
        [InlineData(0x00200000, "suspend")]
        public void StartShowsIdentityAndAnswersAPress(int suspendType, string answer)
        {
            // Builds a Mono registry tree on disk. The key's lowercase folders sit under
            // LocalMachine, and values.xml holds the suspend type as an int.
            string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string key = Path.Combine(registry, "LocalMachine", "drivers", "builtin", "pwrbutton");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"),
                "<values><value name=\"PowerButtonSuspendType\" type=\"int\">" + suspendType + "</value></values>");

            // The path is quoted so that spaces in the base directory don't split it into several
            // arguments.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Optimizer.exe") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            // The child reads this registry instead of the test's own.
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            start.EnvironmentVariables["DEVICE_MANUFACTURER"] = "Acme";
            start.EnvironmentVariables["DEVICE_MODEL"] = "HH-1";
            start.EnvironmentVariables["DEVICE_REVISION"] = "2.1";
            start.EnvironmentVariables["DEVICE_SERIAL_NUMBER"] = "SN42";
            start.EnvironmentVariables["DEVICE_SUBSCRIBER_NUMBER"] = "555";
            using (Process optimizer = Process.Start(start))
            {
                try
                {
                    Assert.Equal("Manufacture: Acme", ReadLine(optimizer));
                    Assert.Equal("Model: HH-1", ReadLine(optimizer));
                    Assert.Equal("Revision: 2.1", ReadLine(optimizer));
                    Assert.Equal("SerialNumber: SN42", ReadLine(optimizer));
                    Assert.Equal("SubscriberID: 555", ReadLine(optimizer));
                    // The Behaviour line is read past without checking its text.
                    ReadLine(optimizer);
                    Assert.Equal("standby", ReadLine(optimizer));
                    // The empty line stands for a press. Flushing pushes it to the child before
                    // the reply is awaited.
                    optimizer.StandardInput.WriteLine();
                    optimizer.StandardInput.Flush();
                    Assert.Equal(answer, ReadLine(optimizer));
                }
                finally
                {
                    // The service sleeps forever after starting, so the child is killed unless it
                    // has already ended.
                    if (!optimizer.HasExited)
                        optimizer.Kill();
                }
            }
        }

        /// <summary>
        /// Each read is bounded to 30 seconds, so a silent child fails the test instead of hanging
        /// it.
        /// </summary>
        private static string ReadLine(Process process)
        {
            var line = process.StandardOutput.ReadLineAsync();
            Assert.True(line.Wait(TimeSpan.FromSeconds(30)), "no output in time");
            return line.Result;
        }
    }
}
