/*
 * Holds the speaker name shown in a character's name label.
 */
namespace Story
{
    #region CharacterLabelModel
    
    public class CharacterLabelModel
    {
        public string speaker;
        
        public CharacterLabelModel(string speaker)
        {
            this.speaker = speaker;
        }
    
        
        /// <summary>
        /// Returns null for a missing response or an empty speaker; Character.PrepareCharacterLabel
        /// takes null as "hide the name".
        /// </summary>
        public static CharacterLabelModel Create(API.CharaLabelResponse response)
        {
            if (response == null)
            {
                return null;
            }

            var speaker = response.Speaker;

            if (string.IsNullOrEmpty(speaker))
            {
                return null;
            }

            return new CharacterLabelModel(speaker);
        }
    }
    
    #endregion
}
