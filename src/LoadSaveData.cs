using System.IO;
using UnityEngine;

/// <summary>
/// Load save data.
/// </summary>
public class LoadSaveData : IBinarySerializable
{
	private static readonly LoadSaveData instance;

	protected static string fileName;

	/// <summary>
	/// fileName is assigned before the instance is built, so the constructor's Load reads that file.
	/// </summary>
	static LoadSaveData(){
		fileName = "TODO";
		instance = new LoadSaveData();
	}

	private LoadSaveData(){
		Load ();
	}

	public static LoadSaveData Instance{
		get{
			return instance;
		}
	}

	public void Load(){
		BinaryUtils.Load(fileName, this);
	}

	public void Save(){
		BinaryUtils.Save(fileName, this);
	}

	public void Defaults(){
	}
	
	public void SerializeSuite(BinaryWriter bw)
	{
		bw.Write(0); // version
	}

	public void DeserializeSuite(BinaryReader br, int version)
	{
		version = br.ReadInt32(); // version
	}
}
