/*
 * Holds a position and a set of stand-alone routines that each create one visual effect or sprite,
 * at that position or on the current page, for checking by eye. Each routine builds its objects
 * with random colours, sizes or layouts and adds them to this container or to the current page, so
 * repeated calls stack up further children. Apart from the position given at construction, only
 * _draw keeps state, holding the latest drawing sprite.
 */
using System;
using UnityEngine;

public class ClickContainerTest : FContainer {
	
	protected Vector2 pos;
	protected FDrawingSprite _draw;
	
	public ClickContainerTest (Vector2 p) {
		pos = p;
	}
	
	protected void TestFractal() {
		FractalElement f = new FractalElement(60, true, 4);
		Color c = RandomUtils.RandomColor();
		c.a = RXRandom.Range(0.5f, 1);
		f.SetColor(c);
		AddChild(f);
	}
	
	protected void TestBlood() {		
		// A grid tile with no owner and coordinates of -1 serves only as a positioned anchor for
		// the attack path.
		GridTile target = new GridTile(null, -1, -1);
		target.SetPosition(pos);
		
		Vector2 dir = RandomUtils.RandomDirection(1);
		
		// The path is a 60-unit line in a random direction from the anchor, drawn with blood
		// particles.
		Main.instance.currentPage.AddChild(new AttackPath(AttackPath.Line(target, dir * 60f, true), 2, AttackMotionStreakType.BloodParticles, null, null, 1, dir));
	}
	
	protected void TestParticles() {
		FParticleSystem sys = Main.instance.particles;
		Color zeroAlpha = new Color(0.15f, 0.15f, 0.15f, 0);
		Color endColor = new Color(0.3f, 0.3f, 0.3f, 1);
		
		// Fifty particles are spawned, and each picks one of two warm base colours with even odds.
		for (int i = 0; i < 50; i++) {
			FParticleDefinition particle = new FParticleDefinition("soleil_aura");
			if (RXRandom.Float() < 0.5f) {
				particle.startColor = RandomUtils.RandomColor(new Color(1f, 0.8f, 0.3f),zeroAlpha);
			} else {
				particle.startColor = RandomUtils.RandomColor(new Color(1f, 0.3f, 0.1f),zeroAlpha);
			}
			particle.endColor = endColor;
			particle.speedX = RXRandom.Range(-50f, 50f);
			// The vertical speed range, -5 to 100, makes most particles drift upward.
			particle.speedY = RXRandom.Range(-5f, 100f);
			particle.startRotation = RXRandom.Range(-180, 180);
			particle.endRotation = RXRandom.Range(-180, 180);
			particle.lifetime = RXRandom.Range(0.5f, 2f);
			// The start scale falls between 0.6 and 2.0, and each particle shrinks to zero with an
			// exponential ease-in.
			particle.startScale = RXRandom.Range(1.5f, 5f) * 0.4f;
			particle.endScale = 0.0f;
			particle.scaleEaseFunction = GoEaseExponential.EaseIn;
			
			particle.x = pos.x;
			particle.y = pos.y;
			sys.AddParticle(particle);
		}
	}
	
	protected void TestRainbowFx() {
		Main.instance.currentPage.AddChild(new RainBowFx(0.25f, 0.5f, false));
	}
	
	public void TestFLivesBar() {
		FLivesBar livesBar = new FLivesBar (3);
		// The bar is created with 3 lives and 1.5 remaining before the life-lost animation starts.
		livesBar.remainingLives = 1.5f;
		AddChild(livesBar);
		livesBar.scale = 1;
		livesBar.StartOneLifeLostAnimation(1, 1.5f);
	}
	
	public void TestFSplitSprite() {
		FSplitSprite split = new FSplitSprite("coeur");
		split.splitRatio = RXRandom.Float(); 
		split.bottomColor = Color.white;
		split.topColor = Color.gray;
		split.scale = 2;
		AddChild(split);
		FLabel debugLabel = new FLabel("helvetica48", "splitRatio=\n"+ split.splitRatio);
		AddChild(debugLabel);
		// The label sits at the sprite's bottom edge: half its texture height times the scale of
		// 2.
		debugLabel.y = split.y - split.textureRect.height * 0.5f * split.scaleY;
	}
	
	public void TestFLeftToRightSplitSprite() {
		FLeftToRightSplitSprite split = new FLeftToRightSplitSprite("coeur");
		split.splitRatio = RXRandom.Float(); 
		split.bottomColor = Color.white;
		split.topColor = Color.gray;
		split.scale = 2;
		AddChild(split);
		FLabel debugLabel = new FLabel("helvetica48", "splitRatio=\n"+ split.splitRatio);
		AddChild(debugLabel);
		debugLabel.y = split.y - split.textureRect.height * 0.5f * split.scaleY;
	}
	
	public void TestFDrawingSprite() {
		_draw = new FDrawingSprite("Futile_White");
		AddChild(_draw);
		_draw.SetLineThickness(10f);
		Color c = RandomUtils.RandomColor();
		c.a = 0.5f;
		_draw.SetLineColor(c);
		_draw.SetLineJointStyle(FTDrawingJointStyle.RoundJoints);
		_draw.PushBorder(5f, new Color(1f, 0f, 0f, 1f), false);
		_draw.PushTopBorder(5f, new Color(1f, 1f, 0f, 1f), false);
		_draw.PushBorder(3f, new Color(0f, 0f, 1f, 1f), false);
		// Five random polylines of three segments each are drawn, with points within ±100. Flush
		// ends each polyline before the next MoveTo.
		for (int i = 0; i < 5; i++) {
			_draw.MoveTo(RXRandom.Range(-100, 100), RXRandom.Range(-100, 100));
			
			_draw.LineTo(RXRandom.Range(-100, 100), RXRandom.Range(-100, 100));
			_draw.LineTo(RXRandom.Range(-100, 100), RXRandom.Range(-100, 100));
			_draw.LineTo(RXRandom.Range(-100, 100), RXRandom.Range(-100, 100));
			_draw.Flush();
		}
	}
	
	public void TestFBicolorSprite() {
		FBicolorSprite bi = new FBicolorSprite("Futile_White");
		bi.bottomColor = RandomUtils.RandomColor();
		bi.topColor = RandomUtils.RandomColor();
		bi.bottomAlpha = 0;
		bi.topAlpha = 0.75f;
		bi.x = -100;
		bi.scale = 4;
		AddChild(bi);
		
		GoTweenConfig conf = new GoTweenConfig();
		conf.floatProp("alpha", 0.5f);
		Go.to(bi, 5, conf);
	}
	
	public void TestFMatchSprite() {
		FSprite fullCard = new FSprite("Futile_White");
		// A white sprite scaled up 100 times gives a plain backdrop for judging the cards' edges.
		fullCard.scale = 100.0f;
		AddChild(fullCard);
		
		// Each of the eight flags is chosen with a roughly even chance, so the card shape differs
		// on every call.
		FMatchSprite card = new FMatchSprite("verre_bg", 64, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50);
		card.x = 0;
		card.y = 0;
		AddChild(card);
		
		card = new FMatchSprite("verre_bg", 64, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50, RXRandom.Range(0, 100) < 50);
		card.x = 0;
		card.y = 64;
		AddChild(card);
		// The second card is stacked 64 units higher and drawn at half alpha to show how the two
		// overlap.
		card.alpha = 0.5f;
	}
	
	public void TestDynamicSky() {
		DynamicSky sky = new DynamicSky("Futile_White");
		sky.scale = 20;
		sky.dayProgress = 0;
		AddChild(sky);
		
		// dayProgress rises linearly from 0 to 10 over 100 seconds.
		GoTweenConfig conf = new GoTweenConfig().floatProp("dayProgress", 10);
		conf.setEaseType(GoEaseType.Linear);
		Go.to(sky, 100.0f, conf);
	}
	
}
