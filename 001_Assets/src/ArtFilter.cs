/// <summary>
/// Indexes of the four art filter groups; Count sizes the arrays indexed by them.
/// </summary>
public class ArtFilter
{
    public const int Rare = 0;
    public const int Attribute = 1;
    public const int Job = 2;
    public const int BaseEffect = 3;
    public const int Count = 4;
}
