using System.Collections.Generic;
using UnityEngine;

namespace Story
{
    /// <summary>
    /// キャラクターの吹き出し（大きさ・種類・文）.
    /// </summary>
    public class BalloonModel
    {
        public string text;
        public int textSize;
        public string size;
        public string type;
        public string side;

        // 大きさごとの背景と文の大きさ.
        static readonly Dictionary<string, int[]> SIZE_MAP = new Dictionary<string, int[]>
        {
            // 背景の幅, 背景の高さ, 文の幅, 文の高さ
            { "Small",  new[] { 400, 140, 340, 90 } },
            { "Medium", new[] { 560, 180, 500, 130 } },
            { "Large",  new[] { 760, 220, 700, 170 } },
        };

        static readonly string DEFAULT_SIZE = "Medium";
        static readonly string DEFAULT_TYPE = "Normal";

        public BalloonModel(string text, int textSize, string size, string type, string side)
        {
            this.text = text;
            this.textSize = textSize;
            this.size = SIZE_MAP.ContainsKey(size ?? string.Empty) ? size : DEFAULT_SIZE;
            this.type = string.IsNullOrEmpty(type) ? DEFAULT_TYPE : type;
            this.side = side;
        }

        public static BalloonModel Create(API.BalloonResponse response, string side)
        {
            if (response == null || string.IsNullOrEmpty(response.Text))
            {
                return null;
            }

            return new BalloonModel(response.Text, response.TextSize, response.Size, response.Type, side);
        }

        int[] Dimensions => SIZE_MAP[size];

        public int BackgroundWidth => Dimensions[0];

        public int BackgroundHeight => Dimensions[1];

        public int LabelWidth => Dimensions[2];

        public int LabelHeight => Dimensions[3];

        bool IsLeft => side == "Left";

        /// <summary>
        /// 背景のスプライト名（例: BalloonNormal）.
        /// </summary>
        public string SpriteName()
        {
            return "Balloon" + type;
        }

        /// <summary>
        /// 吹き出しの矢印の位置. 話し手の側の下端に出す.
        /// </summary>
        public Vector3 ArrowPosition
        {
            get
            {
                float x = BackgroundWidth / 4f;
                return new Vector3(IsLeft ? -x : x, -BackgroundHeight / 2f, 0f);
            }
        }

        /// <summary>
        /// 話し手の側に向くように背景を左右反転する.
        /// </summary>
        public void SetDirection(Transform backgroundTransform)
        {
            var scale = backgroundTransform.localScale;
            float x = Mathf.Abs(scale.x);
            backgroundTransform.localScale = new Vector3(IsLeft ? -x : x, scale.y, scale.z);
        }
    }
}
