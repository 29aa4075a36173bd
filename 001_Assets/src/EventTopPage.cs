/*
 * A generic event top page that stores its typed context. Prepare sets the context and then runs
 * the inherited setup. OnDetailTap opens the context's help URL.
 */
using UnityEngine;

public class EventTopPage<TContext> : EventPageBase where TContext : EventContext
{
	public TContext Context
	{
		get;
		protected set;
	}

	public void Initialize(TContext context)
	{
		Context = context;
	}

	public void Prepare(TContext context)
	{
		Initialize(context);
		Prepare();
	}

	protected virtual void PrepareCache()
	{
	}

	public void OnDetailTap()
	{
		TContext context = Context;
		Application.OpenURL(context.HelpUrl);
	}
}
