/// <summary>
/// A report result row filled by the base parser from str. The category is parsed from name, so
/// name must exactly match a ResultCategory member or Enum.Parse throws.
/// </summary>
public class ReportResultData : GameBaseData{
	public int score;
	public string rank;
	public string description;

	public ResultCategory resultCategory;

	public enum ResultCategory{
		DEALTH_COUNT,
		BLUEPRINT,
		HEALTH,
		DECOLORATION
	}

	public ReportResultData (string str) : base(str) {
		score = i;
		rank = s;
		description = s;
		resultCategory = (ResultCategory)System.Enum.Parse(typeof(ResultCategory) , name);
	}
}
