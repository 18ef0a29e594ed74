/*
 * Ground area effect. Initialize builds a flat quad of the given width and depth on the XZ plane
 * and stores the damage and buff settings. Each Update ages the effect and deals Force damage
 * every gap_time to members overlapping the rectangle. When either buff rate is non-zero it also
 * reapplies an attack and defence buff once a second, and it scales the quad in from nothing over
 * the first second. One overlap routine serves both damage and buffs, and the object destroys
 * itself after max_time, or at once if Update runs before Initialize.
 */
using UnityEngine;

//===============================================================
public class BtEffect_DamageLine : MonoBehaviour
{
    private Transform   _trasform;
    private MeshFilter  _meshFilter;
    private MeshRenderer _meshRenderer;

    private bool        _bInit;
    /// <summary>
    /// Unscaled width and depth; the hit test multiplies both by the attacker's statusBodyRadius.
    /// </summary>
    private Vector2     _area = Vector2.zero;

    private MemShuffle.ParamS_int _damage = new MemShuffle.ParamS_int(0);
    private float       _fMaxTime;
    private float       _fPassTime;

    private float       _fDamageGapTime;
    private float       _fDamageGapPassTime;

    private float _fSupportGapTime;
    private bool _bSupport;

    private float       _TargetAtkRate;
    private float       _TargetDefRate;
    /// <summary>
    /// 0 picks the attacker's opponents, 1 every side, 2 the attacker's own side; any other value
    /// falls back to ENEMY.
    /// </summary>
    private int         _TargetType;

    private long        _AttackFlag;

    private CharaBehavior _attacker;


    private bool        _bStartAnim;
    private float       _fStartPassTime;


    public void Awake()
    {
        _trasform = GetComponent<Transform>();
        _meshFilter = GetComponent<MeshFilter>();
        _meshRenderer = GetComponent<MeshRenderer>();
    }

    //-----------------------
    // width:   area width
    // heigh:   area heigh
    // max_time:    ダメージ持続時間
    // gap_time:    ダメージ間隔
    // damage:  攻撃ダメージ
    // atk:     攻撃UP量
    // def:     防御UP量
    // target_type:  攻撃/支援対象
    // attack_flag:  attack flag
    // attacker: attacker
    internal void Initialize(float width, float heigh, float max_time, float gap_time, int damage, float atk, float def, int target_type, long attack_flag, CharaBehavior attacker )
    {
        // Half sizes centre the quad on the object's origin.
        float ox = width*0.5f;
        float oy = heigh*0.5f;

        //----------
        var newMesh = new Mesh();

        var vertices = new Vector3[]{
            new Vector3(-ox,0f, -oy),
            new Vector3( ox,0f, -oy),
            new Vector3( ox,0f,  oy),
            new Vector3(-ox,0f,  oy)
        };

        // The vertex order sets the winding, which decides which side of the quad renders as its
        // front.
        var indices = new int[]{
            3, 2, 1, 0
        };

        Vector2[] uv = new Vector2[4];
        uv[0] = new Vector2( 0f, 0f );
        uv[1] = new Vector2( 1f, 0f );
        uv[2] = new Vector2( 1f, 1f );
        uv[3] = new Vector2( 0f, 1f );

        newMesh.vertices = vertices;
        newMesh.uv = uv;
        newMesh.SetIndices( indices, MeshTopology.Quads, 0 );
        newMesh.RecalculateNormals();
        newMesh.Optimize();

        _meshFilter.mesh = newMesh;
    
        //----------
        _area.x = width;
        _area.y = heigh;

        _fMaxTime = max_time;
        _fPassTime = 0f;

        _fDamageGapTime = gap_time;
        _fDamageGapPassTime = 0f;

        _damage.Value = damage;
        _TargetAtkRate = atk;
        _TargetDefRate = def;
        _AttackFlag = attack_flag;
        _TargetType = target_type;
        _attacker = attacker;

        _fSupportGapTime = 0f;
        _bSupport = true;
        
        // Buff ticks are switched off when both rates are effectively zero, so a pure damage zone
        // skips the second pass over members.
        if( Mathf.Abs(_TargetAtkRate) <= float.Epsilon && Mathf.Abs(_TargetDefRate) <= float.Epsilon ){
            _bSupport = false;
        }

        _fStartPassTime = 0f;
        _bStartAnim = true;

        _bInit  = true;
    }

    public void Update()
    {
        if( !_bInit ) {
            Destroy( this.gameObject );
            return;
        }

        float deltaTime = Time.deltaTime;
        _fPassTime += deltaTime;
        _fDamageGapPassTime += deltaTime;
        
        _fStartPassTime += deltaTime;

        // Lifetime is checked before damage, so a tick due on the same frame as expiry doesn't
        // happen.
        if (_fPassTime >= _fMaxTime) {
            Destroy( this.gameObject );
            return;
        }

        // A gap_time of zero makes the ratio infinite and gives a hit every frame. The pass time
        // is reset rather than reduced, so time left over from a long frame is dropped.
        float rateDmg = (_fDamageGapPassTime/_fDamageGapTime);
        if( rateDmg >= 1f ){
            _fDamageGapPassTime = 0f;
            damage_update(true);
        }

        if( _bSupport ){
            _fSupportGapTime += deltaTime;
            if( _fSupportGapTime > 1f ){    // バフ表示が1秒なので1秒毎にステを適用する
                _fSupportGapTime = 0f;
                damage_update(false);
            }
        }


        if( _bStartAnim ){
            if( _fStartPassTime < 1f ){
                // The scale changes only the visible quad; the hit test uses the full area from
                // the first tick.
                _trasform.localScale = new Vector3( _fStartPassTime, 1f, _fStartPassTime );
            }
            else {
                _bStartAnim = false;
                _trasform.localScale = Vector3.one;
            }
        }
    }

    private void damage_update( bool bDamage )
    {
        eCharaType type = eCharaType.ENEMY;
        switch( _TargetType ){
        case 0:  type = ( _attacker._type == eCharaType.PLAYER )? eCharaType.ENEMY:eCharaType.PLAYER; break;
        case 1:         type = eCharaType.ALL; break;
        case 2:         type = ( _attacker._type == eCharaType.PLAYER )? eCharaType.PLAYER:eCharaType.ENEMY; break;
        }


        var set = BattleManager.Get().GetMemberList( type, true, false, true);

        Vector3 pos                 = _trasform.position;
        // Example: width 4 and statusBodyRadius 1 give halfWidth 2, so with the effect at x 0 the
        // edges are at -2 and 2.
        float halfWidth             = (_area.x*_attacker._param.statusBodyRadius)*0.5f;
        float halfHeight            = (_area.y*_attacker._param.statusBodyRadius)*0.5f;

        foreach( var item in set ){
            Vector3 ipos    = item._transform.position;

            // A member counts as inside on an axis if its centre is within half its body size of
            // either edge, or lies between the edges. With edges -2 and 2 and a half size of 0.5,
            // x 2.3 passes through the near edge, while x 3 fails both tests and is skipped.
            float iRange    = (item._param.bodyRadius*item._param.statusBodyRadius)*0.5f;

            // X共倍
            float opos  = pos.x - halfWidth;
            float oD    = Mathf.Abs( ipos.x - opos );
            if( oD > iRange ){
                float opos2 = pos.x + halfWidth;
                float oD2   = Mathf.Abs( ipos.x - opos2 );
                if( oD2 > iRange ){
                    float oMax  = Mathf.Max( opos, opos2 );
                    float oMin  = Mathf.Min( opos, opos2 );
                    if( oMax >= ipos.x && oMin <= ipos.x ){
                        // ok
                    }else{
                        continue;
                    }
                }
            }

            // Z共倍
            float opos3     = pos.z+halfHeight;
            // The depth axis applies the same test on z with halfHeight, and a member must pass on
            // both axes.
            float oD3       = Mathf.Abs( ipos.z - opos3 );
            if( oD3 > iRange ){
                float opos4 = pos.z - halfHeight;
                float oD4   = Mathf.Abs( ipos.z - opos4 );
                if( oD4 > iRange ){
                    float oMax  = Mathf.Max( opos3, opos4 );
                    float oMin  = Mathf.Min( opos3, opos4 );
                    if( oMax >= ipos.z && oMin <= ipos.z ){
                        // ok
                    }else{
                        continue;
                    }
                }
            }


            if( bDamage ){
                // Damage ignores the atk/def rates and passes no push power.
                _attacker.Attack(eDamageType.Force, item, (int)(_damage.Value), 0f, _AttackFlag);
            }
            else {
                // The buff carries the raw rates given at Initialize and is applied on behalf of
                // the attacker as a DAMAGE_AREA skill support.
                CharaStatus.TimePowerUpData addSup = new CharaStatus.TimePowerUpData();
                addSup._attack  = _TargetAtkRate;
                addSup._defense = _TargetDefRate;
                item._charaStatus.setSupport2( _attacker, null, 0, ABILITY_TYPE.NONE, SKILL_TYPE.DAMAGE_AREA, addSup, 1f, true );	// a 1 s buff, renewed in place each second
            }
        }
    }

    public void OnDestroy()
    {
        _trasform = null;
        _meshFilter = null;
        _meshRenderer = null;
    }
}
