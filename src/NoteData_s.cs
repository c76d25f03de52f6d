/*
 * Save form of one day's notes, holding each timeline entry as its own serialized string.
 */
using System.Linq;
using System.Collections.Generic;

public class NoteData_s  {
	public int day;
	public List<string> timeLines = new List<string>();

	public NoteData_s (NoteData dt){
		day = dt.day;
		timeLines = dt.timeLines.Select (s => s.SerializValue ()).ToList ();
	}
}
