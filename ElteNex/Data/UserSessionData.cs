using System.Collections.Generic;

namespace ElteNex.Data
{
    // The settings of the system config (<setting name=".." value=".."/>).
    public class UserSessionData
    {
        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        public int? GetIntSetting(string name, int? defaultValue)
        {
            return Settings.TryGetValue(name, out var text) && int.TryParse(text, out var value) ? value : defaultValue;
        }
    }
}
