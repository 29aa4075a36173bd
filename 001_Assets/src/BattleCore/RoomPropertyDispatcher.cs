using System.Collections.Generic;

/// <summary>
/// バトル中に使うルームプロパティをキーごとに束ねる.
/// </summary>
public class RoomPropertyDispatcher
{
    readonly Dictionary<string, object> propertyMap = new Dictionary<string, object>();

    public RoomCustomProperty<T> Register<T>(string key, T initialValue)
    {
        object property;
        if (propertyMap.TryGetValue(key, out property)) {
            return (RoomCustomProperty<T>)property;
        }

        var newProperty = new RoomCustomProperty<T>(key, initialValue);
        propertyMap.Add(key, newProperty);
        return newProperty;
    }
}
