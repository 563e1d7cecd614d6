/*
 * Wraps a file read and a history write so that any exception becomes a logged error and a neutral
 * result instead of propagating: reading returns an empty string, writing returns false.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.IO;

namespace ClassLibrary
{
    public class JsonFileHandeling
    {
        public static string ReadFile(ILogger _logger, string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                _logger.LogError("ReadFile " + path + " " + ex.Message);
                // Callers cannot tell an empty file from a failed read, because both give an empty
                // string.
                return "";
            }
        }

        /// <summary>Writes the history file; flag 0 (a successful export) stamps the run's time first.</summary>
        public bool Write(ILogger _logger, int flag, string path, SynchTimeInfo SynchTimeInfoObj)
        {
            try
            {
                if (flag == 0)
                {
                    // This sets the caller's own object, so the new time is kept in memory as well
                    // as on disk; any other flag saves the object unchanged.
                    SynchTimeInfoObj.SuccessExportLastRunTime = DateTime.Now;
                }
                File.WriteAllText(path, JsonConvert.SerializeObject(SynchTimeInfoObj, Formatting.Indented));
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Write " + path + " " + ex.Message);
                return false;
            }
        }
    }
}
