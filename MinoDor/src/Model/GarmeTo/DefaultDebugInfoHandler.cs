/*
 * Prints the payload of an API debug event to the console between a header line and a footer line.
 * Prepare converts the payload's JSON object into a string dictionary, and ExecuteInternal
 * enumerates that dictionary, so Prepare must run first.
 */
using System;
using System.Collections.Generic;
using GarmeTo.Models;
using Newtonsoft.Json.Linq;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>
    /// Will write debug information to console output
    /// </summary>
    /// <seealso cref="GarmeTo.Models.GarmeToEventHandler" />
    public class DefaultDebugInfoHandler : GarmeToEventHandler
    {
        /// <summary>
        /// Set only by Prepare. ExecuteInternal reads it and expects it to be filled.
        /// </summary>
        private Dictionary<string, string> _debugData;

        /// <summary>
        /// Implement operations needed for execution (e. g. data parsing)
        /// </summary>
        public override void Prepare()
        {
            JObject jsonO = Data.Data;
            // Each top-level property becomes one entry. For example, {"server":"a","region":"b"}
            // yields the two entries server→a and region→b.
            _debugData = jsonO.ToObject<Dictionary<string, string>>();
        }

        /// <summary>
        /// Implement validation here => When this method returns false, the log method will be executed instead of the ExecuteInternal method
        /// </summary>
        /// <returns>
        ///   <c>true</c> if execute condition are met; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// The execution
        /// </summary>
        public override void ExecuteInternal()
        {
            Console.WriteLine("--- API DEBUG INFORMATION ---");
            // Writes one "key : value" line per entry, in the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> pair in _debugData)
            {
                Console.WriteLine(pair.Key + " : " + pair.Value);
            }
            Console.WriteLine("--- END OF API DEBUG INFORMATION ---");
        }
    }
}
