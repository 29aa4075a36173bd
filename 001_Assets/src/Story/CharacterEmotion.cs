using UnityEngine;

namespace Story
{
    /// <summary>
    /// キャラクターの感情アイコン. 感情の種類と同じ名前の子を表示する.
    /// </summary>
    public class CharacterEmotion : MonoBehaviour
    {
        public void ShowEmotion(CharacterStatusModel model)
        {
            var emotion = model.emotionModel;
            if (emotion == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // 表示する感情だけを有効にする
            var typeName = emotion.type.ToString();
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(child.name == typeName);
            }
            transform.Find(typeName).gameObject.SetActive(true);

            // 顔の横に出す
            var positionModel = model.positionModel;
            var isLeft = positionModel.Side == "Left";
            transform.localPosition = isLeft
                ? positionModel.positionData.emotionLeftPosition
                : positionModel.positionData.emotionRightPosition;

            // 向きに合わせて反転する（反転しない感情もある）
            var scale = transform.localScale;
            var x = Mathf.Abs(scale.x);
            var turnOver = emotion.Reversible && (isLeft != model.IsTurnOver);
            transform.localScale = new Vector3(turnOver ? -x : x, scale.y, scale.z);
        }
    }
}
