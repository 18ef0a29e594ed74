/*
 * Retreat behaviour: the character walks, turns to face the opposite side, gets a slow status and
 * loses any stop or minimum effect. Every Execute then moves it 5 units per second, +x for players
 * and -x for enemies, in the transform's local space, and it never finishes by itself.
 */
using UnityEngine;
using chUtils;

public class exRunAway : baseBehavior
{
    Vector3 _startPosition;
    Vector3 _targetPosition;

    public exRunAway(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.exRunAway;

        _chara.SetState(eCharaState.Walk);
        _chara._charaMat.SetDirection( _chara._type==eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER );
        _chara._charaStatus.SetSlow(null, 3.0f, 0.0f, 0);

        // 逃げるデバフは解除されるように
        if (_chara._charaStatus.isStop()) {
            _chara._charaStatus.SetStop( null, 0.0f, 0L );
        }
        
        if (_chara._charaStatus.isMinimum()) {
            _chara._charaStatus.SetMinimum( 0 , 0 );
        }

    }
    public override bool Execute()
    {
        float forward = (_chara._type == eCharaType.PLAYER) ? 1.0f : -1.0f;
        _chara._transform.Translate(new Vector3(5.0f * BattleManager.GetDeltaTime() * forward, 0, 0));
        return false;
    }
    
}
