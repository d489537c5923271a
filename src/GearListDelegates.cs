using EnhancedUI.EnhancedScroller;

namespace VLabGeneralAbility
{
    /// <summary>A cell of the gear list was clicked (PlayerCellView.selected).</summary>
    public delegate void SelectedDelegate(EnhancedScrollerCellView cellView);

    /// <summary>A callback of six arguments (UIGearSelectCtrl's whole-rotation callback: path, event type, euler angles, offset, progress, focus).</summary>
    public delegate void ActionSix<T1, T2, T3, T4, T5, T6>(T1 a, T2 b, T3 c, T4 d, T5 e, T6 f);
}
