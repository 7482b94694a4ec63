/*
 * Entry point: fetches the Servicio instance and calls its Start.
 */
using System;
using ManagedService;

namespace Optimizer{
    static class Inicio{
        [MTAThread]
        static void Main()
        {
            Servicio.GetInstance().Start();
        }
    }
}
