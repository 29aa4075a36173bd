/*
 * Shows a speech balloon and types its text out. Prepare either hides the balloon for empty text
 * or finishes any typing in progress. PrepareBalloon then sizes the background, sets the arrow
 * tween and direction, fills and wraps the label, and restarts a TypewriterEffect. That effect's
 * onFinished handler sets isTypewriterFinished back to true, so other code can poll
 * IsTypeWriterFinished to know whether text is still being drawn.
 */
using UnityEngine;

namespace Story
{
    public class CharacterBalloon : MonoBehaviour
    {
        // Fields
        static readonly string DEFAULT_TEXT_COLOR = "[2D1E0F]";

        #region Private

        BalloonModel balloon;

        TypewriterEffect currentTypeWriter; // nullじゃない場合はFinish()した後で初期化すること
        /// <summary>
        /// Starts true, so the first Prepare never calls Finish on a typewriter that has not been
        /// created yet.
        /// </summary>
        bool isTypewriterFinished = true; // テキスト描画中か

        #endregion

        /// <summary>
        /// How far the arrow moves down along y and back again.
        /// </summary>
        int tweenDistance = 4; // Tweenで往復する距離

        #region Public

        // Properties
        public bool IsTypeWriterFinished {
            get { return isTypewriterFinished; }
            private set { isTypewriterFinished = value; }
        }

        public TypewriterEffect CurrentTypeWriter {
            get { return currentTypeWriter; }
            private set { currentTypeWriter = value; }
        }

        #endregion

        /// <summary>
        /// snippetのデータで初期化
        /// </summary>
        /// <param name="balloon"></param>
        public void Prepare(BalloonModel balloon)
        {
            // balloonのデータが準備できていなかったら何も表示しない
            if (string.IsNullOrEmpty(balloon.text))
            {
                // Typing in progress is finished before the object is hidden, so the typewriter is
                // not left half-way on a hidden label.
                if (!isTypewriterFinished) currentTypeWriter.Finish();
                gameObject.SetActive(false);
                return;
            }

            // 描き途中なら文をスキップさせる
            if (!isTypewriterFinished) currentTypeWriter.Finish();

            // Stored in the field because PrepareBalloon and PrepareArrow read the balloon from
            // here, not from a parameter.
            this.balloon = balloon;

            PrepareBalloon();
        }

        /// <summary>
        /// 吹き出しの外装と位置を整えて準備する
        /// </summary>
        void PrepareBalloon()
        {
            gameObject.SetActive(true);

            // 背景をセットする
            var backgroundTransform = transform.Find("Background");
            var sprite = backgroundTransform.GetComponent<UISprite>();
            sprite.spriteName = balloon.SpriteName();
            sprite.width = balloon.BackgroundWidth;
            sprite.height = balloon.BackgroundHeight;

            // 吹き出しの矢印の場所をセットする
            PrepareArrow();

            // 吹き出しの向きをセットする
            balloon.SetDirection(backgroundTransform);

            // テキストをセットする
            var labelTransform = transform.Find("Label");
            var typeLabel      = labelTransform.GetComponent<UILabel>();
            typeLabel.fontSize = balloon.textSize;
            typeLabel.text     = DEFAULT_TEXT_COLOR + balloon.text;
            typeLabel.width    = balloon.LabelWidth;
            typeLabel.height   = balloon.LabelHeight;
            typeLabel.Wrap();

            // テキストのタイプライター風にしてGameObjectに貼り付け
            var currentTypewriter = NGUITools.AddMissingComponent<TypewriterEffect>(labelTransform.gameObject);

            currentTypewriter.keepFullDimensions = true;

            // This handler is the only place isTypewriterFinished goes back to true after typing
            // starts.
            var finishingDelegate = new EventDelegate(() => { isTypewriterFinished = true; });

            // AddMissingComponent reuses the existing typewriter on later calls, so the list is
            // cleared first; otherwise handlers would pile up with each Prepare.
            currentTypewriter.onFinished.Clear();
            currentTypewriter.onFinished.Add(finishingDelegate);
            currentTypeWriter = currentTypewriter;

            // テキスト描画開始
            isTypewriterFinished = false;
            // The flag is set false before playing so that the onFinished handler is what sets it
            // true at the end.
            currentTypewriter.ResetAndPlay();
        }

        /// <summary>
        /// 吹き出しの矢印の位置を整えて準備する
        /// </summary>
        void PrepareArrow()
        {
            var arrowTransform = transform.Find("Arrow");
            var tween          = arrowTransform.GetComponent<TweenPosition>();

            var arrowPosition = balloon.ArrowPosition;

            var fromPosition = arrowPosition;
            // E.g. an arrow at (10, 20, 0) moves between y 20 and y 16.
            var toPosition   = new Vector3(arrowPosition.x, arrowPosition.y - tweenDistance, arrowPosition.z);

            tween.from              = fromPosition;
            tween.to                = toPosition;
            tween.animationCurve    = AnimationCurve.EaseInOut(0, 0, 3, 10);
            tween.duration          = 0.6f;
            // PingPong keeps the arrow bobbing back and forth, 0.6 seconds each way, for as long
            // as the balloon is shown.
            tween.style             = UITweener.Style.PingPong;
        }
    }
}
