/*
 * Holds one paragraph of a story: background, scene, effects, audio, the text window, the layout
 * composition and the characters' statuses. Create converts a server response into these models.
 * It builds the window and composition first, because each character status is created from the
 * composition and the story asset.
 */
using System.Collections.Generic;
using API;

namespace Story
{
    public class StoryParagraph
    {
		public string background;
		public string backgroundEffect;
		public string scene;

		public string effect;
		public string bgm;
		public string soundEffect;
		public WindowModel window;		
		public CompositionModel composition;
		/// <summary>
		/// Each list element is a dictionary with a single entry keyed by character id, one per
		/// response entry, in response order.
		/// </summary>
		public List<Dictionary<string, CharacterStatusModel>> charaStatuses;

		public StoryParagraph(
			string background,
			string backgroundEffect,
			string scene,
			string effect,
			string bgm,
			string soundEffect,
			WindowModel window,
			CompositionModel composition,
			List<Dictionary<string, CharacterStatusModel>> charaStatuses)
		{
			this.background = background;
			this.backgroundEffect = backgroundEffect;
			this.scene = scene;
			this.effect = effect;
			this.bgm = bgm;
			this.soundEffect = soundEffect;
			this.window = window;
			this.composition = composition;
			this.charaStatuses = charaStatuses;
		}

		/// <summary>
		/// Create leaves both flags false.
		/// </summary>
		public bool IsFirst { get; set; }
		public bool IsLast { get; set; }

		public static StoryParagraph Create(
			StoryParagraphResponse response,
			StoryAsset storyAsset)
		{
			string background = response.Background;
			string backgroundEffect = response.BackgroundEffect;
			string scene = response.Scene;
			string effect = response.Effect;
			string bgm = response.Bgm;
			string soundEffect = response.SoundEffect;
			WindowModel window = WindowModel.Create(response.Window);
			// The composition must exist before the loop because CharacterStatusModel.Create takes
			// it as input.
			CompositionModel composition = CompositionModel.Create(response.Composition);
			var charaStatuses = new List<Dictionary<string, CharacterStatusModel>>();
			foreach(var charaStatus in response.CharaStatuses)
			{
				// A new dictionary for each entry means the same character id appearing in two
				// entries does not clash.
				var charaStatusDict = new Dictionary<string, CharacterStatusModel>();
				charaStatusDict.Add(charaStatus.CharacterId, CharacterStatusModel.Create(composition, charaStatus, storyAsset));
				charaStatuses.Add(charaStatusDict);
			}
			return new StoryParagraph(background, backgroundEffect, scene, effect, bgm, soundEffect, window, composition, charaStatuses);
		}
	}
}
