/// <summary>
/// Save form of one line of talk and its image id.
/// </summary>
public class NoteTalkingData_s  {

	public string txt;
	public string imageID;

	public NoteTalkingData_s(NoteTalkingData dt){
		txt = dt.text;
		imageID = dt.imageID;
	}
}
