/*
 * Catches API events without a dedicated handler. It always validates and logs the event data at
 * info level.
 */
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>
    /// Default Event hanlder for unknown events API
    /// </summary>
    /// <seealso cref="GarmeTo.Models.GarmeToEventHandler" />
    internal class DefaultUnknownEventHandler : GarmeToEventHandler
    {
        public override bool Validate()
        {
            return true;
        }

        public override void Prepare()
        {
        }

        public override void ExecuteInternal()
        {
            // The interpolation writes whatever text Data's ToString returns.
            Logger?.Info($"Unknown API Event Handler received: {Data}");
        }
    }
}
