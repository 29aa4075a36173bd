/*
 * Fills one archived story entry from letter keys that do not follow property order: area, chapter
 * and stage ids, names and prefixes, plus a summary and a title. An unlock item is parsed only
 * when its key is present.
 */
using System.Collections.Generic;

namespace API
{
	public class ArchivedStoryResponse : Response
	{
		public int AreaId { get; private set; }

		public string AreaName { get; private set; }

		public string AreaNamePrefix { get; private set; }

		public int ChapterId { get; private set; }

		public string ChapterName { get; private set; }

		public string ChapterNamePrefix { get; private set; }

		public int ChapterTypeId { get; private set; }

		public string ChapterTypeName { get; private set; }

		public int StageId { get; private set; }

		public int StoryId { get; private set; }

		public string Summary { get; private set; }

		public string Title { get; private set; }

		public StoryUnlockItemInfoResponse UnlockItem { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.AreaId = (int)hash["a"];
			this.AreaName = (string)hash["g"];
			this.AreaNamePrefix = (string)hash["j"];
			this.ChapterId = (int)hash["b"];
			this.ChapterName = (string)hash["h"];
			this.ChapterNamePrefix = (string)hash["k"];
			this.ChapterTypeId = (int)hash["c"];
			this.ChapterTypeName = (string)hash["i"];
			this.StageId = (int)hash["m"];
			this.StoryId = (int)hash["d"];
			this.Summary = (string)hash["e"];
			this.Title = (string)hash["f"];
			// Key "l" is optional: without it UnlockItem stays null, so callers must check it
			// before reading. Every other key here is required and throws if missing.
			if (hash.ContainsKey("l"))
			{
				this.UnlockItem = new StoryUnlockItemInfoResponse();
				this.UnlockItem.FromHash((Dictionary<string, object>)hash["l"]);
			}
		}
	}
}
