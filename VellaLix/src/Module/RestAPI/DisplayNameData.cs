/*
 * Holds a list of DisplayName fields, empty rather than null when created.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class DisplayNameData
    {
        public List<DisplayName> fields { get; set; } = new List<DisplayName>();
    }
}
