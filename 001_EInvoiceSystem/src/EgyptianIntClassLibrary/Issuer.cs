/*
 * Models the issuing company and its address as sent to the tax system, together with data
 * excluded from the JSON. The address object exists from construction, so each of its members
 * serializes as null until it is filled.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EgyptianIntClassLibrary
{
    /// <summary>The company that issues the documents; the ignored members are read from mnrFileinfo for the run only.</summary>
    public class Issuer
    {
        public Address address { get; set; } = new Address();
        public string type { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        [JsonIgnore]
        public string taxpayerActivityCode { get; set; }
        [JsonIgnore]
        public string MatDefaultUnit { get; set; }
        /// <summary>
        /// Kept only in memory; a type that appears twice is stored as two entries, because a list
        /// allows repeats.
        /// </summary>
        [JsonIgnore]
        public List<FileInfoa> FileInfoList { get; set; } = new List<FileInfoa>();
    }

    public class Address
    {
        public string governate { get; set; }
        public string regionCity { get; set; }
        public string street { get; set; }
        public string buildingNumber { get; set; }
        public string postalCode { get; set; }
        public string room { get; set; }
        public string landmark { get; set; }
        public string additionalInformation { get; set; }
    }

    /// <summary>One mnrFileinfo row (Type, Value).</summary>
    public class FileInfoa
    {
        public string FileInfoType { get; set; }
        public string FileInfoValue { get; set; }
    }
}
