/*
 * Displays a unit in the UI. Prepare stores the unit, prepares the CharacterAnimation with it and
 * starts the idle animation. The two-argument overload also moves the object onto the layer named
 * by LayerName, which defaults to "2D UI". If no such layer exists, NameToLayer returns -1 and the
 * layer is left unchanged.
 */
using UnityEngine;

public class UIActor : MonoBehaviour
{
    public Unit unit;

    public static readonly int DEFAULT_RENDER_QUEUE = 3000;

    public Vector3 ContainerScale
    {
        get { return this.transform.localScale; }

        set { this.transform.localScale = value; }
    }

    public Vector3 ContainerPosition
    {
        get { return this.transform.localPosition; }

        set { this.transform.localPosition = value; }
    }

    private CharacterAnimation animation;

    public CharacterAnimation Animation
    {
        // Obtained through AddMissingComponent on first access, then cached. A value set through
        // the setter takes precedence.
        get { return this.animation ?? (this.animation = this.gameObject.AddMissingComponent<CharacterAnimation>()); }

        set { this.animation = value; }
    }

    public static readonly string DEFAULT_LAYER_NAME = "2D UI";

    private string layerName = DEFAULT_LAYER_NAME;

    public string LayerName
    {
        get { return this.layerName; }

        set { this.layerName = value; }
    }


    /// <summary>
    /// Prepares the unit first, then sets the layer.
    /// </summary>
    public void Prepare(Unit unit, int renderQueue)
    {
        this.Prepare(unit);
        SetLayer();
    }

    public void Prepare(Unit unit)
    {
        this.unit = unit;
        var sheet = this.unit;

        this.Animation.Prepare(sheet, true);
        this.Animation.Idle();
    }

    private void SetLayer()
    {
        var layer = LayerMask.NameToLayer(this.LayerName);
        if (layer != -1)
        {
            this.gameObject.layer = layer;
        }
    }
}
