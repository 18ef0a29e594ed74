using System.Collections.Generic;

// Boss patterns (skills used within an HP range) and boss skills, by id. Loading adds to what is there.
public class daBattleBossParameter
{
	public readonly List<BattleBossPattern> patterns = new List<BattleBossPattern>();
	public readonly List<BattleBossSkill> skills = new List<BattleBossSkill>();

	public BattleBossSkill getBosSkill(int skillid) { return skills.Find(s => s.skillid == skillid); }
	public BattleBossPattern getBossPattern(int patternid) { return patterns.Find(p => p.patternid == patternid); }

	// Orders by id and links each pattern to its skills (the skills must be loaded first).
	public void SortList()
	{
		patterns.Sort((a, b) => a.patternid - b.patternid);
		skills.Sort((a, b) => a.skillid - b.skillid);
		foreach (BattleBossPattern p in patterns) p.makeListBattleBossSkill();
	}
}
