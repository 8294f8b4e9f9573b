/*
 * Wraps a list of layout URI strings; the list starts null.
 */
using System.Collections.Generic;

namespace VellaLix.Service.Types
{
    public class LayoutList
    {
        public List<string> layoutUriList { get; set; }
    }
}
