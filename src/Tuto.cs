/*
 * Describes one tutorial prompt: its type, an optional anchor node, its priority, the tutorials
 * that must already be shown, and optional callbacks that can veto it or replace the default
 * popup. TutoManager creates instances, checks IsStillValid and IsMoreImportantThan, and calls
 * Show. Show displays a node-anchored or screen-placed popup and then marks the type shown. The
 * lists of required tutorials are built once per type and shared through a static dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Tuto
{
	public TutoType type;
	public FNode node;
	public Vector2 nodeOffset;
	public List<TutoType> mustBeAlreadyShownTutos;
	public Action<Tuto> showAction; 
	public Action<Tuto> validAction;
	public float pointerMargin; 
	
	/// <summary>
	/// A lower value means more important; for example, Combine (100) is queued ahead of Attack
	/// (200). A type missing from this map makes IsMoreImportantThan throw KeyNotFoundException.
	/// </summary>
	public static Dictionary<TutoType, int> order;
	/// <summary>
	/// Caches the list of required tutorials per type, so every Tuto of the same type shares one
	/// list instance.
	/// </summary>
	public static Dictionary<TutoType, List<TutoType>> mustBeAlreadyShownTutosDico;

	/// <summary>
	/// Scratch flag for validAction: IsStillValid sets it to true, and the callback clears it to
	/// veto the tutorial.
	/// </summary>
	public bool isValid;
	
	static Tuto()
	{
		order = new Dictionary<TutoType, int>();
		order.Add(TutoType.GridShow, 0);
		order.Add(TutoType.Radar, 10);
		order.Add(TutoType.PeaceTime, 25);
		order.Add(TutoType.EnemyDead, 50);
		order.Add(TutoType.Combine, 100);
		order.Add(TutoType.PickFood, 150);
		order.Add(TutoType.Attack, 200);
		order.Add(TutoType.MaxLifePotion, 250);
		order.Add(TutoType.PickWeapon, 300);
		order.Add(TutoType.PickShield, 301);
		order.Add(TutoType.SunSets, 350);
		order.Add(TutoType.Overwhelm, 400);
		order.Add(TutoType.ItemIgnored, 500);
		order.Add(TutoType.RewindMore, 1000000);
		
		mustBeAlreadyShownTutosDico = new Dictionary<TutoType, List<TutoType>>();
	}
	
	public Tuto(TutoType type_, FNode node_, Vector2 nodeOffset_, Action<Tuto> showAction_, Action<Tuto> validAction_, float pointerMargin_)
	{
		type = type_;
		node = node_;
		nodeOffset = nodeOffset_;
		showAction = showAction_;
		validAction = validAction_;
		pointerMargin = pointerMargin_;

        // The first Tuto of a type builds its list: GridShow needs nothing, every other type needs
        // GridShow, and PickFood also needs Combine.
        if (!mustBeAlreadyShownTutosDico.ContainsKey(type))
        {
			mustBeAlreadyShownTutos = new List<TutoType>();
			if(type != TutoType.GridShow){
			    mustBeAlreadyShownTutos.Add(TutoType.GridShow);
			}
			if(type == TutoType.PickFood){
				mustBeAlreadyShownTutos.Add(TutoType.Combine);
			}
			mustBeAlreadyShownTutosDico[type] = mustBeAlreadyShownTutos;
		}
		else{
			mustBeAlreadyShownTutos = mustBeAlreadyShownTutosDico[type];
		}
	}
	
	public bool IsMoreImportantThan(Tuto tuto)
	{
		return order[type] < order[tuto.type];
	}
	
	public virtual bool IsStillValid()
	{
		// isValid is reset before each callback, so a veto from an earlier check does not carry
		// over.
		if (validAction != null) {
			isValid = true;
			validAction (this);
			if (!isValid) {
				return false;
			}
		}
        
		// A tutorial anchored to a node that has left the stage is dropped.
		if(node != null && !node.isOnStage){
			return false;
		}
        
		// Every required type must already be marked shown by TutoManager; for example, PickFood
		// waits until both GridShow and Combine have been shown.
		if(mustBeAlreadyShownTutos != null){
			foreach(TutoType mustBeAlreadyShownTypeTuto in mustBeAlreadyShownTutos){
				if(!TutoManager.instance.IsTutoAlreadyShown(mustBeAlreadyShownTypeTuto)){
					return false;
				}
			}
		}
		return true;
	}
	
	public virtual void Show()
	{
		// A custom showAction fully replaces the built-in popup, but the type is still marked
		// shown at the end.
		if (showAction != null) {
			showAction (this);
		}
		else{
        string text = null;
        string tittle = null;
        float shapeWith = 0;
        float shapeHeight = 0;
        // With a node, only the node-anchored switch applies. A type listed only in the screen
        // switch, such as GridShow given a node, gets no text and no popup, yet is still marked
        // shown.
        if (node != null)
        {
            //set the tuto in the node

            switch (type)
            {
                case TutoType.PickWeapon:
                    tittle = "Weapons";
                    text = "Equip with weapons ever more powerful, increasing damages inflicted to your enemies.";
                    break;
                case TutoType.PickShield:
                    tittle = "Shields";
                    text = "Guard yourself from enemies' attacks thanks to the best shields.";
                    break;
                case TutoType.PickFood:
                    tittle = "Food";
                    text = "When you're injured, pick up some food to regenerate.";
                    break;
                case TutoType.Combine:
                    tittle = "Craft";
                    text = "Combine two items of the same kind to craft an even more powerful item.";
                    break;
                case TutoType.EnemyDead:
                    tittle = "Kills";
                    text = "Destroy as many skeletons as possible, and make your score reach a record!";
                    break;
                case TutoType.Attack:
                    tittle = "Attack";
                    text = "As you attack your opponent, his shield deteriorates and he then suffers damages... But notice that your weapon wear out too.";
                    break;
                case TutoType.MaxLifePotion:
                    tittle = "Vigor potion";
                    text = "This is a Vigor potion, not only it will regenerate your life, but it will improve your maximum life.";
                    break;
                case TutoType.Radar:
                    tittle = "Enemy around";
                    text = "Do you hear that sound and see the lozenge turning red ? Get yourself ready: an enemy is about to fall in the grid.";
                    break;
                case TutoType.SunSets:
                    tittle = "Fill the grid";
                    text = "The sun sets when the grid is full. Night is coming, prepare yourself for the fight.";
                    break;
                case TutoType.RewindMore:
                    tittle = "Rewind more";
                    text = "Still in a tough situation after a rewind? You can rewind more (without using a credit).";
                    if (node is FSliceButton)
                    {
                        // The highlight shape for the rewind button uses its width minus 40 and
                        // its full height, each multiplied by the node's scale.
                        shapeWith = ((((FSliceButton)node).width - 40) * node.scaleX);
                        shapeHeight = (((FSliceButton)node).height * node.scaleY);
                    }
                    break;
            }
            if (text != null)
            {
                // The popup is placed at the node's global origin plus nodeOffset, and the node
                // itself is passed to the popup manager.
                ContextualPopupManager.Instance.Show("<style text-scale='" + 1.25f + "'>" + tittle + "</style><br/><style>" + text + "</style>", 300, node.LocalToGlobal(Vector2.zero) + nodeOffset,
                    null, node, true, pointerMargin, null, shapeWith, shapeHeight);
            }
        }
        else
        {
            //popup in the screen
            switch (type)
            {
				case TutoType.GridShow:
                        tittle = "Welcome brave warrior!";
                        text = "Swipe left, right, up or down with your finger.";
                        break;
				case TutoType.PeaceTime:
                        tittle = "Day";
                        text = "The sun has arisen, enjoy that respite to craft and fill the grid with best items.";
                        break;
                case TutoType.ItemIgnored:
                		tittle = "Discarded items";
                        text = "If you pick up a weapon or a shield that is weaker than your current one, you just keep the better one.";
                        break;
                case TutoType.Overwhelm:
                        tittle = "Overwhelmed";
                        text = "Be careful, your enemies accumulate in the grid. Better avoid them surrounding you. Craft and use the best weapons to promptly get rid of them.";
                        break;
            }
            if (text != null)
            {
                // Without a node, the popup is placed at x 0 and half the screen height, with no
                // node target.
                ContextualPopupManager.Instance.Show("<style text-scale='" + 1.25f + "'>" + tittle + "</style><br/><style>" + text + "</style>", 300, new Vector2(0, Futile.screen.halfHeight), null, null, false, pointerMargin);
            }
        }
		}
		
		// Marking the type shown also saves TutoManager's state, so a shown tutorial is not
		// offered again after a restart.
		TutoManager.instance.TutoHasBeenShown(type);
	}
}
