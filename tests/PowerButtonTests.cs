/*
 * Checks PowerButton.Behaviour against the PowerButtonSuspendType value under the Pwrbutton driver
 * key. One test reads back each stored suspend type, and the other writes each settable state. The
 * static constructor points Mono's registry at a new temporary folder before either test touches
 * it.
 */
using System;
using System.IO;
using Intermec.UK.SampleCode;
using Microsoft.Win32;
using Xunit;

namespace Optimizer.Tests
{
    public class PowerButtonTests
    {
        /// <summary>
        /// This is the full path form that Registry.SetValue takes. The DeleteValue step below
        /// opens the same key relative to LocalMachine.
        /// </summary>
        private const string Key = "HKEY_LOCAL_MACHINE\\Drivers\\Builtin\\Pwrbutton";
        private const string Value = "PowerButtonSuspendType";

        static PowerButtonTests()
        {
            // Mono reads this at the first registry call, keeping the machine's registry untouched.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        [Fact]
        public void BehaviourMapsEachStoredSuspendType()
        {
            // These values pair by index with expected. The value 0x00000001 matches none of the
            // four known types, so it reads as Unknown.
            int[] stored = { 0x00000000, 0x00200000, 0x00800000, 0x01000000, 0x00000001 };
            PowerButtonBehaviour[] expected = { PowerButtonBehaviour.Disabled, PowerButtonBehaviour.Suspend,
                PowerButtonBehaviour.Reset, PowerButtonBehaviour.UserIdle, PowerButtonBehaviour.Unknown };
            for (int i = 0; i < stored.Length; i++)
            {
                Registry.SetValue(Key, Value, stored[i], RegistryValueKind.DWord);
                Assert.Equal(expected[i], PowerButton.Behaviour);
            }
            // The key is opened writable because DeleteValue needs write access. Once the value is
            // gone, Behaviour reads as Default.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Drivers\\Builtin\\Pwrbutton", true))
                key.DeleteValue(Value);
            Assert.Equal(PowerButtonBehaviour.Default, PowerButton.Behaviour);
        }

        [Fact]
        public void BehaviourWritesEachStateAndRefusesTheOthers()
        {
            // The loop ends on UserIdle, which the last assertion relies on.
            foreach (PowerButtonBehaviour behaviour in new[] { PowerButtonBehaviour.Disabled, PowerButtonBehaviour.Suspend,
                PowerButtonBehaviour.Reset, PowerButtonBehaviour.UserIdle })
            {
                PowerButton.Behaviour = behaviour;
                Assert.Equal(behaviour, PowerButton.Behaviour);
            }
            // Default and Unknown can only be read. Setting either one throws, and the stored
            // UserIdle stays in place.
            Assert.Throws<ArgumentException>(() => PowerButton.Behaviour = PowerButtonBehaviour.Default);
            Assert.Throws<ArgumentException>(() => PowerButton.Behaviour = PowerButtonBehaviour.Unknown);
            Assert.Equal(PowerButtonBehaviour.UserIdle, PowerButton.Behaviour);
        }
    }
}
