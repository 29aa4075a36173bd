/*
 * Lays out the characters for one story step. Prepare stores the status list and the story asset,
 * then PrepareCharacter hides the Center, Right and Left slots and turns on one slot for each
 * status model. For each model, PrepareCharacterTransform first points four shared Transform
 * fields at that model's side slot. Every later step works through those fields: sprites, facing,
 * state tint, name label, emotion and motion. Voices play once per model. The balloon is shown
 * once after the loop, using the first non-null balloon found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Story
{
    public class Character : MonoBehaviour
    {
        /// <summary>
        /// These values are used as NGUI widget depths 0 to 3. Active body (2) and face (3) draw
        /// above inactive body (0) and face (1), and each face sits one step above its own body.
        /// </summary>
        public enum OrderInLayer
        {
            CharacterDisactive,
            CharacterFaceDisactive,
            CharacterActive,
            CharacterFaceActive
        }

        /// <summary>
        /// Only the Values of each dictionary are read; the keys are never used here.
        /// </summary>
        List<Dictionary<string, CharacterStatusModel>> charaStatuses;
        StoryAsset                                                    storyAsset;

        /// <summary>
        /// These four fields are overwritten by PrepareCharacterTransform for each model, so they
        /// only describe the slot currently being prepared.
        /// </summary>
        Transform characterTransform;
        Transform characterNameTransform;
        Transform characterEmotionTransform;
        Transform actorTransform;

        /// <summary>
        /// snippetのデータをもとに表示や音声を準備する
        /// </summary>
        /// <param name="charaStatuses">キャラクターのデータリスト</param>
        /// <param name="storyAsset">メモリに確保されているStoryのAsset</param>
        public void Prepare(List<Dictionary<string, CharacterStatusModel>> charaStatuses, StoryAsset storyAsset)
        {
            // Both are stored before PrepareCharacter runs, because it and its helpers read these
            // fields rather than parameters.
            this.charaStatuses = charaStatuses;
            this.storyAsset    = storyAsset;

            // キャラの動作を準備する
            PrepareCharacter();
        }

        /// <summary>
        /// キャラクターの表示を準備する
        /// </summary>
        void PrepareCharacter()
        {
            // 一旦、すべてのキャラを非表示にしておく
            DisableAllCharacter();
            // Keeps the first non-null balloon across all models; balloons on later models are
            // ignored.
            BalloonModel balloonModel = null;
            // 左右を分けてセットする
            foreach (var characterModelDict in charaStatuses)
            {
                foreach (var model in characterModelDict.Values)
                {
                    var faceId      = model.faceId;
                    var characterId = model.characterId;
                    var position    = storyAsset.CharacterPositionModel(characterId);

                    // Side is used as the child name, e.g. "Left" selects the Left slot that
                    // DisableAllCharacter just hid. This must run before anything touching the
                    // transform fields below.
                    PrepareCharacterTransform(model.positionModel.Side);
                    // Only slots that have a model are turned back on. Two models with the same
                    // Side share one slot, so the later model overwrites what the earlier one set.
                    characterTransform.gameObject.SetActive(true);

                    //立ち絵を準備する
                    var characterSprite =
                        storyAsset.Character(characterId);

                    actorTransform.Find("Body/Sprite").GetComponent<UI2DSprite>().sprite2D = characterSprite;

                    var characterFace = storyAsset.Face(characterId, model.faceId);

                    var faceTransform = actorTransform.Find("Body/Face");
                    var uiFace        = faceTransform.GetComponent<UI2DSprite>();

                    uiFace.sprite2D                 = characterFace;
                    // Resets the actor to the slot's origin, so the on-screen position comes only
                    // from the slot's own localPosition set next.
                    actorTransform.localPosition    = Vector3.zero;

                    characterTransform.localPosition = model.positionModel.Position;

                    // The face is offset inside the body by per-position data, so the same face
                    // sprite can line up with different body placements.
                    faceTransform.localPosition = model.positionModel.positionData.facePosition;

                    // Sizes the face widget to the sprite just assigned, so faces of different
                    // sizes are not stretched to the previous face's size.
                    uiFace.MakePixelPerfect();
                    
                    // キャラの向きを準備する
                    //vector3.x >= 0だとそのままで、vector3.x < 0だと向きがおかしい
                    var scale = actorTransform.localScale;
                    
                    // Only the sign of scale.x changes; its size is kept. A Left slot ends with
                    // positive x when turned over and negative otherwise, and Right is the
                    // reverse. E.g. Left, not turned over, (1,1,1) becomes (-1,1,1). A second pass
                    // leaves it unchanged, because each branch flips only when the sign is wrong,
                    // and the slot's scale persists between calls.
                    if (model.IsTurnOver) {
                        if (model.positionModel.Side == "Left") {
                            if(scale.x < 0) actorTransform.localScale = new Vector3(-scale.x, scale.y,scale.z);
                        } else {
                            if(scale.x > 0) actorTransform.localScale = new Vector3(-scale.x, scale.y,scale.z);
                        }
                    } else {
                         if (model.positionModel.Side == "Left") {
                            if(scale.x > 0) actorTransform.localScale = new Vector3(-scale.x, scale.y,scale.z);
                        } else {
                            if(scale.x < 0) actorTransform.localScale = new Vector3(-scale.x, scale.y,scale.z);
                        }
                    }

                    // キャラの状態を準備する
                    PrepareCharacterState(model.state);

                    // キャラの名前を準備する
                    PrepareCharacterLabel(model.labelModel);

                    // キャラの感情を準備する
                    characterEmotionTransform.GetComponent<CharacterEmotion>().ShowEmotion(model);

                    // キャラのモーションを準備する
                    actorTransform.GetComponent<CharacterMotion>().PlayMotion(model.motion);
                    
                    // Only the first balloon found is recorded, so the balloon check stays
                    // null-safe and never replaces an earlier balloon.
                    if(balloonModel == null && model.balloon != null){
                      balloonModel = model.balloon;
                    }
                    
                    // Called for every model, so several voiced models send several PlayVoice
                    // calls in list order.
                    PlayVoice(model.voice);
                }
            }
            
            // バルーンのように継続して表示するものは最後に1回呼ぶ
            PrepareText(balloonModel);
        }

        /// <summary>
        /// Child names come straight from the Side string. The state, label, emotion and motion
        /// steps all depend on these fields having just been set for the current model.
        /// </summary>
        void PrepareCharacterTransform(string characterSide)
        {
            characterTransform          = transform.Find(characterSide);
            characterNameTransform      = characterTransform.Find("Name");
            characterEmotionTransform   = characterTransform.Find("Emotion");
            actorTransform              = characterTransform.Find("Actor");
        }
        
        /// <summary>
        /// A null balloon hides the Balloon object. Otherwise CharacterBalloon.Prepare decides what
        /// to show, and it may still hide the balloon when the text is empty.
        /// </summary>
        public void PrepareText(BalloonModel balloon)
        {
            var balloonTransform = transform.Find("Balloon");

            // 無ければ非表示にする
            if (balloon == null)
            {
                balloonTransform.gameObject.SetActive(false);
                return;
            }

            balloonTransform.GetComponent<CharacterBalloon>().Prepare(balloon);
        }

        /// <summary>
        /// キャラクターの状態を準備する
        /// </summary>
        /// <param name="state">ストーリーで定義されているState</param>
        void PrepareCharacterState(string state)
        {
            // Matching is case-sensitive. Null or any unlisted string falls to the default and
            // gets the dimmed inactive look.
            switch (state)
            {
                case "Shadow":
                    ShadowCharacter();
                    break;
                case "Active":
                    ActivateCharacter();
                    break;
                case "Invisible":
                    InvisibleCharacter();
                    break;
                default:
                    DeactivateCharacter();
                    break;
            }
        }

        /// <summary>
        /// Uses the shared name transform, so it must follow PrepareCharacterTransform for the same
        /// model.
        /// </summary>
        void PrepareCharacterLabel(CharacterLabelModel labelModel)
        {
            // nullなら名前を表示しない
            if (labelModel == null)
            {
                characterNameTransform.gameObject.SetActive(false);
                return;
            }

            var speaker = labelModel.speaker;

            // labelを表示する
            characterNameTransform.gameObject.SetActive(true);

            // Writes to the Label child under Name. A label hidden earlier is re-shown just above,
            // because the slot is reused between steps.
            var label = characterNameTransform.Find("Label").GetComponent<UILabel>();
            label.text = labelModel.speaker;
        }

        /// <summary>
        /// キャラクターの音声を準備する
        /// </summary>
        void PlayVoice(string voice)
        {
            // 音声が無い場合は再生しない
            if (string.IsNullOrEmpty(voice)) return;

            AudioService.Instance.PlayVoice(voice);
        }

        /// <summary>
        /// A full white, opaque tint shows the sprites in their own colours, and active depths draw
        /// them above inactive characters.
        /// </summary>
        void ActivateCharacter()
        {
            var bodySprite = actorTransform.Find("Body/Sprite").GetComponent<UI2DSprite>();
            var bodyFace   = actorTransform.Find("Body/Face").GetComponent<UI2DSprite>();

            var activeColor = new Color(1f, 1f, 1f, 1f);

            bodySprite.color = activeColor;
            bodyFace.color   = activeColor;

            bodySprite.depth = (int) OrderInLayer.CharacterActive;
            bodyFace.depth   = (int) OrderInLayer.CharacterFaceActive;
        }

        void DeactivateCharacter()
        {
            var bodySprite = actorTransform.Find("Body/Sprite").GetComponent<UI2DSprite>();
            var bodyFace   = actorTransform.Find("Body/Face").GetComponent<UI2DSprite>();

            // A grey, fully opaque tint with inactive depths, so the character looks dimmed behind
            // active ones.
            var disactiveColor = new Color(0.47058824f, 0.47058824f, 0.47058824f, 1f);

            bodySprite.color = disactiveColor;
            bodyFace.color   = disactiveColor;

            bodySprite.depth = (int) OrderInLayer.CharacterDisactive;
            bodyFace.depth   = (int) OrderInLayer.CharacterFaceDisactive;
        }

        void ShadowCharacter()
        {
            var bodySprite = actorTransform.Find("Body/Sprite").GetComponent<UI2DSprite>();
            var bodyFace   = actorTransform.Find("Body/Face").GetComponent<UI2DSprite>();

            // The three-argument Color has alpha 1, so the character becomes a solid black
            // silhouette. It keeps the active depths so the silhouette still draws above inactive
            // characters.
            var shadowColor  = new Color(0f, 0f, 0f);

            bodySprite.color = shadowColor;
            bodyFace.color   = shadowColor;

            bodySprite.depth = (int) OrderInLayer.CharacterActive;
            bodyFace.depth   = (int) OrderInLayer.CharacterFaceActive;
        }

        void InvisibleCharacter()
        {
            var bodySprite = actorTransform.Find("Body/Sprite").GetComponent<UI2DSprite>();
            var bodyFace   = actorTransform.Find("Body/Face").GetComponent<UI2DSprite>();

            // Alpha 0 hides the sprites while the slot stays active, so its name label, emotion
            // and motion objects are not turned off by this state.
            var invisibleColor = new Color(0.47058824f, 0.47058824f, 0.47058824f, 0.00f);

            bodySprite.color = invisibleColor;
            bodyFace.color   = invisibleColor;

            bodySprite.depth = (int) OrderInLayer.CharacterDisactive;
            bodyFace.depth   = (int) OrderInLayer.CharacterFaceDisactive;
        }

        /// <summary>
        /// Hides only the three character slots. The Balloon object is left alone here and handled
        /// by PrepareText after the loop.
        /// </summary>
        void DisableAllCharacter()
        {
            transform.Find("Center").gameObject.SetActive(false);
            transform.Find("Right").gameObject.SetActive(false);
            transform.Find("Left").gameObject.SetActive(false);
        }
    }
}
