/*
 * Reads and changes the power button's behaviour through a DWORD registry value. The Behaviour
 * getter maps the stored number to a PowerButtonBehaviour. The setter maps a mode back to its
 * number and passes it to SetBehaviour, which writes the value and then sets a named event. Each
 * access goes straight to the registry, and nothing is cached.
 */
using System;

namespace Intermec.UK.SampleCode
{
    public class PowerButton
    {
        /// <summary>
        /// Each settable mode has its own raw value. Any other stored value reads back as Unknown,
        /// except uint.MaxValue.
        /// </summary>
        private const uint POWER_STATE_DISABLED = 0x00000000;
        private const uint POWER_STATE_SUSPEND  = 0x00200000;
        private const uint POWER_STATE_RESET    = 0x00800000;
        private const uint POWER_STATE_USERIDLE = 0x01000000;

        /// <summary>
        /// Registry.GetValue and SetValue take the root-qualified form of the key name.
        /// </summary>
        private const string PWRBUTTON_REG_KEY = "HKEY_LOCAL_MACHINE\\Drivers\\Builtin\\Pwrbutton";
        private const string PWRBUTTON_REG_SUBKEY = "Drivers\\Builtin\\Pwrbutton";
        private const string PWRBUTTON_REG_SUSPEND = "PowerButtonSuspendType";

        /// <summary>
        /// Example: a stored 0x00200000 reads as Suspend, a stored 0x00400000 reads as Unknown, and
        /// a missing value reads as Default.
        /// </summary>
        public static PowerButtonBehaviour Behaviour
        {
            get
            {
                // uint.MaxValue is the fallback when the value or its key is absent, so it maps to
                // Default rather than to a real state; a DWORD comes back as an int, taken bit for bit.
                uint suspendType = unchecked((uint)Convert.ToInt64(Microsoft.Win32.Registry.GetValue(PWRBUTTON_REG_KEY, PWRBUTTON_REG_SUSPEND, uint.MaxValue) ?? uint.MaxValue));
                switch (suspendType)
                {
                    case POWER_STATE_DISABLED:
                        return PowerButtonBehaviour.Disabled;
                    case POWER_STATE_SUSPEND:
                        return PowerButtonBehaviour.Suspend;
                    case POWER_STATE_RESET:
                        return PowerButtonBehaviour.Reset;
                    case POWER_STATE_USERIDLE:
                        return PowerButtonBehaviour.UserIdle;
                    case uint.MaxValue:
                        return PowerButtonBehaviour.Default;
                    default:
                        return PowerButtonBehaviour.Unknown;
                }
            }
            // Only the four concrete modes can be written. Default and Unknown throw
            // ArgumentException before the registry is touched.
            set
            {
                switch (value)
                {
                    case PowerButtonBehaviour.Disabled:
                        SetBehaviour(POWER_STATE_DISABLED);
                        break;
                    case PowerButtonBehaviour.Suspend:
                        SetBehaviour(POWER_STATE_SUSPEND);
                        break;
                    case PowerButtonBehaviour.Reset:
                        SetBehaviour(POWER_STATE_RESET);
                        break;
                    case PowerButtonBehaviour.UserIdle:
                        SetBehaviour(POWER_STATE_USERIDLE);
                        break;
                    default:
                        throw new ArgumentException("Invalid power button behaviour value");
                }
            }
        }

        /// <summary>
        /// The value is stored before the event is set, so it is already in place when the event is
        /// signalled.
        /// </summary>
        private static void SetBehaviour(uint suspendType)
        {
            Microsoft.Win32.Registry.SetValue(PWRBUTTON_REG_KEY, PWRBUTTON_REG_SUSPEND, suspendType, Microsoft.Win32.RegistryValueKind.DWord);
            NotifyPowerButtonDriver();
        }

        /// <summary>
        /// Returns true only when the named event can be opened and EventModify succeeds. If no
        /// process has created the event, OpenEvent returns a zero handle and nothing is signalled.
        /// </summary>
        private static bool NotifyPowerButtonDriver()
        {
            IntPtr regChangeEvent = IntPtr.Zero;
            bool eventSet = false;
            const uint EVENT_ALL_ACCESS = 0x1F0003;
            const uint EVENT_SET = 3;
            regChangeEvent = Win32Api.OpenEvent(EVENT_ALL_ACCESS, 0, "ITC_POWERBUTTON_REG_CHANGE");
            if (regChangeEvent != IntPtr.Zero)
            {
                if (Win32Api.EventModify(regChangeEvent, EVENT_SET) != 0)
                {
                    eventSet = true;
                }
                // The handle from OpenEvent is closed whether or not setting the event succeeded.
                Win32Api.CloseHandle(regChangeEvent);
            }
            return eventSet;
        }
    }
}
