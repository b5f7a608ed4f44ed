/*
 * A description entry that adds localized text, stored under the JSON key "d", to its base id.
 */
using Newtonsoft.Json;

public class LanguageLocalDesc : DescBase
{
    public LanguageLocalDesc()
    {

    }

    public LanguageLocalDesc(string id, string desc) : base(id)
    {
        Desc = desc;
    }

    [JsonProperty("d")]
    public string Desc { get; private set; }
}
