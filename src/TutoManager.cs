/*
 * Tracks which tutorial types have been shown, saved to a binary file, and decides when new ones
 * appear: right away or after a delay, or queued by priority until the end of the turn. The
 * singleton loads its state on construction. StartOfTurn empties the queue, requests fill it, and
 * EndOfTurn shows the first entry that is still valid.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class TutoManager
{
	public static readonly TutoManager instance;
	/// <summary>
	/// Only the presence of a key matters; TutoHasBeenShown writes 1 as the value.
	/// </summary>
	protected Dictionary<int, int> _shownTutos; 
    
	protected List<Tuto> _toShowEndOfTurn = new List<Tuto>();

	static TutoManager()
	{
	    instance = new TutoManager();
	}
	
	private TutoManager(){
		Load();
	}
	
	public void StartOfTurn(){
		_toShowEndOfTurn.Clear();
	}
	
	public bool EndOfTurn(){
		if(_toShowEndOfTurn.Count > 0){
			for(int i = 0 ; i < _toShowEndOfTurn.Count ; i++){
				Tuto tuto = _toShowEndOfTurn[i];
				if(tuto.IsStillValid()){
					Debug.Log("TutoManager show type=" + tuto.type);
					// Shows the first valid entry after a 0.5 delay and returns true, leaving the
					// queue as it is; if no entry is valid, the queue is cleared.
					Futile.instance.StartDelayedCallback(tuto.Show, 0.5f);
					return true;
				}
			}
			_toShowEndOfTurn.Clear();
		}
		return false;
	}
	
	public void TutoHasBeenShown(TutoType type){
		_shownTutos[(int)type] = 1;
		Save();
	}
	
	public bool IsTutoAlreadyShown(TutoType type){
		if(_shownTutos.ContainsKey((int)type)){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns true only when the tutorial has not been shown and is valid now; a delay of zero or
	/// less shows it synchronously.
	/// </summary>
	public bool RequestShowTutoNow(TutoType type, float delay, FNode node, Vector2 nodeOffset, Action<Tuto> tutoShowAction, Action<Tuto> tutoValidAction = null, float pointerMargin = 30){
		if(!IsTutoAlreadyShown(type)){
			Tuto tuto = new Tuto(type, node, nodeOffset, tutoShowAction, tutoValidAction, pointerMargin);
			if(tuto.IsStillValid()){
				Debug.Log("TutoManager show type=" + tuto.type);
				if(delay <= 0){
					tuto.Show();
				}
				else{
					Futile.instance.StartDelayedCallback(tuto.Show, delay);
				}
				return true;
			}
		}
		return false;
	}
	
	public void RequestShowTutoEndOfTurn(TutoType type, FNode node, Vector2 nodeOffset, Action<Tuto> tutoShowAction, Action<Tuto> tutoValidAction = null, float pointerMargin = 30){
		if(!IsTutoAlreadyShown(type)){
			Tuto tuto = new Tuto(type, node, nodeOffset, tutoShowAction, tutoValidAction, pointerMargin);
			
			bool added = false;
			// Inserts the new tutorial before the first entry it outranks, which keeps the queue
			// sorted by order; an equal priority goes after the existing entries. For example,
			// with a queue of [Attack 200], a new Combine 100 goes first.
			for(int i = 0 ; i < _toShowEndOfTurn.Count ; i++){
				Tuto item = _toShowEndOfTurn[i];
				if(tuto.IsMoreImportantThan(item)){
					_toShowEndOfTurn.Insert(i, tuto);
					added = true;
					break;
				}
			}
			if(!added){
				_toShowEndOfTurn.Add(tuto);
			}
		}
	}
	
	public void ResetTutos(){
		Defaults();
		Save();
	}

    //Save
	protected void Defaults(){
		_shownTutos = new Dictionary<int, int>();
	}

    public void Load()
    {
        byte[] bytes = FileUtils.Load("tutostate_0.bin");

        if (bytes == null)
        {
            Defaults();
            return;
        }

        try{
            using (MemoryStream ms = new MemoryStream(bytes)){
                using (BinaryReader br = new BinaryReader(ms)){
                    DeserializeSuite(br);
                }
            }
        }
        catch(Exception e){
            // A corrupt file is logged and replaced by empty state, so construction does not fail.
            Debug.LogException(e);
            Defaults();
        }
    }

    public void Save() {
        using (MemoryStream ms = new MemoryStream()){
            using (BinaryWriter bw = new BinaryWriter(ms)){
                SerializeSuite(bw);
                FileUtils.Save("tutostate_0.bin", ms.ToArray());
            }
        }
    }

    public void SerializeSuite(BinaryWriter bw) {
        const int lastSaveVersion = 0;
        bw.Write(lastSaveVersion);

		BinaryUtils.Write(_shownTutos, bw);
	}

    public void DeserializeSuite(BinaryReader br) {
        int readSaveVersion = (int)br.ReadInt32();
        // A negative version is treated as having no saved state.
        if (readSaveVersion < 0)
        {
            Defaults();
            return;
        }
		
		_shownTutos = BinaryUtils.ReadDicoIntInt(br);
	}
}
