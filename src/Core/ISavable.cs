/// <summary>
/// Something that writes its state into the save dictionary (OBROFENSaveData.Dico) and reads it
/// back, under the key and index it is given.
/// </summary>
public interface ISavable
{
	/// <summary>
	/// The key its data is stored under.
	/// </summary>
	string Key { get; }

	void WriteSaveData(string key, int index);

	void ReadSaveData(string key, int index);
}
