/*
 * Save form of a role entry in a note: the fairy id, the text, and each item serialized to a
 * string.
 */
using System.Linq;
using System.Collections.Generic;

public class NoteRoleData_s {
	public int fairyId;
	public List<string> items = new List<string>();
	public string text;

	public NoteRoleData_s(NoteRoleData dt){
		fairyId = dt.fairyId;
		items = dt.items.Select (s => s.SerializValue ()).ToList ();
		text = dt.text;
	}
}
