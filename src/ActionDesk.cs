/*
 * Extends Desk so that executing or cancelling also plays a non-looping desk animation through
 * actionController, desk_b on execute and desk_a on cancel, after the base behaviour.
 */
using UnityEngine;

/// <summary>
/// 床
/// </summary>
public class ActionDesk : Desk
{
    #region 动画
    public BaseActionController actionController;
    #endregion

    public override void PlayExcuteAction() 
    {
        base.PlayExcuteAction();
        actionController.StartAction(  BaseActionController.ActionType.desk_b ,false   );
    }
    public override void PlayCancelAction() 
    {
        base.PlayCancelAction();
        actionController.StartAction(BaseActionController.ActionType.desk_a ,false);

    }
}
