/*
 * Lists element guids as strings; the list starts empty rather than null.
 */
using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class GuidBatch
    {
        public List<string> Guids { get; set; } = new List<string>();
    }
}
