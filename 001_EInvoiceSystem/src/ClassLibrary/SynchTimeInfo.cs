using System;

namespace ClassLibrary
{
    /// <summary>The history file of a sync run.</summary>
    public class SynchTimeInfo
    {
        public DateTime SuccessExportLastRunTime { get; set; }
    }
}
