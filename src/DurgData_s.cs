/// <summary>
/// Save form of a drug entry, keeping the drug only by its id.
/// </summary>
public class DurgData_s {

	public int chaId;
	public int durgId;
	public int hours;

	public DurgData_s (DurgData data) {
		chaId = data.chaId;
		durgId = data.durg.id;
		hours = data.hours;	
	}
}
