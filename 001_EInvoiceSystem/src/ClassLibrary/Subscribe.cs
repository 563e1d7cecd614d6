using System;
using System.Collections.Generic;

namespace ClassLibrary
{
    /// <summary>One subscription of a company as the gateway lists it.</summary>
    public class Subscribe
    {
        public int minorVersion { get; set; }
        public Guid ApplicationsId { get; set; }
        public bool IsActive { get; set; }
        public List<int> OId { get; set; } = new List<int>();
    }
}
