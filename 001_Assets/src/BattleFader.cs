using UnityEngine;

/// <summary>
/// バトル用のフェイダー
///
/// 重複したFadeOutは除去する.
/// </summary>
public class BattleFader : MonoBehaviour
{
    // 変数 =============================================.
    [SerializeField] SpriteRenderer spriteRenderer;

    FadeTask flashTask = new FadeTask();
    FadeTask fadeTask = new FadeTask();
    int fadeCount = 0;


    // プロパティ =================================.
    public bool IsFade
    {
        get { return this.fadeTask.IsRunning; }
    }

    public Color FadeColor
    {
        get { return this.fadeTask.CurrentColor; }
    }

    // Unity組み込みメソッド =============================.
    void Awake()
    {
        if (this.spriteRenderer == null) {
            this.spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }

	void Start()
	{
		if (this.spriteRenderer != null) {
			this.spriteRenderer.enabled = false;
		}
	}

	void LateUpdate()
	{
		// 優先度 Flash > Fade
		if (this.flashTask.IsRunning) {
			this.flashTask.OnLateUpdate();
			this.spriteRenderer.enabled = true;
			this.spriteRenderer.color = this.flashTask.CurrentColor;
		} else if (this.fadeTask.IsRunning) {
			this.fadeTask.OnLateUpdate();
			this.spriteRenderer.enabled = true;
			this.spriteRenderer.color = this.fadeTask.CurrentColor;
		} else if (this.spriteRenderer.enabled) {
			this.spriteRenderer.enabled = false;
		}
	}

    // 公開メソッド =====================================.
    public void FadeOut(float duration, Color color)
    {
        if (this.fadeCount == 0) {
                this.fadeTask.FadeOut(duration, this.spriteRenderer.color, color);
        }

        ++this.fadeCount;
    }

    public void FadeIn(float duration)
    {
        --this.fadeCount;
        if (this.fadeCount <= 0) {
            this.fadeCount = 0;
            this.fadeTask.FadeIn(duration, this.spriteRenderer.color);
        }
    }

    public void Flash(float duration, Color color)
    {
        this.flashTask.Flash(duration, color);
    }

    public void Flash(Color color)
    {
        this.Flash(0.1f, color);
    }

    // クラス定義 =============================================.
    class FadeTask
    {
        enum FadeState
        {
            Idle,
            FadeOut,
            FadeIn,
        }

        float deltaTime;
        float duration;
        bool isDirty;

        Color fromColor;
        Color toColor;

        FadeState state;


        public FadeTask()
        {
            this.deltaTime = 0;
            this.duration = 0;
            this.fromColor = Color.clear;
            this.toColor = Color.clear;
            this.state = FadeState.Idle;
            this.isDirty = false;
        }

        public void FadeOut(float duration, Color fromColor, Color toColor)
        {
            this.deltaTime = 0f;
            this.duration = duration;
            this.fromColor = fromColor;
            this.toColor = toColor;
            this.state = FadeState.FadeOut;
            this.isDirty = true;
        }

        public void FadeIn(float duration, Color fromColor)
        {
            if (this.state != FadeState.FadeOut) {
                return;
            }

            this.deltaTime = 0f;
            this.duration = duration;

            this.fromColor = fromColor;
            this.toColor = Color.clear;

            this.state = FadeState.FadeIn;
            this.isDirty = true;
        }

        public void Flash(float duration, Color fromColor)
        {
            this.deltaTime = 0f;
            this.duration = duration;
            this.fromColor = fromColor;
            this.toColor = Color.clear;

            this.state = FadeState.FadeIn;
            this.isDirty = true;
        }

        public void OnLateUpdate()
        {
            if (!this.IsRunning) {
                return;
            }

            if (this.isDirty) {
                this.isDirty = false;
                return;
            }

            this.deltaTime += Time.deltaTime;
            if (this.deltaTime < this.duration) {
                return;
            }

            // フェードインが終わったらアイドル状態にする
            if (this.state == FadeState.FadeIn) {
                this.deltaTime = 0f;
                this.duration = 0f;
                this.state = FadeState.Idle;
                this.fromColor = Color.clear;
                this.toColor = Color.clear;
                this.isDirty = false;
            }
        }

        public bool IsRunning
        {
            get { return this.state != FadeState.Idle; }
        }

        public Color CurrentColor
        {
            get
            {
                if (this.duration <= 0f) {
                    return this.toColor;
                }

                float t = Mathf.Clamp01(this.deltaTime / this.duration);
                Color color = (this.state == FadeState.FadeIn) ? this.fromColor : this.toColor;
                color.a = Mathf.Lerp(this.fromColor.a, this.toColor.a, t);

                return color;
            }
        }
    }
}
