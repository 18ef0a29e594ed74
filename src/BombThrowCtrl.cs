/*
 * Thrown bomb that flies in an arc to a target point, rests there, and then explodes on contact,
 * on a timed fuse, or when a neighbouring blast reaches it. initialize must run after Awake and
 * needs a child named BombBody, whose height draws the arc and whose jitter shows a pending fuse.
 * Update first plays the half-second throw, then checks auto-detonation, opposing members nearby
 * and the fuse, and pushes overlapping bombs apart. execBomb deals area damage, asks nearby idle
 * bombs from the battle manager's bomb list to detonate with a bonus multiplier, and destroys the
 * object.
 */
using UnityEngine;

//===============================================================
// ボム投げ処理
// 着弾超後にダメージ計算
public class BombThrowCtrl : MonoBehaviour
{
    private Transform   _trasform;
    private Transform   _bodyTrans;
    private Material    _bodyMaterial;
    private CharaBehavior _attacker;
    private MemShuffle.ParamS_int _damage = new MemShuffle.ParamS_int(0);
    private MemShuffle.ParamS_long _flag = new MemShuffle.ParamS_long(0);
    private float   _radius;
    private float   _lifeTime;
    /// <summary>
    /// Multiplier this bomb passes to any bomb that its blast sets off.
    /// </summary>
    private float   _fBomBonus = 1f;
    private eDamageType _kDamageType = eDamageType.Skill;

    private Vector3 _startPos;
    private Vector3 _endPos;

    private float _startH;
    private float _passThrowTime;
    private float _passLifeTime;

    /// <summary>
    /// Damage multiplier; it starts at 1 and is multiplied by each reqBomb call.
    /// </summary>
    private float _AtkRate = 1f;
    private int _index;
    private int _nUpdateCount;
    /// <summary>
    /// Set when the last adjustment pass moved this bomb, so that the next frame checks overlaps
    /// again.
    /// </summary>
    private bool _bAdjust;

    private bool _bInit;


    private bool _bThrow;

    private bool _bBomb;
    private bool _bBombReq;
    private float _bBombReqTimer;

    private Vector3 _BombBodyLocalBase;


    /// <summary>
    /// Starts a half-second fuse instead of exploding at once; both callers skip bombs that are
    /// already requested. Example: damage 100 set off by a neighbour with bonus 1.5 deals 150.
    /// </summary>
    private void reqBomb(float rate)
    {
        _bBombReq = true;
        _bBombReqTimer = 0.5f;
        _AtkRate *= rate;
    }

    public void Awake()
    {
        _trasform = GetComponent<Transform>();
    }

    /// <summary>
    /// lt is the total lifetime, and rad is the blast radius added to each target's body size.
    /// damage and flag are stored in the shuffled holders and read back at the blast.
    /// </summary>
    public void initialize(   CharaBehavior attacker, eDamageType damage_type, int damage, long flag, float rad, Vector3 pos, float lt, float bonus, int index )
    {
        _attacker = attacker;
        _damage.Value = damage;
        _flag.Value = flag;
        _radius = rad;
        _lifeTime = lt;
        _kDamageType = damage_type;

        // 現在の位置
        _startPos = _trasform.position;
        _endPos = pos;

        // 重ならないように誤差振る
        _endPos.x += Random.Range(-0.01f, 0.01f);
        _endPos.z += Random.Range(-0.01f, 0.01f);

        _passThrowTime = 0f;
        _passLifeTime = 0f;
        _fBomBonus = bonus;

        // 投げモーション
        _bodyTrans = _trasform.FindChild("BombBody");
        // The body's rest height and local position are kept so that the arc and the fuse jitter
        // both return to them.
        _startH = _bodyTrans.localPosition.y;
        _BombBodyLocalBase = _bodyTrans.localPosition;

        Renderer render = _bodyTrans.GetComponent<Renderer>();
        _bodyMaterial = render.material;        

        _AtkRate = 1f;
        _index = index;

        _bInit      = true;

        _bThrow = true;

        _bBomb = false;
        _bBombReq = false;
    }

    public void Update()
    {
        // Nothing runs before initialize or after the blast. The timers advance by Unity frame
        // time.
        if (! _bInit)   return;
        if (_bBomb)     return;

        float deltaTime = Time.deltaTime;

        _passThrowTime += deltaTime;
        _passLifeTime += deltaTime;

        // 投げモーション
        if( _bThrow ){
            float timeMax = 0.5f;
            if (_passThrowTime < timeMax) {
                float rate = ( _passThrowTime / timeMax );
                Vector3 pos = _bodyTrans.localPosition;
                // The arc peaks 2 above rest halfway through: at 0.25 s the rate is 0.5 and
                // sin(π/2) adds the full 2. Meanwhile the ground position moves linearly from
                // start to end.
                pos.y = _startH + 2f * Mathf.Sin( Mathf.PI*rate );
                _bodyTrans.localPosition = pos;

                Vector3 startPos = _startPos;
                Vector3 endPos = _endPos;
                Vector3 newpos = startPos + ((endPos - startPos) * rate );
                _trasform.position = newpos;
            }
            else {
                // Snaps exactly to the target and the rest height, so the end of the throw does
                // not depend on frame timing.
                _trasform.position = _endPos;

                Vector3 pos = _bodyTrans.localPosition;
                pos.y = _startH;
                _bodyTrans.localPosition = pos;
                _bThrow = false;
            }
        }

        if( _bThrow ) return;
        // **************


        // 自動起爆
        if( ! _bBombReq && !_bBomb ){
            float toBomb = 0.5f;
            // The fuse is requested half a second before the lifetime runs out, which matches the
            // fuse length, so the blast lands close to lt. Example: with lt 5 the request comes
            // just after 4.5 s.
            if( _passLifeTime + toBomb > _lifeTime ){
                reqBomb(1f);
                return;
            }
        }
        

        Vector3 pos_ = _trasform.position;;

        var manager = BattleManager.Get();
        if (manager == null) {
            return;
        }

        eCharaType extType = ( _attacker._type == eCharaType.PLAYER )? eCharaType.ENEMY:eCharaType.PLAYER;
        var set        = manager.GetMemberList( extType, true, false, true, false );

        // While a fuse is pending, contact checks are skipped and the body shakes around its rest
        // position until the timer expires.
        if( _bBombReq ){
            _bBombReqTimer -= deltaTime;
            if( _bBombReqTimer <= 0f ){
                execBomb( manager, set );
            }

            Vector3 pos   = _BombBodyLocalBase;
            pos.x += Random.Range(-0.04f, 0.04f);
            pos.z += Random.Range(-0.04f, 0.04f);
            _bodyTrans.localPosition = pos;
            //振動的な
        }
        else {
            foreach( var item in set ){
                if (item == null || !item.IsAlive()) {
                    continue;
                }

                // A bomb whose x is at or below the boss line value triggers on any living listed
                // member, whatever that member's type. Elsewhere the trigger distance is half of
                // body size plus 0.9, e.g. 0.95 for body radius and status factor both 1.
                bool bHit = false;

                // ユニット同士のあたり判定
				if (manager.GetBossLine() >= pos_.x) {
                    bHit = true;
                }
                else {
                    Vector3 pos = item._transform.position;

                    float diffLen = ( pos - pos_).sqrMagnitude;
                    float range = (item._param.bodyRadius*item._param.statusBodyRadius+0.9f ) *0.5f;

                    if( diffLen < (range*range) ){
                        bHit = true;
                    }
                }

                if( bHit ){
                    execBomb( manager, set );
                    break;
                }
            }
        }


        // Overlap pushing runs on the first settled frame and afterwards only while the previous
        // pass moved something.
        if( _nUpdateCount == 0 || _bAdjust ){
            inner_AdjustPosition( manager, deltaTime );
        }

        _nUpdateCount ++;
    }

    private void execBomb( BattleManager battle_manager, System.Collections.Generic.List<CharaBehavior> chara_list )
    {
        _bBomb = true;

        Vector3 pos_    = _trasform.position;
        Vector3 camPos  = CameraManager.Get().transform.position;
        Vector3 posB = _bodyTrans.position;

        SoundManager.GetSePlayer().PlaySE("SE_TS_BOMB_01", posB, 1f, false);

        // エフェクト
        string sf = BattleEffectManager.getBombEffect_SPREAD( 0,_attacker._param.effectFlag );
        // The effect is pulled 5 units from the body toward the camera and raised, so it draws in
        // front of the body.
        Vector3 pos0 = posB + (camPos - posB).normalized*5f;
        pos0.y += 0.787f;
        BattleEffectManager.Get().SetParticleSystem( true,sf,pos0,Vector3.one );
		
        // ダメージ計算
        int damage = (int)(_damage.Value*_AtkRate);
        long flag = _flag.Value;
        foreach( var item in chara_list ){
            if( item == null || ! item.IsAlive()) {
                continue;
            }

            bool bHit = false;

			// Big bosses are hit whenever the blast is at or below the boss line. Other members
			// need their centre within half their body size plus the blast radius, and push power
			// 0 is passed.
			if (item._param.isBigBossType() && battle_manager.GetBossLine() >= pos_.x) {
                bHit=  true;
            }
            else {
                Vector3 pos = item._transform.position;

                float diffLen = ( pos - pos_).sqrMagnitude;

                float rangeItem = (item._param.bodyRadius*item._param.statusBodyRadius)*0.5f;
                float range     = rangeItem + _radius;
                if( diffLen < (range*range) ){
                    bHit = true;
                }
            }

            if( bHit ){
                _attacker.Attack( _kDamageType, item, damage, 0f, flag );
            }
        }

        // 誘爆係数で誘爆
        {
            var set = battle_manager.getBombTransform();
            // With only this bomb in the list there is nothing to chain.
            if( set.Count > 1 ){
                foreach( var item in set ){
                    if( item == this ) continue;
                    if(item._bBomb || item._bBombReq) continue;
                    if(item._bThrow) continue;

                    Vector3 pos = item._trasform.position;
                    float diffLen   = ( pos - pos_).sqrMagnitude;

                    // 正確なレンジを設定してないのでここはテキ当て
                    float range = 0.9f+_radius;
                    // Chain reach is 0.9 plus this bomb's radius, measured between bomb centres;
                    // bombs still in flight or already fused are skipped.
                    if( diffLen < (range*range) ){
                        item.reqBomb( _fBomBonus );
                    }
                }
            }
        }
        // Unity defers Destroy to the end of the frame, so the rest of Update still runs after the
        // blast.
        Destroy( this.gameObject );
    }

    //===============================================================
    // 位置調整
    private void inner_AdjustPosition( BattleManager battle_manager, float delta_time )
    {
        // Cleared first and set again only if some pair is pushed, which stops further passes once
        // the bombs no longer overlap.
        _bAdjust = false;

        var set = battle_manager.getBombTransform();
        if( set.Count <= 1 ){
            return;
        }

        Vector3 pos_            = _trasform.position;
        foreach( var item in set ){
            if (item == this) continue;
            if(item._bBomb || item._bBombReq) continue;
            if (item._bThrow) continue;

            Vector3 pos     = item._trasform.position;

            Vector3 delta   = pos - pos_;
            float len       = delta.sqrMagnitude;
            // Only settled bombs closer than 0.9 to this one are pushed.
            if( len >= 0.9f*0.9f ){
                continue;
            }

            if( len > float.Epsilon ){
                delta           = delta.normalized;
            }
            else {
                // Coincident bombs get a random direction: right, forward, or the diagonal between
                // them.
                int iDir = Random.Range(0,3);
                switch(iDir){
                case 0:
                default:        delta = Vector3.right;      break;
                case 1:         delta = Vector3.forward;    break;
                case 2:         delta = new Vector3(1f,0f,1f); delta = delta.normalized;  break;
                }
            }

            // ランダムで回転する
            float rot = 0.017453292f * Random.Range(-20f,20f);
            // The random ±20 degree angle is converted to radians for AxisAngle and turns the push
            // direction about the vertical axis.
            var q = Quaternion.AxisAngle( Vector3.up, rot );
            delta = q * delta;

            // Each bomb of the pair moves half a unit per second, so an overlapping pair separates
            // at one unit per second.
            item._trasform.position      = pos  + delta*0.5f*delta_time;
            _trasform.position          = pos_ - delta*0.5f*delta_time;

            item._bAdjust = true;
            _bAdjust = true;
        }
    }

    public void OnDestroy()
    {
        _trasform  = null;
    }
}
