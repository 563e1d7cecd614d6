using System.Collections.Generic;

namespace ClassLibrary
{
    /// <summary>The settings a program loads: [0] the Elbevia gateway, [1] the Egyptian run (database and schedule).</summary>
    public class UserInfoDTO
    {
        public List<JsonSettingInfo> SettingInfoList { get; set; } = new List<JsonSettingInfo>();
        public EgyptSetting EgyptSetting { get; set; } = new EgyptSetting();
    }
}
