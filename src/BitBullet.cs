/*
 * Orbiting projectile that circles a centre point set from outside. BitBulletCtrl writes the
 * centre, radius, angles and state into it through the internal properties on each physics step.
 * Initialize must run after Awake has cached the transform; it zeroes the orbit, attaches the
 * effect and sets the bullet parameters. FixedUpdate places the bullet on its orbit while its
 * parent character lives, strikes the first entry of the base-class target list and then destroys
 * itself. Update removes the bullet once it has been thrown and has left the ground's range.
 */
using UnityEngine;
using System.Collections.Generic;
using chUtils;

public class BitBullet : Bullet
{
    private float m_fRotRadius;
    private float m_fRotValue;
    /// <summary>
    /// Fixed slot angle in degrees, given to each bullet so that several bits spread evenly around
    /// the same centre.
    /// </summary>
    private float m_fbaseRotValue;
    private Vector3 m_basePos;
    /// <summary>
    /// Copied from the controller's state: 0 and 1 while orbiting the parent, 2 during the throw, 3
    /// afterwards.
    /// </summary>
    private int m_state;

    public BitBullet() : base()
    {

    }

    internal float RotRadius
    {
        get { return m_fRotRadius;}
        set{m_fRotRadius = value;}
    }

    internal float RotValue
    {
        get{return m_fRotValue;}
        set{m_fRotValue = value;}
    }

    internal float baseRotValue
    {
        get{return m_fbaseRotValue;}
        set{m_fbaseRotValue = value;}
    }

    internal Vector3 basePosition
    {
        get{return m_basePos;}
        set{m_basePos = value;}
    }

    internal int BitBulletState
    {
        get{return m_state;}
        set{m_state = value;}
    }


    void Awake()
    {
        _myTransform = this.transform;
    }

    /// <summary>
    /// Expects Awake to have cached the transform, because the effect object is re-parented under
    /// it. Player bullets get velocity -1 in x and enemy bullets +1; the orbit values stay at zero
    /// until the controller writes them.
    /// </summary>
    public void Initialize(GameObject effectObj, CharaBehavior parent, eCharaType mytype, int damage, long attackflag, float pushPower, eDamageType dmgtype)
    {
        m_fRotRadius = 0.0f;
        m_fRotValue = 0.0f;
        m_fbaseRotValue = 0.0f;
        m_state = 0;

        _myEffect = effectObj;
        Transform effTrans = _myEffect.transform;
        effTrans.parent = _myTransform;
        effTrans.localPosition = GroundManager.GetOffsetEffect();

        _parentChara = new WeakReferenceGeneric<CharaBehavior>(parent);
        _myType = mytype;
        _radius = 0.03f;
        _damage.Value = damage;
        _decRate = 1.0f;
        _attackFlag = attackflag;
        _pushPower = pushPower;
        _dmgType = dmgtype;

        if (mytype == eCharaType.PLAYER)
        {
            _velocity.x = -1.0f;
        }
        else
        {
            _velocity.x = 1.0f;
        }

        // Both flags are added on top of whatever attackflag the caller passed in.
        _attackFlag = Constants.AddAttackFlag(_attackFlag, ATTACK_FLAG.ISBULLET);
        _attackFlag = Constants.AddAttackFlag(_attackFlag, ATTACK_FLAG.ISMAGICCIRCLE);
    }


    void FixedUpdate()
    {
        float deltaTime =BattleManager.GetDeltaTime();
        CharaBehavior parentChara=null;

        // A bullet created with no parent reference skips both the cleanup and the blocks below,
        // so here it neither moves along the orbit nor attacks.
        if (_parentChara != null)
        {
            parentChara = _parentChara.Target;
            if (parentChara == null || !parentChara.IsAlive()) // 親が死んだら弾も破棄
            {
                parentChara = null;
                _parentChara = null;
                if (_hitList != null)
                {
                    _hitList.Clear();
                    _hitList = null;
                }
                Destroy(this.gameObject);
                return;
            }
        }

        if (parentChara != null)
        {
            // 親がいる時は親になつく
            float dir = (_myType == eCharaType.PLAYER) ? -1.0f : 1.0f;
            // The radius vector along x is turned about the y axis by the shared spin plus this
            // bullet's slot angle, and dir mirrors both for players. Example: an enemy bit with
            // radius 1 and angles summing to 90 gets Euler(0,90,0), which turns (1,0,0) into
            // (0,0,-1), so it sits one unit toward negative z from the centre.
            Vector3 radRot = new Vector3( dir * m_fRotRadius, 0.0f, 0.0f);
            Quaternion rot      = Quaternion.Euler(0, dir * (m_fRotValue + m_fbaseRotValue), 0);
            radRot      = rot * radRot;
            Vector3 offset=  m_basePos;
            _myTransform.position = offset + radRot;
        }

        if (parentChara != null)
        {

            // The target list comes from the base class. The bullet hits only the first listed
            // character, adding the parent's long-range support push to its own push power. It is
            // destroyed as soon as anything is listed, even when that first entry is null.
            List<Pair<CharaBehavior, float>> list = UpdateTargetList();
            if (list.Count > 0)
            {        
                CharaBehavior target = list[0].Chara;
                if (target != null)
                {
                    float longatk = parentChara._charaStatus.GetSupportAtkPushPower_long();
                    parentChara.Attack(_dmgType, target, _damage.Value, _pushPower + longatk, _attackFlag, this);
                }
                Destroy(this.gameObject);
                return;
            }
        }
    }
    void Update()
    {
        if (BitBulletState >= 2)	// the throw and after (the controller moves on to 3 after 2 s)
        {
            int gx = GroundManager.GetGroundX(_myTransform.position.x);
            // Ground columns -1 through groundWidth+1 keep the bullet, and anything further out
            // destroys it. Before the throw this check is skipped, because the bullet is held on
            // the parent's orbit.
            if (gx <= -2 || gx >= GroundManager.groundWidth + 2)
            {
                _parentChara = null;
                if (_hitList != null)
                {
                    _hitList.Clear();
                    _hitList = null;
                }
                Destroy(this.gameObject);
            }
        }
    }
}
