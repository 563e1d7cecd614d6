/*
 * Wraps one FormInfo; when the JSON omits it, the default empty instance remains.
 */
namespace ClassLibrary
{
    public class JsonSettingInfo
    {
        public FormInfo FormInfo { get; set; } = new FormInfo();
    }
}
