/// <summary>
/// Save form of NoteManager, holding the day data as its own serialized string.
/// </summary>
public class NoteManager_s {

	public string currentDayData;
	public NoteManager_s (NoteManager mng) {
		currentDayData = mng.currentDayData.SerializValue ();
	}
}
