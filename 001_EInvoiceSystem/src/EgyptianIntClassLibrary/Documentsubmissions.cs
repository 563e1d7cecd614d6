using System.Collections.Generic;

namespace EgyptianIntClassLibrary
{
    /// <summary>Body of ETA's POST /api/v1/documentsubmissions.</summary>
    public class Documentsubmissions
    {
        public List<Documents> documents { get; set; } = new List<Documents>();
    }
}
