/*
 * A base for data records that carry an id read from the JSON key "id".
 */
using Newtonsoft.Json;

public class DescBase
{
    public DescBase(){}
    public DescBase(string id)
    {
        ID = id;
    }

    [JsonProperty("id")]
    public string ID { get; private set; }
}
