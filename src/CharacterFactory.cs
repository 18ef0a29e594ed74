using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

// Builds the fighters: asks for their model and weapon assets, and makes a fighter object with its body, weapons
// and the components CharaBehavior works through.
public static class CharacterFactory
{
	// One asset to load: type, bundle path and name; _fullPath ("path/name") orders and compares them.
	public class cLoadRequestData
	{
		public System.Type _type;
		public string _path;
		public string _name;
		public string _fullPath;

		public cLoadRequestData(System.Type type, string path, string name) {
			_type = type;
			_path = path;
			_name = name;
			_fullPath = path + "/" + name;
		}
	}

	const string CHARA_BUNDLE = "Bundle/Chara";
	const string WEAPON_BUNDLE = "Bundle/Weapon";
	const string MAIN_WEAPON_NODE = "weapon_main";	// bones the weapons hang on
	const string SUB_WEAPON_NODE = "weapon_sub";

	internal static string GetModelName(int cid) { return string.Format("cha_{0:D4}", cid); }
	static string getWeaponName(int weaponID) { return string.Format("wep_{0:D4}", weaponID); }
	static string getShieldName(int weaponID) { return string.Format("wep_{0:D4}_sub", weaponID); }

	// A shielder's sub weapon is its shield.
	static bool hasShield(int cid) {
		charaParameter cp = DataManager.chara.get(cid);
		return cp != null && cp.jobtype == (int)JOB_TYPE.SHIELD;
	}

	// The assets of a character (and its weapon when weaponID > 0), requested from the asset bundles.
	public static List<cLoadRequestData> LoadCharacter(int cid, int weaponID, bool isParty, eCharaType type) {
		List<int> none = new List<int>();
		return LoadCharacter(DataManager.chara.get(cid), weaponID, isParty, type, false, ref none);
	}

	// With useDuplicationCheck the characters in duplication are left out and the caller requests the assets itself
	// (EnemyManager's stages); otherwise they are requested here.
	public static List<cLoadRequestData> LoadCharacter(charaParameter param, int weaponID, bool isParty, eCharaType type, bool useDuplicationCheck, ref List<int> duplication) {
		List<cLoadRequestData> list = new List<cLoadRequestData>();
		if (param == null || (useDuplicationCheck && duplication.Contains(param.cid))) {
			return list;
		}
		duplication.Add(param.cid);
		list.Add(new cLoadRequestData(typeof(GameObject), CHARA_BUNDLE, GetModelName(param.cid)));
		if (weaponID > 0) {
			list.Add(new cLoadRequestData(typeof(GameObject), WEAPON_BUNDLE, getWeaponName(weaponID)));
			if (param.jobtype == (int)JOB_TYPE.SHIELD) {
				list.Add(new cLoadRequestData(typeof(GameObject), WEAPON_BUNDLE, getShieldName(weaponID)));
			}
		}
		if (!useDuplicationCheck) {
			AssetBundleManager abm = AssetBundleManager.Get();
			list.ForEach(d => abm.LoadRequest(d._type, d._path, d._name));
		}
		return list;
	}

	public static List<string> getFullPathList(List<cLoadRequestData> list) {
		return list.ConvertAll(d => d._fullPath);
	}

	// The loaded asset, or the resource itself when it was not asked for.
	static GameObject instantiate(string bundle, string name) {
		GameObject prefab = AssetBundleManager.Get().GetObject(typeof(GameObject), name, bundle) as GameObject;
		if (prefab == null) {
			prefab = Resources.Load(bundle + "/" + name, typeof(GameObject)) as GameObject;
		}
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = name;
		return go;
	}

	// The node of the given name under node, made when the model lacks it.
	static Transform weaponNode(Transform node, string name) {
		Transform t = getNodeFromName(name + "$", node);
		if (t == null) {
			t = new GameObject(name).transform;
			t.parent = node;
			t.localPosition = Vector3.zero;
		}
		return t;
	}

	// {body, main weapon, sub weapon}; a weapon slot is null when the character has none.
	public static GameObject[] CreateCharacter(eCharaType type, int cid, int weaponID) {
		GameObject[] rgo = new GameObject[3];
		rgo[0] = instantiate(CHARA_BUNDLE, GetModelName(cid));
		Transform body = rgo[0].transform;
		Transform main = weaponNode(body, MAIN_WEAPON_NODE);
		Transform sub = weaponNode(body, SUB_WEAPON_NODE);
		if (weaponID > 0) {
			rgo[1] = instantiate(WEAPON_BUNDLE, getWeaponName(weaponID));
			rgo[1].transform.parent = main;
			rgo[1].transform.localPosition = Vector3.zero;
			if (hasShield(cid)) {
				rgo[2] = instantiate(WEAPON_BUNDLE, getShieldName(weaponID));
				rgo[2].transform.parent = sub;
				rgo[2].transform.localPosition = Vector3.zero;
			}
		}
		return rgo;
	}

	// A fighter at ground cell (x, z): CharaBehavior with the body, weapons, motion events, material and collider.
	public static GameObject CreateCharacterByParam(eCharaType type, BattleParam param, string name, int x, int z) {
		GameObject go = new GameObject(name.Replace(" #", "_"));	// "Chara_0", "Enemy_3": one word, for a finger's pick by name
		Transform root = go.transform;
		root.position = GroundManager.GetPos(x, z);
		Transform scope = new GameObject("Scope").transform;
		scope.parent = root;
		scope.localPosition = GroundManager.GetOffsetChara();

		CharaBehavior cb = go.AddComponent<CharaBehavior>();
		cb._type = type;
		cb._param = param;
		cb._startPos = root.position;

		GameObject[] rgo = CreateCharacter(type, param.cid, param.weaponID);
		GameObject body = rgo[0];
		body.name = "cha_body";
		cb._bodyTransform = body.transform;
		cb._bodyTransform.parent = root;
		cb._bodyTransform.localPosition = GroundManager.GetOffsetChara();
		cb._weaponTransform1 = rgo[1] != null ? rgo[1].transform : null;
		cb._weaponTransform2 = rgo[2] != null ? rgo[2].transform : null;
		cb.charaAnim = body.animation;
		cb._animPhisics = true;

		CharaMotionList motion = DataManager.motionlist.Get(param.motionID);
		body.AddComponent<CharaMotionEvent>().Initialize(cb, motion != null ? motion._boneType : null);
		cb._charaMat = body.AddComponent<CharaMaterial>();
		cb._charaMat.InitDirection(type);
		body.tag = "Character";
		if (type == eCharaType.PLAYER) {
			body.layer = LayerMask.NameToLayer("Player");
		}
		SphereCollider col = body.AddComponent<SphereCollider>();
		col.isTrigger = true;
		float r = cb._charaMat.GetBoundsRadius();
		col.center = new Vector3(0, r, 0);
		col.radius = r;
		// Tilted toward the camera and turned to face the other side, like the model swap does.
		cb._bodyTransform.Rotate(new Vector3(45.0f, 0.0f, 0.0f));
		cb._bodyTransform.Rotate(new Vector3(0.0f, (type == eCharaType.PLAYER) ? 225f : 135f, 0.0f));

		cb.Initialize();
		return go;
	}

	// A bomb to throw (a skill's model).
	// A bomb model; BombThrowCtrl animates and tints its "BombBody" node, made when the model lacks it.
	public static GameObject createBombModel(int type) {
		GameObject go = instantiate(CHARA_BUNDLE, string.Format("bomb_{0:D2}", type));
		if (go.transform.FindChild("BombBody") == null) {
			GameObject body = new GameObject("BombBody");
			body.transform.parent = go.transform;
			body.AddComponent<MeshRenderer>();
		}
		return go;
	}

	public static Transform getMainWeaponNode(eCharaType type, Transform node) { return getNodeFromName(MAIN_WEAPON_NODE + "$", node); }
	public static Transform getSubWeaponNode(eCharaType type, Transform node) { return getNodeFromName(SUB_WEAPON_NODE + "$", node); }

	// The first node under node (itself included, depth first) whose name matches the pattern; null when none.
	public static Transform getNodeFromName(string pattern, Transform node) {
		if (node == null) {
			return null;
		}
		if (Regex.IsMatch(node.name, pattern)) {
			return node;
		}
		for (int i = 0; i < node.childCount; i++) {
			Transform t = getNodeFromName(pattern, node.GetChild(i));
			if (t != null) {
				return t;
			}
		}
		return null;
	}
}
