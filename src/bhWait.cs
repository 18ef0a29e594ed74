/*
 * Idle behaviour for a character. CheckEntry puts it in the Wait state and always accepts. Execute
 * returns true when the character should leave waiting, because it died, has or regains an enemy
 * target, or must walk back; it returns false to keep waiting.
 */
using UnityEngine;
using chUtils;

public class bhWait : baseBehavior
{
    public bhWait(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.Wait;
    }

    public override bool CheckEntry()
    {
        _chara.SetState(eCharaState.Wait);
        return true;
    }

    public override bool Execute()
    {
        if (! _chara.IsAlive()) {
            return true;
        }

        // 戦闘対象が居ないかの確認。
        if (_chara._attackTarget != null && ! _chara._attackTarget.IsAlive()) {
            // A dead attack target is dropped and the return timer restarted.
            _chara._attackTarget = null;
            _chara.ResetReturnTime();
        }

        if (_chara.GetNearEnemy() == null && !_chara._isMoveReq) {
            if (_chara._enemyTarget != null && _chara._enemyTarget.IsAlive()) {
                return true;
            } else if ((_chara._enemyTarget == null || !_chara._enemyTarget.IsAlive()) && _chara._enemyTargetSub != null) {
                // The backup target is promoted when the main one is missing or dead.
                _chara._enemyTarget = _chara._enemyTargetSub;
                return true;
            }

            // Only players walk back, and only once battle time passes their return time and they
            // stand further than POSITION_DIFF_RETURN from the return point.
            if (_battleManager.GetBattleTime() > _chara._returnTime && _chara._type == eCharaType.PLAYER) {
                // 移動目標を指定していて、一定以上時間が経っていたら、元に戻る
                float diff = (_chara._returnTarget - _chara._transform.position).magnitude;
                if( diff > Constants.POSITION_DIFF_RETURN ) {
                    _chara.RequestMoveTarget(_chara._returnTarget, false, false);
                    return true;
                }
            }

            _chara._charaMat.SetDirection(_chara._type);
        }

        if(_chara._type == eCharaType.PLAYER &&
           _chara._damagedTarget != null && _chara._damagedTarget.IsAlive() &&
           !_chara._isMoveReq &&
           _chara._enemyTarget == null &&
           _chara._enemyTargetSub == null &&
           _chara.GetNearEnemy() == null)
        {
            // Only attack and shield jobs turn on whoever last damaged them, and only when they
            // have no other target and no pending move.
            if (_chara._param.jobType == JOB_TYPE.ATTACK || _chara._param.jobType == JOB_TYPE.SHIELD) {
                _chara.RequestEnemyTarget(_chara._damagedTarget, false, false);
            }
        }

        return false;
    }

}
