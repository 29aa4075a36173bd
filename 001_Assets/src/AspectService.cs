using UnityEngine;

/// <summary>
/// 画面の縦横比が設計（640x1136）と違う端末で、カメラの表示領域を設計の比率に合わせる（余白は黒帯）.
/// シーンに置かれている時だけ働く.
/// </summary>
public class AspectService : MonoBehaviour
{
    public static readonly float DESIGN_WIDTH = 640f;
    public static readonly float DESIGN_HEIGHT = 1136f;

    public static AspectService Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Configure()
    {
        float targetAspect = DESIGN_WIDTH / DESIGN_HEIGHT;
        float screenAspect = (float)Screen.width / Screen.height;

        Rect rect;
        if (screenAspect > targetAspect)
        {
            // 横に余る: 左右に帯
            float width = targetAspect / screenAspect;
            rect = new Rect((1f - width) / 2f, 0f, width, 1f);
        }
        else
        {
            // 縦に余る: 上下に帯
            float height = screenAspect / targetAspect;
            rect = new Rect(0f, (1f - height) / 2f, 1f, height);
        }

        foreach (var camera in Object.FindObjectsOfType<Camera>())
        {
            camera.rect = rect;
        }
    }
}
