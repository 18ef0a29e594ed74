/*
 * Entrance that slides a character in from the right to where it already stands; units with larger
 * z start closer and arrive sooner. For example, z 0 gives a 2-unit offset over 1.3 s, and z 3
 * gives 1.7 units over 1.0 s.
 */
using UnityEngine;
using chUtils;

public class exAppearRight : baseBehavior
{
    Vector3 _startPosition;
    Vector3 _targetPosition;

    float _appearTime;
    float _appearTimeMax;

    public exAppearRight(CharaBehavior chr) : base(chr)
    {
        mode = eBehaviorMode.exAppearRight;

        _targetPosition = _chara._transform.position;
        _startPosition = new Vector3(_targetPosition.x + 2.0f - 0.1f*_targetPosition.z, _targetPosition.y, _targetPosition.z);
        _appearTimeMax = _appearTime = 1.3f - 0.1f*_targetPosition.z;

        // 初期位置を設定
        // 出現位置後ろからかかってくる感じへ
        _chara._transform.position = _startPosition;
        _chara.SetState(eCharaState.Walk);
    }

    public override bool Execute()
    {
        _appearTime -= BattleManager.GetDeltaTime();
        float rate = Mathf.Max(_appearTime / _appearTimeMax, 0.0f);

        // 補間
        Vector3 newPoint = _startPosition*rate + _targetPosition*(1.0f - rate);
        _chara._transform.position = newPoint;

        // The rate is clamped at 0, so the last step lands exactly on the target and finishes.
        return rate <= 0.0f;
    }
}
