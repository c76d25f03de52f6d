/*
 * Save form of a timeline entry: its time and place labels, plus each item serialized to its own
 * string.
 */
using System.Linq;
using System.Collections.Generic;

public class NoteTimeLineData_s  {

	public string timeStr;
	public string pointStr;
	public List<string> items = new List<string>();

	public NoteTimeLineData_s(NoteTimeLineData dt){
		timeStr = dt.timeStr;
		pointStr = dt.pointStr;
		items = dt.items.Select (s => s.SerializValue ()).ToList ();
	}
}
