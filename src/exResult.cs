/*
 * End-of-battle pose: Wait on time-up, otherwise Win, facing its side's direction. Each Execute
 * then closes 30 percent of the remaining gap to the target, which stays the start position until
 * SetTargetPosition is called. The behaviour never finishes by itself.
 */
using UnityEngine;
using chUtils;

public class exResult : baseBehavior
{
    Vector3 _startPosition;
    Vector3 _targetPosition;

    public exResult(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.exResult;
        _startPosition = _chara._transform.position;
        _targetPosition = _startPosition;

        // 勝利/敗北モーション
        if( _battleManager.IsTimeUp() ) {
            _chara.SetState(eCharaState.Wait);
        } else {
            _chara.SetState(eCharaState.Win);
        }

        _chara._charaMat.SetDirection(_chara._type);
    }

    public void SetTargetPosition(Vector3 pos)
    {
        _targetPosition = pos;
    }

    public override bool Execute()
    {
        Vector3 pos = _chara._transform.position;
        pos += (_targetPosition - pos) * 0.3f;
        _chara._transform.position = pos;

        return false;
    }
    
}
