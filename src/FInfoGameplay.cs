/*
 * Draws a translucent black box behind a centered text block, sized to the text plus 4 units; the
 * background is disabled but lets touches pass through. Show adds it to the current page just
 * above the top edge, then plays a chain: ease down to y 5, drift to -5 over the duration plus
 * half a second, then drop below the bottom edge and remove itself.
 */
using UnityEngine;

public class FInfoGameplay : FSizedContainer {
	protected FButton _bg;
	protected FPseudoHtmlText _text;
	
	public FInfoGameplay(string txt) {
		_bg = new FButton("Futile_White", "Futile_White");
		_bg.sprite.color = new Color(0, 0, 0);
		_bg.alpha = 0.5f;
		_bg.isEnabled = false;
		_bg.letTouchesIfNotEnabled = true;
		AddChild(_bg);
		_text = new FPseudoHtmlText("helvetica48", txt, Config.textParams, 200.0f, PseudoHtmlTextAlign.Center, -4.0f, this);
		AddChild(_text);
		Layout();
	}
	
	public void Show(float duration) {
		Main.instance.currentPage.AddChild(this);
		// Half the height is added so the whole box starts off screen.
		y = Futile.screen.halfHeight + _height * 0.5f;
		GoTweenChain chain = new GoTweenChain(new GoTweenCollectionConfig().setIterations(1, GoLoopType.PingPong));
		GoTweenConfig goTweenConfig = new GoTweenConfig()
			.floatProp("y", 5.0f, false)
			.setEaseType(GoEaseType.QuartOut);
		chain.append(Go.to( this, 0.5f, goTweenConfig ));
		goTweenConfig = new GoTweenConfig()
			.floatProp("y", -5.0f, false)
			.setEaseType(GoEaseType.QuartIn);
		chain.append(Go.to( this, duration + 0.5f, goTweenConfig ));
		goTweenConfig = new GoTweenConfig()
			.floatProp("y", -Futile.screen.halfHeight - _height * 0.5f, false)
			.onComplete(FxHelper.Instance.RemoveFromContainer)
			.setEaseType(GoEaseType.QuartIn);
		chain.append(Go.to( this, 0.5f, goTweenConfig ));
		chain.play();
	}
	
	public void Layout() {
		// The extra 4 units leave 2 of padding on each side of the text.
		_width = _text.width + 4;
		_height = _text.height + 4;
		_bg.scaleX = _width / _bg.hitRect.width;
		_bg.scaleY = _height / _bg.hitRect.height;
	}
	
}
