/*
 * A sprite that bobs up and down forever once Anim is called, with a random period on each call.
 * Its tween chain is destroyed on each new Anim and when the sprite leaves the stage.
 */
using UnityEngine;

public class Cloud : FSprite
{
	private GoTweenChain _anim;

	public Cloud (string elementName) : this(Futile.atlasManager.GetElementWithName (elementName))
	{

	}

	public Cloud (FAtlasElement element) : base(element)
	{

	}

	/// <summary>
	/// The flag is not read. The bob is a ping-pong from the current y to 10 below it, taking 2.5
	/// to 5 seconds each way.
	/// </summary>
	public virtual void Anim(bool b)
	{
		if (_anim != null) {
			_anim.destroy ();
		}
		_anim = new GoTweenChain (new GoTweenCollectionConfig ().setIterations (-1, GoLoopType.PingPong));
		_anim.autoRemoveOnComplete = true;
		GoTweenConfig conf = new GoTweenConfig ()
			.floatProp ("y", y - 10);
		conf.setEaseType (GoEaseType.SineInOut);
		_anim.append (new GoTween (this, RXRandom.Range(2.5f, 5.0f), conf));
		_anim.play ();
	}

	protected void Layout()
	{
	}

	public void Update()
	{
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
	}

	public override void HandleRemovedFromStage()
	{
		if (_anim != null) {
			_anim.destroy ();
		}
		base.HandleRemovedFromStage();
	}

	protected void HandleUpdate()
	{
	}
}
