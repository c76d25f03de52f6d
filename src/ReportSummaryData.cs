/// <summary>
/// Report summary row, a score and summary text, filled by the base parser from str.
/// </summary>
public class ReportSummaryData : GameBaseData{
	public int score;
	public string summary;
	public ReportSummaryData (string str) : base(str) {
		score = i;
		summary = s;
	}
}
