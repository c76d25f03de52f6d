/*
 * A report score row filled by the base parser from str. The category comes from name, which must
 * exactly match a ScoreCategory member or Enum.Parse throws.
 */
using System;

public class ReportScoreData : GameBaseData{
	public int min;
	public int score;

	public ScoreCategory scoreCategory;

	public enum ScoreCategory{
		TOTAL_DEATH,
		BLUEPRINT_S,
		BLUEPRINT_A,
		CHAR_HP,
		CHAR_HUNGRY,
		CHAR_MOOD,
		CHAR_SICK,
		DECORATION_COUNT
	}

	public ReportScoreData (string str) : base(str) {
		min = i;
		score = i;
		scoreCategory = (ScoreCategory)Enum.Parse(typeof(ScoreCategory) , name);
	}
}
