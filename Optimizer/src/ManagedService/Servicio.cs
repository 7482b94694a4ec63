using System;
using System.Threading;
using IconPowerButtonControl;
using Intermec.UK.SampleCode;
using Optimizer;

namespace ManagedService
{
    /// <summary>
    /// The Optimizer's service: shows the device's identity and the power button's suspend type,
    /// then decides at each press of the power button whether the device suspends.
    /// </summary>
    public class Servicio
    {
        private static Servicio _instance;

        // Held for the service's life: a collected IconPowerButton would stop its thread.
        private IconPowerButton _powerButton;

        private Servicio()
        {
        }

        public static Servicio GetInstance()
        {
            if (_instance == null)
                _instance = new Servicio();
            return _instance;
        }

        /// <summary>
        /// Blocks for good: the power button's thread is a background thread, so the service
        /// runs until the process is ended.
        /// </summary>
        public void Start()
        {
            DeviceInfo info = new DeviceInfo();
            Console.WriteLine("Manufacture: " + info.Manufacture);
            Console.WriteLine("Model: " + info.Model);
            Console.WriteLine("Revision: " + info.Revision);
            Console.WriteLine("SerialNumber: " + info.SerialNumber);
            Console.WriteLine("SubscriberID: " + info.SubscriberID);
            Console.WriteLine("Behaviour: " + PowerButton.Behaviour);

            _powerButton = new IconPowerButton();
            _powerButton.ikonStandbyCallback = OnIkonStandby;
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Read at each press, so a change of the suspend type counts from the next press on.
        /// </summary>
        private bool OnIkonStandby()
        {
            return PowerButton.Behaviour != PowerButtonBehaviour.Disabled;
        }
    }
}
