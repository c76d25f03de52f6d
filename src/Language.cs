/*
 * Fills the UILabel on the same object with LangeDic's string for mark, and keeps the old text
 * when mark is missing or maps to an empty string.
 */
using UnityEngine;

public class Language : MonoBehaviour {
	
	
	public string mark;	
	private UILabel _lbl;
	
	private UILabel lbl
	{
		get{
				if(_lbl == null){
					_lbl = this.GetComponent<UILabel>();
				}
				return _lbl;
			}
	}
	
	public void RefreshLanguage()
	{
		string lblTXT = GetLange();
		if (!string.IsNullOrEmpty(lblTXT))
		{
			lbl.text = lblTXT;
		}
	}
	
	public string GetLange()
	{
		if (GameDataManager.instance.LangeDic.ContainsKey(mark))
		{
			return GameDataManager.instance.LangeDic[mark];	
		}
		return string.Empty;
	}
}
