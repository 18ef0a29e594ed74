using UnityEngine;
using System.Collections.Generic;

// The battle's effects: particle prefabs ("Effect/" + name) placed on the field under Group_Effect, kept in a list
// until they end (their particles stop, or their life time passes) or the battle clears them; also the names of the
// element-coloured bullets and bombs, and the bone model a character turns into.
public class BattleEffectManager : MonoBehaviour
{
	class cEffect
	{
		public Transform _trans;
		public bool _highPriority, _autoDestroy;
		public float _lifeTime;		// 0: until the particles end
		public float _time;
	}

	static BattleEffectManager _instance;
	readonly List<cEffect> _effects = new List<cEffect>();
	Mesh _boneMesh;
	Texture _boneTexture;

	public static BattleEffectManager Get()
	{
		return _instance;
	}

	void Awake()
	{
		if (_instance == null) _instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	public Transform SetParticleSystem(bool highPriority, string name, Vector3 pos)
	{
		return SetParticleSystem(highPriority, name, pos, Vector3.one, false, 0f, true, true);
	}

	public Transform SetParticleSystem(bool highPriority, string name, Vector3 pos, Vector3 scale, bool reverse = false, bool autoDestroy = true)
	{
		return SetParticleSystem(highPriority, name, pos, scale, reverse, 0f, autoDestroy, true);
	}

	public Transform SetParticleSystem(bool highPriority, string name, Vector3 pos, Vector3 scale, float lifeTime, bool autoDestroy, bool uvChange)
	{
		return SetParticleSystem(highPriority, name, pos, scale, false, lifeTime, autoDestroy, uvChange);
	}

	// highPriority effects keep their speed in slow motion; reverse turns the effect to face the other side (uvChange
	// mirrors it instead of only turning it); autoDestroy removes it when it ends; lifeTime > 0 ends it after that time.
	public Transform SetParticleSystem(bool highPriority, string name, Vector3 pos, Vector3 scale, bool reverse, float lifeTime, bool autoDestroy, bool uvChange)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Effect/" + name), pos, Quaternion.identity);
		Transform trans = obj.transform;
		BattleManager bm = BattleManager.Get();
		if (bm != null && bm.Group_Effect != null) trans.parent = bm.Group_Effect;
		trans.position = pos;
		if (reverse) {
			trans.rotation = Quaternion.Euler(0f, 180f, 0f);
			if (uvChange) scale.x = -scale.x;
		}
		trans.localScale = scale;
		if (autoDestroy) foreach (ParticleSystem ps in obj.GetComponentsInChildren<ParticleSystem>()) ps.loop = false;
		_effects.Add(new cEffect { _trans = trans, _highPriority = highPriority, _autoDestroy = autoDestroy, _lifeTime = lifeTime });
		return trans;
	}

	void Update()
	{
		for (int i = _effects.Count - 1; i >= 0; i--) {
			cEffect e = _effects[i];
			if (e._trans == null) { _effects.RemoveAt(i); continue; }
			float scale = Time.timeScale;
			bool slow = scale > 0f && scale < 1f;
			e._time += (e._highPriority && slow) ? Time.unscaledDeltaTime : Time.deltaTime;
			ParticleSystem[] list = e._trans.GetComponentsInChildren<ParticleSystem>();
			bool playing = false;
			foreach (ParticleSystem ps in list) {
				// in slow motion a high-priority effect runs at normal speed
				if (e._highPriority) ps.playbackSpeed = slow ? 1f / scale : 1f;
				playing |= ps.isPlaying || ps.isPaused;
			}
			bool end = e._lifeTime > 0f ? e._time >= e._lifeTime : (list.Length > 0 && !playing);
			if (end && (e._autoDestroy || e._lifeTime > 0f)) {
				Destroy(e._trans.gameObject);
				_effects.RemoveAt(i);
			}
		}
	}

	// Forgets the effects that are gone (at a wave's change).
	public void checkEffectRef()
	{
		_effects.RemoveAll(e => e._trans == null);
	}

	// Ends every effect on the field (at the battle's end).
	public void clearEffectRef()
	{
		foreach (cEffect e in _effects) if (e._trans != null) Destroy(e._trans.gameObject);
		_effects.Clear();
	}

	// The suffix of a fighter's element effects, from its effect flags.
	static string ElementSuffix(long effectFlag)
	{
		if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.FIRE)) return "Fire";
		if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.ICE)) return "Ice";
		if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.POISON)) return "Poison";
		if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.BLIND)) return "Dark";
		if (Constants.GetEffectFlag(effectFlag, EFFECT_FLAG.SLOW)) return "Slow";
		return "Nml";
	}

	// The shot of a normal shooting skill (loaded as "Effect/" + name).
	public string getBulletName_ShootNormal(BattleParam param)
	{
		return "Prefab/BtEffect_NM_Bullet_" + ElementSuffix(param.effectFlag);
	}

	// The bit of a magic circle skill.
	public static GameObject getBullet_MAGIC_CIRCLE(BattleParam param)
	{
		return Resources.Load("Effect/Prefab/BtEffect_SP_MagicCircle_" + ElementSuffix(param.effectFlag)) as GameObject;
	}

	// The blast of a spreading bomb of the given size.
	public static string getBombEffect_SPREAD(int size, int effectFlag)
	{
		return string.Format("Prefab/BtEffect_SP_Bomb{0:D2}_{1}", size, ElementSuffix(effectFlag));
	}

	public Mesh getBoneMesh()
	{
		if (_boneMesh == null) _boneMesh = Resources.Load("Chara/Bone/bone_mesh", typeof(Mesh)) as Mesh;
		return _boneMesh;
	}

	public Texture getBoneTexture()
	{
		if (_boneTexture == null) _boneTexture = Resources.Load("Chara/Bone/bone_tex", typeof(Texture)) as Texture;
		return _boneTexture;
	}
}
