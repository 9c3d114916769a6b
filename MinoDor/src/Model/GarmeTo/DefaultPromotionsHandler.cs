/*
 * Handles the API's promotion event. It reads no data, always validates, and only writes a debug
 * line when a logger is present.
 */
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>
    /// Default promotion handler for API
    /// </summary>
    /// <seealso cref="GarmeTo.Models.GarmeToEventHandler" />
    public class DefaultPromotionsHandler : GarmeToEventHandler
    {
        /// <summary>
        /// Implement operations needed for execution (e. g. data parsing)
        /// </summary>
        public override void Prepare()
        {
        }

        /// <summary>
        /// Implement validation here => When this method returns false, the log method will be executed instead of the ExecuteInternal method
        /// </summary>
        /// <returns>
        ///   <c>true</c> if execute condition are met; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            // Always accepted, because no payload is read.
            return true;
        }

        /// <summary>
        /// The execution
        /// </summary>
        public override void ExecuteInternal()
        {
            // The message is the only effect, and it is skipped when Logger is null.
            Logger?.Debug("Promotion has been executed");
        }
    }
}
