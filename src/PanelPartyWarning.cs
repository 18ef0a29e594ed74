/*
 * Fills the warning popup shown when a formation breaks a quest's entry limit. SetWarning builds a
 * title and body from the limit category: a cost cap, a set of allowed jobs, or a rarity
 * condition. It then appends a closing instruction shared by every category. Hide closes the
 * popup.
 */
using UnityEngine;

public class PanelPartyWarning : MonoBehaviour {
	public GameObject	_nullPanel;
	public UILabel		_txtTitle;
	public UILabel		_txtWarning;


	/// <summary>
	/// Indexed by job id 0 to 4; index 5 is empty, and the job case skips it.
	/// </summary>
	private readonly string[] _jobTxt =
	{
		"戦士",		// 戦士
		"弓使い",	// 弓使い
		"魔法使い",	// 魔法使い
		"僧侶",		// 僧侶
		"騎士",		// 騎士
		string.Empty,
	};

	/// <summary>
	/// Indexed by rarity value 1 to 6, so index 0 is empty.
	/// </summary>
	private readonly string[] _rarityTxt =
	{
		string.Empty,
		"N",	// RARITY_NORMAL = 1,
		"HN",	// RARITY_HN     = 2,
		"R",	// RARITY_RARE   = 3,
		"SR",	// RARITY_SR     = 4,
		"SSR",	// RARITY_SSR    = 5,
		"UR",	// RARITY_UR     = 6,
	};


	// Use this for initialization
	void Awake () {
	}

	// Update is called once per frame
	void Update () {
	}



	public void SetWarning ( LimitBattleData limitData )
	{
		_nullPanel.SetActive(true);

		// 警告表題文
		string titleStr = string.Empty;
		// 警告中身
		string warningStr = string.Empty;
		// For a category not listed here, both texts stay empty apart from the shared closing
		// line.
		switch ( limitData.category )
		{
		case LimitBattleType.cost:
			titleStr = "COST上限" + limitData.param.border + "的人物";
			warningStr =  "由于队伍COST超过了出击条件的COST\n因此无法出击。\n";
			break;
		case LimitBattleType.job:
			int[] enable_jobs = limitData.param.enable_jobs;
			System.Collections.Generic.List<int> contain_jobs = new System.Collections.Generic.List<int>(6);
			System.Collections.Generic.List<int> removal_jobs = new System.Collections.Generic.List<int>(6);
			for(int i = 0; i < enable_jobs.Length; i++)
			{
				contain_jobs.Add(enable_jobs[i]);
			}
			// Collects the jobs 0 to 4 that are not in the allowed set.
			for(int i = 0; i < 6; ++i)
			{
				if(i == 5)
					continue;
				if(contain_jobs.Contains(i) == false)
					removal_jobs.Add(i);
			}
			// The title names the shorter list. With jobs {0,1} allowed, three are excluded, so
			// the two allowed jobs are listed. With {0,1,2,3} allowed, only job 4 is named as
			// excluded.
			if(contain_jobs.Count <= removal_jobs.Count)
			{
				for(int i = 0; i < contain_jobs.Count; ++i)
				{
					titleStr += _jobTxt[contain_jobs[i]];
					if(i < contain_jobs.Count - 1)
						titleStr += "・";
				}
				titleStr += "限定任务";
			}
			else
			{
				for(int i = 0; i < removal_jobs.Count; ++i)
				{
					titleStr += _jobTxt[removal_jobs[i]];
					if(i < removal_jobs.Count - 1)
						titleStr += "・";
				}
				titleStr += "无法使用";
			}
			warningStr =  "没有符合职业条件的卡片\n在队伍内。\n";
			break;
		case LimitBattleType.rarity:
			// EQUALITY means exactly that rarity; any other comparison is worded as that rarity or
			// below.
			if(limitData.param.compare == LimitBattleData.LimitParam.COMPAIR_FLG.EQUALITY)
			{
				titleStr = _rarityTxt[limitData.param.rarity] + "限定卡片的任务";
			}
			else
			{
				titleStr = "能力" + _rarityTxt[limitData.param.rarity] + "以下限定的任务";
			}
			warningStr =  "没有无法能力条件的卡片\n在队伍内。\n";
			break;
		}

		// 合わせた警告表題文
		warningStr += "条件に合わせてパーティを編成して下さい";

		// 警告表\示内容
		_txtTitle.text		= titleStr;
		_txtWarning.text	= warningStr;
	}

	public void Hide()
	{
		_nullPanel.SetActive(false);
	}
}
