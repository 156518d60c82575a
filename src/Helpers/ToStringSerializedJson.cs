/*
 * A base class whose ToString returns the instance serialized to JSON by Newtonsoft, including the
 * fields of derived classes.
 */
using Newtonsoft.Json;

namespace Template.Helpers
{
    [System.Serializable]
    public class ToStringSerializedJson
    {
        /// <summary>
        /// Simple ToString > serialized JSON
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
