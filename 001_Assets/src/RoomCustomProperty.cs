using UniRx;

/// <summary>
/// ルームのカスタムプロパティと対応する値.
/// 値が変わると購読者に通知する.
/// </summary>
public class RoomCustomProperty<T> : ReactiveProperty<T>
{
    public RoomCustomProperty(string key, T initialValue)
        : base(initialValue)
    {
        Key = key;
    }

    public string Key { get; private set; }

    public void SetValue(T value)
    {
        Value = value;
    }
}
