/*
 * Plain container for a user name, key, unit system and vertical axis collected by settings input.
 */
namespace ZalviVio.Models
{
    public class SettingsFormData
    {
        public string UserName { get; set; }
        public string ApiKey { get; set; }
        public string UnitSystem { get; set; }
        public string VerticalAxis { get; set; }
    }
}
