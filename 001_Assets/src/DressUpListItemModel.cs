/// <summary>
/// Holds one list entry: either an item to put on, with IsTakeOff false, or a take-off entry from
/// TakeOffListItemModel that has a null Entity and names the position to clear.
/// </summary>
public class DressUpListItemModel
{
    public DressUpListItemModel(DressupItem entity, bool isTakeOff = false)
    {
        Entity = entity;
        IsTakeOff = isTakeOff;
    }

    public DressupItem Entity { get; private set; }
    public bool IsTakeOff { get; private set; }
    public DressupPositionType TakeOffTarget { get; set; }

    public static DressUpListItemModel TakeOffListItemModel(DressupPositionType takeOffTarget)
    {
        var model = new DressUpListItemModel(null, isTakeOff: true);
        model.TakeOffTarget = takeOffTarget;
        return model;
    }
}
