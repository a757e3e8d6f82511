/*
 * Ninject module for the service; Load registers no bindings.
 */
using Ninject.Modules;

namespace RestEventGrabber.Service
{
    public class Bindings : NinjectModule
    {
        public override void Load()
        {
        }
    }
}
