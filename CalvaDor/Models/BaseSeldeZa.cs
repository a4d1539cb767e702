using Newtonsoft.Json;

namespace CalvaDor.Models
{
    /// <summary>
    /// Common base for model items that carry a position index used on the client side.
    /// </summary>
    public class BaseSeldeZa
    {
        [JsonIgnore]
        public int Index = 0;       // Not serialized into the model JSON

        public BaseSeldeZa(int index)
        {
            Index = index;
        }
    }
}
