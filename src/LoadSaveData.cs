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
	/// The instance is built before fileName is assigned, so the constructor's Load runs with a
	/// null fileName.
	/// </summary>
	static LoadSaveData(){
		instance = new LoadSaveData();
		fileName = "TODO";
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
