/*
 * Fires a laser that a LineRenderer draws as a chain of points, each moving out along x at
 * constant speed and swinging in z on a sine wave. Initialize builds every point up front in
 * _PointList, but only the first _bulletNowNum are live. FixedUpdate releases one more every
 * _bulletGap seconds, advances the live points, hits targets and pulses the line width. Update
 * drops points that leave the ground area. update_line trims dead points from both ends of the
 * chain and resizes the line and its texture. The object destroys itself once every point has been
 * released and none remain.
 */
using System.Runtime;
using System;
using System.Collections.Generic;
using UnityEngine;
using MemShuffle;
using chUtils;



/// <summary>
/// スパイラルレーザー
/// </summary>
public class BulletSpiralLaser : Bullet
{
	private LineRenderer _lineRenderer;
	/// <summary>
	/// Extra point that stays at the local origin; until every point is released it supplies the
	/// final vertex, so the line reaches back to the emitter.
	/// </summary>
	private cPBullet _PointDummy;
	private float _lifeTime;
	private float _bulletPassTime;
	private float _bulletGap;
	private int _bulletAddNum;
	/// <summary>
	/// Number of points currently drawn; they are always the first _bulletNowNum nodes of
	/// _PointList.
	/// </summary>
	private int _bulletNowNum;
	/// <summary>
	/// Vertex count last given to the LineRenderer: live points plus one while the origin vertex is
	/// still shown.
	/// </summary>
	private int _bulletLastVertexNum;
	private int _bulletMax;
	private float _bulletWidth1;
	private float _bulletWidth2;
	private float _bulletWidth;
	/// <summary>
	/// Total emission time, gap times point count; FixedUpdate uses it as the period of the width
	/// pulse.
	/// </summary>
	private float _bulletAllLife;
	private LinkedList<cPBullet> _PointList = new LinkedList<cPBullet>();
	private List<float> _PointLifeTimeList = new List<float>();
	private Material _lineMaterial;
	private Vector2 _lineTextureScale;
	private Vector2 _lineTextureOffset;

	[Serializable]
	private class cPBullet {
		public bool _bEnable;
		public bool _bDummy;
		public float _lifeTime;
		public float _xspeed;
		public float _zlength;
		public float _radspeed;
		public Vector3 _position;
		/// <summary>
		/// Point's index scaled to 0..1 along the whole chain, used as its texture offset.
		/// </summary>
		public float _fBRate;
		public ParamS_int _damage = new ParamS_int(0);
		public List<CharaBehavior> _hitList;
	}

	void Awake()
	{
		this._myTransform = this.transform;
	}

	public void Initialize(CharaBehavior parent, eCharaType mytype, int damage, long attackflag, float pushPower, eDamageType dmgtype,
		float xspeed, float zlen, float rspeed, int pnum, float gap, float width1, float width2)
	{
		// The material is instantiated per laser because its texture scale and offset are changed
		// every time the chain changes.
		_lineMaterial = Instantiate(Resources.Load("Effect/Prefab/Materials/BtEffect_Laser")) as Material;
		_lineRenderer = GetComponent<LineRenderer>();
		_lineRenderer.material = this._lineMaterial;
		_lineTextureScale = _lineMaterial.GetTextureScale("_MainTex");
		_lineTextureOffset = _lineMaterial.GetTextureOffset("_MainTex");


		this._parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
		this._lifeTime = 0.0f;
		this._dmgType = dmgtype;
		this._myType = mytype;
		this._damage.Value = damage;
		this._attackFlag = attackflag;
		this._pushPower = pushPower;
		// Collision radius is a quarter of the starting width.
		this._radius = width1 * 0.5f * 0.5f;
		this._decRate = 1.0f;

		this._bulletPassTime = 0.0f;
		this._bulletGap = gap;
		this._bulletAddNum = 0;
		this._bulletNowNum = 0;
		this._bulletMax = pnum;
		this._bulletWidth1 = width1;
		this._bulletWidth2 = width2;

		this._bulletAllLife = this._bulletGap * pnum;

		Vector3 offset = GroundManager.GetOffsetEffect();

		// 攻撃属性によって速度方向を変える
		if (mytype == eCharaType.CHARACTOR)
		{
			this._velocity = new Vector2(-1.0f, 0.0f);
		}
		else if (mytype == eCharaType.ENEMY)
		{
			this._velocity = new Vector2(1.0f, 0.0f);
		}

		// 初期化
		this._PointList = new LinkedList<cPBullet>();
		for (int i = 0; i < pnum; i++)
		{
			cPBullet bb = new cPBullet();

			bb._bEnable = true;
			bb._lifeTime = 0.0f;
			bb._xspeed = xspeed * this._velocity.x;
			bb._zlength = zlen;
			bb._radspeed = rspeed * Mathf.Deg2Rad;
			// Spreads the points evenly over 0..1, e.g. pnum 5 gives 0, 0.25, 0.5, 0.75, 1.
			bb._fBRate = (float)i / (float)(pnum - 1);
			if (Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.MULTIHIT))
			{
				bb._hitList = new List<CharaBehavior>();
			}
			bb._damage.Value = damage;

			this._PointList.AddLast(bb);
		}

		cPBullet pbuElem1 = new cPBullet();

		pbuElem1._bEnable = true;
		pbuElem1._lifeTime = 0.0f;
		pbuElem1._xspeed = xspeed * this._velocity.x;
		pbuElem1._zlength = zlen;
		pbuElem1._radspeed = rspeed * Mathf.Deg2Rad;
		pbuElem1._fBRate = 1.0f;
		pbuElem1._damage.Value = damage;
		pbuElem1._position = Vector3.zero;

		_PointDummy = pbuElem1;

		_attackFlag = Constants.AddAttackFlag(_attackFlag, ATTACK_FLAG.ISBULLET);
		// Releases the first point at once; update_pos(false, 0) then places the vertices without
		// advancing any time.
		this.addBullet();

		update_pos(false, 0.0f);
	}

	/// <summary>
	/// Releases the next point and resizes the line and texture. It returns immediately once every
	/// point has been released.
	/// </summary>
	void addBullet()
	{
		if (_bulletAddNum >= _bulletMax)
			return;

		_bulletAddNum++;
		_bulletNowNum++;

		// 最後に頂点を1つ足しておく
		int add_count = 1;
		// The extra origin vertex is dropped once the last point is released, since no more points
		// will come from the emitter.
		if(_bulletAddNum >= _bulletMax)
		{
			add_count = 0;
		}

		// レーザーのテクスチャスクロール
		if (_bulletMax > 1)
		{
			if (_bulletNowNum + add_count > 1)
			{
				// Stretches the texture over the drawn share of the chain, e.g. 11 points with 4
				// released draws 5 vertices, giving a scale of 4/10 = 0.4.
				float rate = (float)(_bulletNowNum + add_count - 1) / (float)(_bulletMax - 1);

				_lineTextureScale.x = rate;
				_lineMaterial.SetTextureScale("_MainTex", _lineTextureScale);

				LinkedListNode<cPBullet> linkedListNode = _PointList.First;
				if (linkedListNode != null)
				{
					cPBullet value = linkedListNode.Value;
					// Offsetting by the head point's rate keeps the texture fixed to the points as
					// dead ones are trimmed from the front.
					_lineTextureOffset.x = value._fBRate;
					_lineMaterial.SetTextureOffset("_MainTex", _lineTextureOffset);
				}
			}
		}

		_bulletLastVertexNum = _bulletNowNum + add_count;
		_lineRenderer.SetVertexCount(_bulletNowNum + add_count);
	}


	void FixedUpdate()
	{
		float delta_time = BattleManager.GetDeltaTime();
		_lifeTime += delta_time;
		_bulletPassTime += delta_time;

		// Releases at most one point per call even if delta_time spans several gaps; the leftover
		// time carries over.
		if (_bulletPassTime >= _bulletGap)
		{
			_bulletPassTime -= this._bulletGap;
			this.addBullet();
		}

		update_pos(true, delta_time);

		if (_lifeTime < _bulletAllLife)
		{
			// Width follows half a sine wave over the emission time, e.g. an emission time of 1.0
			// gives width1 at 0, width2 at 0.5 and width1 again at 1.0.
			float rateSin = Mathf.Sin(Mathf.PI * _lifeTime / (this._bulletAllLife));
			_bulletWidth = this._bulletWidth1 + (this._bulletWidth2 - this._bulletWidth1) * rateSin;
			_lineRenderer.SetWidth(_bulletWidth, _bulletWidth);
		}
		else
		{
			this._lineRenderer.SetWidth(_bulletWidth1, _bulletWidth1);
		}
	}

	/// <summary>
	/// Moves the live points and writes them into the LineRenderer. With bUpadte false it only
	/// rewrites positions, with no time step, z follow or hits.
	/// </summary>
	private void update_pos(bool bUpadte, float delta_time)
	{
		CharaBehavior cb = null;
		// Once the owner is gone or dead the reference is dropped for good, so later frames no
		// longer move the laser or test hits.
		if (bUpadte && this._parentChara != null)
		{
			cb = _parentChara.Target;
			if (cb == null || cb.IsAlive() == false)
			{
				cb = null;
				_parentChara = null;

				if (this._hitList != null)
				{
					this._hitList.Clear();
					this._hitList = null;
				}
			}

			if (cb != null)
			{
				Vector3 position = this._myTransform.position;
				position.z = cb._transform.position.z;

				this._myTransform.position = position;
			}
		}

		bool flag = _bulletAddNum >= _bulletMax;

		Vector3 offset = GroundManager.GetOffsetEffect();

		if (_bulletNowNum > 0)
		{
			Vector3 parentpos = this._myTransform.position;
			bool updateline = false;
			int i = 0;
			LinkedListNode<cPBullet> node = _PointList.First;

			while (node != null)
			{
				LinkedListNode<cPBullet> next = node.Next;
				cPBullet bb = node.Value;

				// A disabled head point freezes in place, but disabled points further back keep
				// moving so the chain can catch up with it.
				if ((i == 0 && bb._bEnable) || i != 0)
				{
					if (bUpadte)
					{
						bb._lifeTime += delta_time;
					}
					Vector3 pos = Vector3.zero;

					// Position is relative to the laser transform: x = xspeed * t and z = zlength
					// * sin(radspeed * t).
					pos.x = bb._xspeed * bb._lifeTime;
					pos.y = 0.0f;
					pos.z = bb._zlength * Mathf.Sin(bb._radspeed * bb._lifeTime);

					bb._position = pos;
				}

				// Vertices include the ground effect offset, while hit tests below use the plain
				// transform position.
				_lineRenderer.SetPosition(i, bb._position + offset);

				if (bUpadte)
				{
					if (cb != null)
					{
						if (bb._bEnable)
						{
							// A point that reports a hit is disabled and the line is rebuilt after
							// the loop.
							bool HitFlag = this.checkCollision(bb, cb, bb._position + parentpos);
							if(HitFlag)
							{
								bb._bEnable = false;
								updateline = true;
							}
						}
					}
				}

				i++;
				if (i >= _bulletNowNum)
				{
					break;
				}

				node = next;
			}

			if (updateline)
				update_line();

			if (flag == false)
			{
				// Last vertex is the origin point while points are still being released.
				_lineRenderer.SetPosition(_bulletLastVertexNum - 1, _PointDummy._position + offset);
			}
		}
	}


	/// <summary>
	/// Deals damage from one point to the targets found at pos. It returns true only when the point
	/// should stop: a single hit that did not pass through.
	/// </summary>
	bool checkCollision(cPBullet bullet, CharaBehavior cb, Vector3 pos)
	{
		bool ret = false;
		List<Pair<CharaBehavior, float>> list = UpdateTargetList(pos, bullet._hitList);

		// Multi-hit attacks every target found and never stops the point; each hit scales the
		// point's damage by _decRate.
		if (Constants.GetAttackFlag(this._attackFlag, ATTACK_FLAG.MULTIHIT))
		{
			this._bStopMultihit = false;
			foreach (Pair<CharaBehavior, float> item in list)
			{
				if(item.Chara == null)
					continue;
				
				float support_longpushpower = cb._charaStatus.GetSupportAtkPushPower_long();
				cb.Attack(_dmgType, item.Chara, bullet._damage.Value, _pushPower + support_longpushpower, _attackFlag, this, this._nSkillTargetNum);
				if (this._hitList != null)
					this._hitList.Add(item.Chara);
				if (bullet._hitList != null)
					bullet._hitList.Add(item.Chara);

				bullet._damage.Value = (int)((float)bullet._damage.Value * _decRate);
				ret = false;
				if (this._bStopMultihit)
				{
					break;
				}
			}
		}
		else
		{
			if (list.Count > 0)
			{
				this._bStopMultihit = false;
				bool flag = true;
				CharaBehavior chara = list[0].Chara;
				if (chara != null)
				{
					float support_longpushpower = cb._charaStatus.GetSupportAtkPushPower_long();
					cb.Attack(_dmgType, chara, bullet._damage.Value, _pushPower + support_longpushpower, _attackFlag, this);
					// Only the first target in the list is attacked.
					ret = true;
				}
				if (this._bStopMultihit)
				{
					flag = true;
				}
				else if (Constants.GetAttackFlag(_attackFlag, ATTACK_FLAG.SHOT_THROUGH) && chara != null && chara.IsAlive() == false)
				{
					// With shot-through, killing the target lets the point go on, with damage
					// scaled by _decRate.
					flag = false;
					this._hitList.Add(chara);
					bullet._damage.Value = (int)((float)bullet._damage.Value * this._decRate);
				}
				ret = ret && flag;
			}
		}

		return ret;
	}

	/// <summary>
	/// Disables points whose ground column lies outside -1..groundWidth+1, rebuilds the line every
	/// frame and destroys the laser once it is spent.
	/// </summary>
	void Update()
	{
		if (_bulletNowNum > 0)
		{
			Vector3 parentpos = this._myTransform.position;
			bool upadte_line = false;
			int i = 0;
			LinkedListNode<cPBullet> node = _PointList.First;

			while (node != null)
			{
				LinkedListNode<cPBullet> next = node.Next;
				cPBullet bb = node.Value;

				if (bb._bEnable)
				{
					Vector3 pos = bb._position;
					int _cx = GroundManager.GetGroundX(pos.x + parentpos.x);
					if (_cx <= -2 || _cx >= GroundManager.groundWidth + 2)
					{
						bb._bEnable = false;
						upadte_line = true;
					}
				}

				i++;
				if (i >= _bulletNowNum)
				{
					break;
				}

				node = next;
			}

			update_line();
		}

		if (_bulletAddNum >= _bulletMax && _bulletNowNum <= 0)
		{
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Trims dead points from both ends of the chain. If any were removed, it resizes the line and
	/// the texture the same way addBullet does.
	/// </summary>
	void update_line()
	{
		int num = _bulletNowNum;

		while (true)
		{
			LinkedListNode<cPBullet> node = _PointList.First;
			if (node == null)
				break;

			cPBullet value = node.Value;
			if (value._bEnable)
				break;

			LinkedListNode<cPBullet> next = node.Next;
			if (next != null)
			{
				cPBullet value2 = next.Value;
				// A dead head point is removed once the next point is also dead or has caught up
				// with it in time; until then it holds the line's front at the point it reached.
				if ((!value._bEnable && !value2._bEnable) || (!value._bEnable && value._lifeTime <= value2._lifeTime))
				{
					_PointList.Remove(node);
					_bulletNowNum--;
					continue;
				}
			}
			else
			{
				if (!value._bEnable)
				{
					_PointList.Remove(node);
					_bulletNowNum--;
					continue;
				}
				break;
			}
			break;
		}
		while (true)
		{
			// Last is the end of the whole list, including points not yet released, which are
			// still enabled; so this loop removes nothing until the final point is live.
			LinkedListNode<cPBullet> node = _PointList.Last;
			if (node == null)
				break;

			cPBullet value = node.Value;
			if (value._bEnable)
				break;

			LinkedListNode<cPBullet> previous = node.Previous;
			if (previous == null)
			{
				if (!value._bEnable)
				{
					_PointList.Remove(node);
					_bulletNowNum--;
					continue;
				}
			}
			else
			{
				cPBullet value3 = previous.Value;
				if (!value._bEnable && !value3._bEnable)
				{
					_PointList.Remove(node);
					_bulletNowNum--;
					continue;
				}
			}
			break;
		}
		if (num != _bulletNowNum)
		{
			int num2 = 1;
			if (_bulletAddNum >= _bulletMax)
			{
				num2 = 0;
			}
			if (_bulletMax > 1 && _bulletNowNum + num2 > 1)
			{
				float x = (float)(_bulletNowNum + num2 - 1) / (float)(_bulletMax - 1);
				_lineTextureScale.x = x;
				_lineMaterial.SetTextureScale("_MainTex", _lineTextureScale);
				LinkedListNode<cPBullet> first = _PointList.First;
				if (first != null)
				{
					cPBullet value4 = first.Value;
					_lineTextureOffset.x = value4._fBRate;
					_lineMaterial.SetTextureOffset("_MainTex", _lineTextureOffset);
				}
			}
			_bulletLastVertexNum = _bulletNowNum + num2;
			_lineRenderer.SetVertexCount(_bulletNowNum + num2);
			// Rewrites the vertices into the shorter array without advancing time.
			update_pos(false, 0f);
		}
	}
}
