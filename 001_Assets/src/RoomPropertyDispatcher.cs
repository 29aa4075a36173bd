using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// バトル中に使うルームプロパティをキーごとに束ねる. ルームのプロパティが変わると対応する値に流す.
/// </summary>
public class RoomPropertyDispatcher
{
    readonly Dictionary<string, object> propertyMap = new Dictionary<string, object>();
    readonly Dictionary<string, Action<Hashtable>> dispatchMap = new Dictionary<string, Action<Hashtable>>();

    public RoomCustomProperty<T> Register<T>(string key, T initialValue)
    {
        object property;
        if (propertyMap.TryGetValue(key, out property)) {
            return (RoomCustomProperty<T>)property;
        }

        var newProperty = new RoomCustomProperty<T>(key, initialValue);
        propertyMap.Add(key, newProperty);
        dispatchMap.Add(key, properties => newProperty.SetValue(properties.GetValue(key, newProperty.Value)));
        return newProperty;
    }

    public void Dispatch(Hashtable propertiesThatChanged)
    {
        foreach (var dispatch in dispatchMap) {
            if (propertiesThatChanged.ContainsKey(dispatch.Key)) {
                dispatch.Value(propertiesThatChanged);
            }
        }
    }
}
