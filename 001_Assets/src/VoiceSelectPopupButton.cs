/*
 * A select-list popup button for system voices. SetValues picks the entry whose Id matches as the
 * current value. Each list item is prepared from the value at its index, and the label shows the
 * current voice's Name.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIButton))]
public class VoiceSelectPopupButton : SelectListPopupButtonBase<API.SystemVoiceResponse>
{
    public void SetValues(List<API.SystemVoiceResponse> values, int id)
    {
        var currentVoice = values.Find(x=> x.Id == id);
        base.SetValues(values, currentVoice);
    }

    protected override void OnPrepareItem(int index, SelectListPopupItem itemBase)
    {
        var item = itemBase as VoiceSelectPopupItem;
        item.Prepare(this.values[index]);
    }

    protected override void OnUpdateLabel()
    {
        this.label.text = currentValue.Name;
    }
}
