using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace EgyptianIntClassLibrary
{
    public static class EgyptianInt
    {
        /// <summary>The uuid of the last accepted receipt (the receipt chain), or "" before the first one.</summary>
        public static string GetPerviousUUid(ILogger _logger, string filePath)
        {
            try
            {
                return File.Exists(filePath) ? File.ReadAllText(filePath).Trim() : "";
            }
            catch (Exception ex)
            {
                _logger.LogError("GetPerviousUUid " + filePath + " " + ex.Message);
                return "";
            }
        }
    }
}
