/// <summary>
/// Message names; callers pass a member's ToString() as the routing key.
/// </summary>
public class MessageIDDefine
{
    public enum Type
    {
        LangChange,
        ChangeStar,
    }
}
