using UnityEngine;

/// <summary>
/// リザルトスキップボタン
/// </summary>
public class PuzzleResultSkipButton : ExclusionButton
{
    public override void PlayClickSound()
    {
        //リザルトの場合はSkipの効果音はRender側で鳴らす
    }
}
