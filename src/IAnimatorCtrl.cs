namespace VLabGeneralAbility
{
    /// <summary>
    /// Marks AnimatorCtrl, the Animator's controller; nobody calls through it.
    /// </summary>
    public interface IAnimatorCtrl
    {
    }
}
