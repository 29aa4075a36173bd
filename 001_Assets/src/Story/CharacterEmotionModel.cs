/*
 * Turns an emotion name from an API response into an EmotionType and tells whether that emotion
 * may be mirrored with the character.
 */
using System.Collections.Generic;

namespace Story
{
    public class CharacterEmotionModel
    {
        public EmotionType type;
        
        public CharacterEmotionModel(string type) {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name.
            // Numeric strings such as "3" also parse.
            this.type = (EmotionType) System.Enum.Parse(typeof(EmotionType), type);
        }
        
        public enum EmotionType
        {
            Twinkle = 0,
            MusicNote = 1,
            MoyaMoya = 2,
            AngrySmoke = 3,
            Amazement = 4,
            Anger = 5,
            Disappointed = 6,
            Exclamation = 7,
            FeelPressed = 8,
            Happy = 9,
            Question = 10,
            Sad = 11,
        }
        
        /// 回転させるかどうか
        public bool Reversible => !NOT_TURN_OVER_EMOTION_LIST.Contains(type);
        
        /// 回転させない感情タイプ
        private static readonly List<EmotionType> NOT_TURN_OVER_EMOTION_LIST = new List<EmotionType>()
        {
            EmotionType.MusicNote,
            EmotionType.Question,
        };
        
        /// <summary>
        /// Returns null for a missing response or an empty Type, so callers must handle null; any
        /// other string goes to the parsing constructor.
        /// </summary>
        public static CharacterEmotionModel Create(API.CharaEmotionResponse response)
        {
            if (response == null)
            {
                return null;
            }

            var type = response.Type;

            if (string.IsNullOrEmpty(type))
            {
                return null;
            }

            return new CharacterEmotionModel(type);
        }
    }
}
