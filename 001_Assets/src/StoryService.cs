/*
 * Loads the story prefab on demand and places one story under the L4 panel in Prepare. Play runs
 * that story and resolves after it finishes, then destroys it. Prepare must run before Play, or
 * Play returns a rejected promise.
 */
using Promises;
using UnityEngine;

public class StoryService : SingletonMonoBehaviour<StoryService>
{
    private GameObject storyPrefab;

    private StoryManager currentStoryManager;

    public GameObject StoryPrefab
    {
        get
        {
            if (this.storyPrefab == null)
            {
                this.storyPrefab = Resources.Load<GameObject>("Quest/Prefabs/Story");
            }
            return this.storyPrefab;
        }
    }

    public bool IsPlayingStory
    {
        get
        {
            return null != currentStoryManager;
        }
    }

    public void Prepare(API.StoryResponse storyResponse)
    {
		var mainPanel = GameObject.Find("L4");
        var story = NGUITools.AddChild(mainPanel, this.StoryPrefab);
        story.name = "Story";

        var widget = story.transform.GetComponent<UIWidget>();
        var go = mainPanel.transform.parent.gameObject;
        // Anchors the story widget to the parent of the L4 panel rather than to the panel itself.
        widget.SetAnchor(go);

        currentStoryManager = story.GetComponent<StoryManager>();
        currentStoryManager.Prepare(storyResponse);
    }

    public Promise Play()
    {
        var deferred = new Deferred();

        if (null == currentStoryManager)
        {
            return deferred.Reject();
        }

        currentStoryManager.StoryStart().Done(() =>
        {
            Destroy(currentStoryManager.gameObject);
            currentStoryManager = null;
            deferred.Resolve();
        });

        return deferred;
    }
}
