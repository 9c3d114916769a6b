/*
 * Marks the end of an API response with a debug log line; it reads no data and always validates.
 */
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    internal class DefaultResponseFinishedHandler : GarmeToEventHandler
    {
        public override void Prepare()
        {
            
        }

        public override bool Validate()
        {
            return true;
        }

        public override void ExecuteInternal()
        {
            Logger?.Debug("API response finished");
        }
    }
}
