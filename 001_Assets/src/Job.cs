/// <summary>
/// 職業（. ex 剣士）
/// </summary>
public class Job
{
    public enum Type
    {
        Warrior
    }

    public Type type;

    public Job(Type type)
    {
        this.type = type;
        // Name is computed once here, so later changes to the public type field do not update it.
        Name = TypeToName(type);
    }

    public string Name { get; private set; }

    private string TypeToName(Type type)
    {
        switch (type)
        {
            case Type.Warrior: return "剣士";
            // Any value outside the enum gets this placeholder name.
            default: return "UNKNOWN";
        }
    }
}
