/*
 * Reads newline-separated text assets from Unity Resources and turns each line into a record,
 * storing the records in id-keyed tables that the rest of the game reads through a lazily created
 * singleton. init builds the shared tables: language, events, items, characters, chat, purchases,
 * audio and grades. LoadPrivateData builds the tables for one lead character id, and it must run
 * after init because LoadChaNameData renames characters already in chaDataDic. Every item loader
 * also writes into objsDic, so item ids must not repeat across the five item kinds.
 * ReloadLanguageConfig repeats both passes after a language change.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using static Fairy;


/// <summary>
/// Unity component that holds every loaded config table. It is reached through the instance
/// property rather than placed by hand, since _instance is assigned only inside that getter.
/// </summary>
public class GameDataManager : MonoBehaviour {

	#region 变量

	/// <summary>
	/// 角色名称字典
	/// </summary>
	public Dictionary<int,ChaNameData> chaNameDic = new Dictionary<int, ChaNameData>();
	/// <summary>
	/// 所有事件
	/// </summary>
	public Dictionary<int,BaseEventData> EventDic = new Dictionary<int, BaseEventData>();
	/// <summary>
	/// 白天事件
	/// </summary>
	public Dictionary<int,DayEventData> dayEventDic = new Dictionary<int, DayEventData>();
    /// <summary>
    /// ExploreEventData
    /// </summary>
    public Dictionary<int, ExploreEventData> exploreEventDic = new Dictionary<int, ExploreEventData>();
    /// <summary>
    /// 桌面行动数据
    /// </summary>
    public Dictionary<int,DeskActionItem> deskDataDic = new Dictionary<int, DeskActionItem>();
	/// <summary>
	/// 道具字典
	/// </summary>
	public Dictionary<int, ConsumeItem> consumeItemDic = new Dictionary<int, ConsumeItem>();
	public Dictionary<int, Equipment> equipmentDic = new Dictionary<int, Equipment> ();
	public Dictionary<int, DesignsItem> designsDic = new Dictionary<int, DesignsItem> ();
	/// <summary>
	/// Combined lookup of every item kind, filled by the consumable, equipment, design, scene desk
	/// and action desk loaders. CreateItemById reads from it.
	/// </summary>
	public Dictionary<int, Item> objsDic = new Dictionary<int, Item>();
    public Dictionary<int, SceneDeskItem> sceneDeskDic = new Dictionary<int, SceneDeskItem>();
    /// <summary>
    /// 人物数据字典
    /// </summary>
    public Dictionary<int, CharacterData> chaDataDic = new Dictionary<int,CharacterData>();
	/// <summary>
	///人物聊天
	/// </summary>
	public Dictionary<int,ChatData> chatDataDic = new Dictionary<int, ChatData>();
    /// <summary>
    /// 遗迹奖励
    /// </summary>
    public Dictionary<int, RuinesRewardData> ruinesDic = new Dictionary<int, RuinesRewardData>();
    /// <summary>
    /// 遗迹点数据
    /// </summary>
    public Dictionary<int, RuinesPointData> ruinesPointDic = new Dictionary<int, RuinesPointData>();
    /// <summary>
    /// 汇报参考性分数
    /// </summary>
    public List<ReportScoreData> reportScoreList = new List<ReportScoreData>();

    public List<ReportScoreData> reportTotalDeathList = new List<ReportScoreData>();
    public List<ReportScoreData> reportBlueprintSList = new List<ReportScoreData>();
    public List<ReportScoreData> reportBlueprintAList = new List<ReportScoreData>();
    public List<ReportScoreData> reportCharHpList = new List<ReportScoreData>();
    public List<ReportScoreData> reportCharHungryList = new List<ReportScoreData>();
    public List<ReportScoreData> reportCharMoodList = new List<ReportScoreData>();
    public List<ReportScoreData> reportCharSickList = new List<ReportScoreData>();
    public List<ReportScoreData> reportDecorationCountList = new List<ReportScoreData>();

	public Dictionary<int, ReportResultData> reportResultDeathCountDic = new Dictionary<int, ReportResultData>();
	public Dictionary<int, ReportResultData> reportResultBluePrintDic = new Dictionary<int, ReportResultData>();
	public Dictionary<int, ReportResultData> reportResultHealthDic = new Dictionary<int, ReportResultData>();
	public Dictionary<int, ReportResultData> reportResultDecorationDic = new Dictionary<int, ReportResultData>();
    public Dictionary<int, ReportSummaryData> reportSummaryDic = new Dictionary<int, ReportSummaryData>();
    //初始化人物资源
    public Dictionary<int, string> initChaResource = new Dictionary<int, string>();
    /// <summary>
    /// 购买项
    /// </summary>
    public Dictionary<int, PurchaseItem> purchaseItemDic = new Dictionary<int, PurchaseItem>();
    public Dictionary<int, ComicData> startGameComicDic = new Dictionary<int, ComicData>();
    public Dictionary<int, ComicData> endGameComicDic = new Dictionary<int, ComicData>();
    public Dictionary<int, ComicData> winterGameComicDic = new Dictionary<int, ComicData>();
    /// <summary>
    /// For each LivePara value, a table of int pairs taken from one line of LiveParaStage.
    /// </summary>
    public Dictionary<LivePara, Dictionary<int, int>> liveParaStage = new Dictionary<LivePara, Dictionary<int, int>>();
    /// <summary>
    /// 白天事件音频数据
    /// </summary>
    public Dictionary<int, DayAudioData> dayAudioDic = new Dictionary<int, DayAudioData>();
    /// <summary>
    /// 任务数据
    /// </summary>
    public Dictionary<int, TaskData> taskDataDic = new Dictionary<int, TaskData>();
    /// <summary>
    /// 人物任务剧情
    /// </summary>
    public Dictionary<int, TaskPlotData> taskPlotDic = new Dictionary<int, TaskPlotData>();
    /// <summary>
    /// 人物状态聊天
    /// </summary>
    public Dictionary<int, StateChatData> stateChatDic = new Dictionary<int, StateChatData>();
    /// <summary>
    /// Keyed by the record's type, so the grade config may hold only one line per ComplainType.
    /// </summary>
    public Dictionary<ComplainType, ChaGradeData> gradeDic = new Dictionary<ComplainType, ChaGradeData>();
    private static GameDataManager _instance;

    #endregion

    #region 属性

    /// <summary>
    /// Maps keys to text for the current GameManager.language. PrivateLangeDic holds the same kind
    /// of map for the current lead character.
    /// </summary>
    public Dictionary<string, string> LangeDic = new Dictionary<string, string>();
    public Dictionary<string, string> PrivateLangeDic = new Dictionary<string, string>();
    /// <summary>
    /// 单例
    /// </summary>
    public static GameDataManager instance {
		get {
            // Unity's overloaded == also treats a destroyed component as null, so after the old
            // object is destroyed a fresh "[GameDataManager]" GameObject is created on the next
            // access.
            if (_instance == null) {
                GameObject go = new GameObject ("[GameDataManager]");
				_instance = go.AddComponent<GameDataManager> ();
            }
			return _instance;
		}
	}
    #endregion

    /// <summary>
    /// 初始加载
    /// </summary>
    public void init(){
        // These two tables are filled by several loaders that only call Add and never clear them.
        // Clearing them once here, before any loader runs, stops a second init from throwing on
        // duplicate keys.
        EventDic.Clear();
        objsDic.Clear();

        LoadLanguage();            
        LoadDayEvent();
        LoadConsumeItem();
		LoadEquipment ();
		LoadDesignsItem ();
        LoadActionDesk();
        LoadSceneDesk();
        LoadChaData ();
		LoadChatData ();
        LoadPurchaseData();
        LoadGameStartComicData();
        LoadChaInitResources ();
        LoadLiveParaStateData ();
        LoadDayAudioData ();
        LoadChaGradeConfig ();
        Debug.Log("GameDateManager init success ----------");
	}

    /// <summary>
    /// 加载主角专属数据
    /// </summary>
    public void LoadPrivateData(int leadId){
        // Needs chaDataDic from init, because LoadChaNameData renames those characters. Every file
        // path below embeds leadId.
        LoadPrivateLanguage (leadId);
        LoadChaNameData(leadId);
        LoadWinterConfig(leadId);
        LoadRuinesPointData (leadId);
		LoadRuinesData (leadId);
		LoadTaskConfig (leadId);
		LoadTaskPlotInfo (leadId);
		LoadStateChatData (leadId);
        LoadGameEndComicData(leadId);
    }


    #region data info

    /// <summary>
    /// 获取突发事件
    /// </summary>
    /// <returns></returns>
    public DayLogicEvent GetStuddenlyEvent() {
        return null;
	}
	/// <summary>
	/// 根据随机数，获得当天事件
	/// </summary>
	/// <param name="id">Identifier.随机数</param>
	public BaseEventData GetDayEventData(int id){
        // Passes the id straight through, so an id that no loaded day or night event uses throws.
        return GetEventDataById(id);
    }
    /// <summary>
    /// 获取事件
    /// </summary>
    /// <returns>The event data by identifier.</returns>
    /// <param name="id">Identifier.</param>
    public BaseEventData GetEventDataById(int id){
        // The indexer throws KeyNotFoundException for an unknown id. EventDic holds only what
        // LoadDayEvent added.
        return EventDic[id];
    }

    #endregion

    #region 数据加载
    /// <summary>
    /// 加载专属对话
    /// </summary>
    void LoadPrivateLanguage(int leadId){
        PrivateLangeDic.Clear ();
		// The language is appended before formatting. With leadId 3 and language "en" the path is
		// "Data/Cha_3/Language_3_en". If the asset is missing, the as-cast gives null and reading
		// file.text throws NullReferenceException.
		TextAsset file = (Resources.Load (string.Format("Data/Cha_{0}/Language_{0}_"+GameManager.language,leadId)) as TextAsset);
		// Lines are split on '\n' only and blank lines are dropped. A '\r' left by CRLF line
		// endings stays at the end of the value.
		string[] strings = file.text.Split('\n').Where(s=>!string.IsNullOrEmpty(s)).ToArray();
		foreach (var s in strings) {
			var kv = s.Split('|');
			string key = kv [0];
			// Removes the key and its first pipe, so later pipes stay in the value: "title|A|B"
			// gives key "title" and value "A|B". String.Replace removes every occurrence of key
			// plus pipe, not only the leading one.
			string value = s.Replace (key + "|", string.Empty);
			// Dictionary.Add throws ArgumentException if the same key appears on two lines.
			PrivateLangeDic.Add (key, value);
		}
    }

    void LoadGameEndComicData(int leadId){
        endGameComicDic.Clear();
        TextAsset file = (Resources.Load (string.Format("Data/Cha_{0}/EndGameComicData", leadId)) as TextAsset);
        // Blank lines are not filtered here, so a trailing newline sends an empty line to the
        // ComicData constructor.
        string[] strings = file.text.Split('\n');
        foreach (var s in strings) {
            ComicData c = new ComicData(s);
            c.SetPrivateForEnd();
            endGameComicDic.Add(c.id, c);
        }
    }

    public void LoadChaNameData(int leadId){
        chaNameDic.Clear();
        TextAsset file = (Resources.Load (string.Format("Data/Cha_{0}/ChaNameConfig", leadId)) as TextAsset);
        string[] strings = file.text.Split('\n');
        foreach (var s in strings) {
            ChaNameData c = new ChaNameData(s);
            chaNameDic.Add(c.id, c);
        }

        // Each loaded character takes its display name from this lead's name table. A character id
        // missing from ChaNameConfig makes the indexer throw.
        foreach (var chaData in chaDataDic.Values) {
            chaData.ReSetName(chaNameDic[chaData.id].GetName());
        }
    }

    void LoadWinterConfig(int leadId){
        winterGameComicDic.Clear();
        TextAsset file = (Resources.Load (string.Format("Data/Cha_{0}/SnowGameComicData", leadId)) as TextAsset);
        string[] strings = file.text.Split('\n');
        foreach (var s in strings) {
            ComicData c = new ComicData(s);
            c.SetPrivateForSnow();
            winterGameComicDic.Add(c.id, c);
        }
    }

    void LoadRuinesData(int leadId){
        ruinesDic.Clear();
        TextAsset file = (Resources.Load (string.Format("Data/Cha_{0}/RuinesData", leadId)) as TextAsset);
        string[] strings = file.text.Split('\n');
        foreach (var s in strings) {
            RuinesRewardData c = new RuinesRewardData (s);
            ruinesDic.Add (c.id, c);
        }
    }

    void LoadTaskConfig(int leadId){
        taskDataDic.Clear ();
        TextAsset file = (Resources.Load (string.Format("Data/Cha_{0}/TaskData", leadId)) as TextAsset);
        string[] strings = file.text.Split('\n').Where(s=>!string.IsNullOrEmpty(s)).ToArray();
        foreach (var s in strings) {
            TaskData d = new TaskData (s);
            taskDataDic.Add (d.id, d);
        }
    }

    void LoadTaskPlotInfo(int leadId){
        taskPlotDic.Clear();
        TextAsset file = (Resources.Load (string.Format("Data/Cha_{0}/TaskPlotInfo", leadId)) as TextAsset);
        string[] strings = file.text.Split('\n').Where(s=>!string.IsNullOrEmpty(s)).ToArray();
        foreach (var s in strings) {
            TaskPlotData d = new TaskPlotData (s);
            taskPlotDic.Add (d.id, d);
        }
    }

    void LoadRuinesPointData(int leadId){
        ruinesPointDic.Clear ();
        TextAsset file = (Resources.Load (string.Format("Data/Cha_{0}/RuinesPointData", leadId)) as TextAsset);
        string[] strings = file.text.Split('\n');
        foreach (var s in strings) {
            RuinesPointData c = new RuinesPointData (s);
            ruinesPointDic.Add (c.id, c);
        }
    }

    void LoadStateChatData(int leadId){
        stateChatDic.Clear ();
        TextAsset file1 = (Resources.Load (string.Format("Data/Cha_{0}/ChaStateChatData", leadId)) as TextAsset);
        TextAsset file2 = (Resources.Load ("Data/AVPStateChatData") as TextAsset);

        // The newline joins the two files so that the last line of the first cannot merge with the
        // first line of the second. Ids must be unique across both files.
        var text = file1.text + "\n" + file2.text;
        string[] strings = text.Split('\n').Where(s=>!string.IsNullOrEmpty(s)).ToArray();
        foreach (var s in strings) {
            StateChatData c = new StateChatData (s);
            stateChatDic.Add (c.id, c);
        }

        // No user exists before a game has started. When one does, its complain manager is told
        // after the new state chat text is loaded.
        if (GameManager.instance.user != null) {
            GameManager.instance.user.complainManager.OnChangeLangeuage();
        }
    }

    void LoadDayEvent()
    {
		TextAsset file1 = (Resources.Load("Data/DayEvents") as TextAsset);
		TextAsset file2 = (Resources.Load("Data/NightEvents") as TextAsset);
        var text = file1.text + "\n" + file2.text;
        // Only dayEventDic is cleared here. EventDic was already cleared by init, so day and night
        // files together must not repeat an id, or either Add throws.
        dayEventDic.Clear();
        string[] strings = text.Split('\n');
        foreach (var s in strings)
        {
            // This loader strips '\r' before parsing, unlike the others.
            DayEventData data = new DayEventData(s.Replace("\r",string.Empty));
            dayEventDic.Add(data.id, data);
            // The same record object is stored in both tables.
            EventDic.Add(data.id, data);
        }
	}

	void LoadConsumeItem(){
		consumeItemDic.Clear ();
		TextAsset file = (Resources.Load("Data/ConsumeItem") as TextAsset);
		string[] strings = file.text.Split ('\n');
		foreach (var s in strings) {
			ConsumeItem c = new ConsumeItem (s);
			consumeItemDic.Add (c.id, c);
            // objsDic is shared with the other item loaders, so a consumable id equal to any
            // equipment, design or desk id throws.
            objsDic.Add (c.id, c);
		}
	}

	void LoadEquipment(){
		equipmentDic.Clear ();
		TextAsset file = (Resources.Load("Data/Equipment") as TextAsset);
		string[] strings = file.text.Split ('\n');
		foreach (var s in strings) {
			Equipment c = new Equipment (s);
			equipmentDic.Add (c.id, c);
            // Same shared-table rule as above: equipment ids must not match any other item id.
            objsDic.Add (c.id, c);
		}
	}

	void LoadDesignsItem(){
		designsDic.Clear ();
		TextAsset file = (Resources.Load("Data/DesignsItem") as TextAsset);
		string[] strings = file.text.Split ('\n');
		foreach (var s in strings) {
			DesignsItem c = new DesignsItem (s);
			designsDic.Add (c.id, c);
            // Design ids join the same combined item table.
            objsDic.Add (c.id, c);
		}
	}

    void LoadSceneDesk()
    {
        sceneDeskDic.Clear();
        TextAsset file = (Resources.Load("Data/SceneDesk") as TextAsset);
        string[] strings = file.text.Split('\n');
        foreach (var s in strings)
        {
            SceneDeskItem c = new SceneDeskItem(s);
            sceneDeskDic.Add(c.id, c);
            // Scene desk items also go into objsDic, so their ids share the same space as items.
            objsDic.Add(c.id, c);
        }
    }

    void LoadActionDesk()
    {
        deskDataDic.Clear();
        TextAsset file = (Resources.Load("Data/ActionDesk") as TextAsset);
        string[] strings = file.text.Split('\n');
        foreach (var s in strings)
        {
            DeskActionItem c = new DeskActionItem(s);
            deskDataDic.Add(c.id, c);
            // Action desk items go into objsDic as well.
            objsDic.Add(c.id, c);
        }
    }

    void LoadChaData()
    {
        chaDataDic.Clear();
        TextAsset file = (Resources.Load("Data/ChaData") as TextAsset);
        string[] strings = file.text.Split('\n');
        foreach (var s in strings)
        {
			// chaDataDic is filled before the private pass, because LoadChaNameData renames these
			// characters.
			CharacterData data = new CharacterData(s);
            chaDataDic.Add(data.id, data);
        }
	}

    void LoadLanguage(){
        LangeDic.Clear();
        // The file name depends on GameManager.language, so a language change takes effect only
        // after this runs again through init.
        TextAsset file = (Resources.Load("Data/Language_" + GameManager.language) as TextAsset);
		string[] strings = file.text.Split('\n').Where(s=>!string.IsNullOrEmpty(s)).ToArray();
        foreach (var s in strings) {
            var kv = s.Split('|');
            string key = kv [0];
			string value = s.Replace (key + "|", string.Empty);
			LangeDic.Add (key, value);
        }
	}

	void LoadChaGradeConfig()
    {
		gradeDic.Clear();
		TextAsset file = (Resources.Load("Data/ChaGradeConfig") as TextAsset);
		string[] strings = file.text.Split('\n').Where(s=>!string.IsNullOrEmpty(s)).ToArray();
		foreach (var s in strings)
        {
			ChaGradeData data = new ChaGradeData(s);
			// A repeated type on two lines throws on Add.
			gradeDic.Add(data.type, data);
        }
	}

    void LoadDayAudioData() {
        dayAudioDic.Clear ();
        TextAsset file = (Resources.Load ("Data/DayAudioData") as TextAsset);
        string[] strings = file.text.Split('\n');
        foreach (var s in strings) {
            DayAudioData c = new DayAudioData (s);
            dayAudioDic.Add (c.id, c);
        }
    }

	void LoadChatData()
	{
        chatDataDic.Clear();
        // Chat lines come from a language-specific file and blank lines are skipped.
        TextAsset file = (Resources.Load("Data/ChatData_" + GameManager.language) as TextAsset);
        string[] strings = file.text.Split('\n').Where(s=>!string.IsNullOrEmpty(s)).ToArray();
        foreach (var s in strings)
        {
            ChatData data = new ChatData(s);
			chatDataDic.Add(data.id, data);
        }
	}
    /// <summary>
    /// 加载购买项
    /// </summary>
    void LoadPurchaseData(){
		purchaseItemDic.Clear ();
		TextAsset file = (Resources.Load("Data/PurchaseItemData") as TextAsset);
		string[] strings = file.text.Split('\n');
		foreach (var s in strings) {
			PurchaseItem purchase = new PurchaseItem (s);
			// Keyed by itemId, not by a generic id field.
			purchaseItemDic.Add (purchase.itemId, purchase);
		}
	}

    void LoadGameStartComicData()
    {
    }
    //加载资源
    void LoadChaInitResources()
    {
        // Keys are 1-based line numbers. For "a\nb\n" the table is {1:"a", 2:"b", 3:""}, because
        // no blank-line filtering is done.
        initChaResource.Clear();
        TextAsset file = (Resources.Load("Data/ChaInitResources") as TextAsset);
        string[] strings = file.text.Split('\n');
        //通过循环存储数据
        for (int i = 1; i <= strings.Length; i++)
        {
            initChaResource.Add(i, strings[i - 1]);
        }
    }

    void LoadLiveParaStateData()
    {
        liveParaStage.Clear();
        TextAsset file = (Resources.Load("Data/LiveParaStage") as TextAsset);
        string[] strings = file.text.Split('\n');
        for (int i = 0; i < strings.Length; i++)
        {
            // Line format is a LivePara name followed by key/value pairs. "Hunger|0|1|50|2" gives
            // Hunger → {0:1, 50:2}.
            var strs = strings[i].Split('|');
            // Enum.Parse throws if the first field is not a LivePara member name, and an empty
            // trailing line would reach this call too.
            LivePara para = (LivePara)Enum.Parse(typeof(LivePara), strs[0]);
            liveParaStage.Add(para, new Dictionary<int, int>());
            for (int j = 1; j < strs.Length; j=j+2)
            {
                // Reads two fields per step, so a line with an odd number of trailing fields runs
                // past the end of strs and throws IndexOutOfRangeException.
                liveParaStage[para].Add(int.Parse(strs[j]), int.Parse(strs[j + 1]));
            }
        }
    }

    #endregion

    #region support method

    /// <summary>
    /// 获取对象对应的数据
    /// </summary>
    /// <returns>The data with identifier.</returns>
    /// <param name="id">Identifier.</param>
    public Item CreateItemById(int id)
    {
        // Returns the result of GetCopy on the stored entry for that id. An unknown id throws
        // KeyNotFoundException.
        return objsDic[id].GetCopy();
    }
	#endregion

    /// <summary>
    /// Rebuilds all shared tables for the current language. It reloads lead-specific tables only
    /// when a user exists, using that user's leadId, and that pass also notifies the complain
    /// manager through LoadStateChatData.
    /// </summary>
    public void ReloadLanguageConfig(){
        init ();
        if (GameManager.instance.user != null) {
            LoadPrivateData (GameManager.instance.user.leadId);
        }
    }
}
