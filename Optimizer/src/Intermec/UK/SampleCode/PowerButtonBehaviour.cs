/*
 * Modes for PowerButton.Behaviour; Default and Unknown can only be read.
 */
namespace Intermec.UK.SampleCode
{
    public enum PowerButtonBehaviour
    {
        Unknown = 0,
        Default = 1,
        Disabled = 2,
        Suspend = 3,
        Reset = 4,
        UserIdle = 5
    }
}
