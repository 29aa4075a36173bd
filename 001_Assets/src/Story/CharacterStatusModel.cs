/*
 * Holds one character's state for a story step, and Create builds it from an API response. Ids,
 * motion, state and voice are copied as they are. Position, label, emotion and balloon each become
 * their own model.
 */
namespace Story
{
	
public class CharacterStatusModel
{
	public string characterId;
	public string faceId;
	public string motion;
	public string state;
	public CharacterPositionModel positionModel;
	public CharacterLabelModel labelModel;
	public CharacterEmotionModel emotionModel;
	public BalloonModel balloon;
	public string voice;
	public int turnOver;

	public CharacterStatusModel(
		string characterId,
		string faceId,
		string motion,
		string state,
		CharacterPositionModel position,
		CharacterLabelModel label,
		CharacterEmotionModel emotion,
		BalloonModel balloon,
		string voice,
		int turnOver)
	{
		this.characterId = characterId;
		this.faceId = faceId;
		this.motion = motion;
		this.state = state;
		this.positionModel = position;
		this.labelModel = label;
		this.emotionModel = emotion;
		this.balloon = balloon;
		this.voice = voice;
		this.turnOver = turnOver;
	}

	/// <summary>
	/// True only when turnOver is exactly 1; 0, 2 or any other value gives false.
	/// </summary>
	public bool IsTurnOver
	{
		get { return this.turnOver == 1; }
	}

	public static CharacterStatusModel Create(CompositionModel compositionModel, API.CharaStatusResponse response, StoryAsset storyAsset)
	{
		var characterId = response.CharacterId;
		var faceId = response.FaceId;
		var motion = response.Motion;
		var state = response.State;

		// The position model is loaded by character id and prepared with the composition and the
		// response position. The balloon reads its Side after that step, and the status keeps a
		// clone of the prepared model.
		var positionModel = storyAsset.CharacterPositionModel(characterId);
		positionModel.Prepare(compositionModel, response.Position);

		var labelModel = CharacterLabelModel.Create(response.Label);
		var emotionModel = CharacterEmotionModel.Create(response.Emotion);
		var balloon = BalloonModel.Create(response.Balloon, positionModel.Side);
		var voice = response.Voice;

		var turnOver = response.TurnOver;

		return new CharacterStatusModel(
			characterId,
			faceId,
			motion,
			state,
			positionModel.Clone(),
			labelModel,
			emotionModel,
			balloon,
			voice,
			turnOver
			);
	}
}

}
