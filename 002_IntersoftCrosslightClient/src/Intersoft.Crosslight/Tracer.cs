/*
 * Log calls are dropped unless DEBUG is defined, and the body is empty.
 */
using System.Diagnostics;

namespace Intersoft.Crosslight
{
    public class Tracer
    {
        [Conditional("DEBUG")]
        public static void Log(string category, string text)
        {
            
        }
    }
}
