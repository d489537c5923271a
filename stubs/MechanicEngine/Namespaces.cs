// Stand-in for namespaces of the lab maker's mechanic engine and lab framework that files import without
// using a type from them (TouFaXieCtrl.cs, JieXianZhu.cs). Each holds only an internal placeholder, so that
// the namespace exists and brings no name into the importing files.
namespace VlabMechanicEngine.InDeepForce.MagneticField
{
    internal static class Namespace
    {
    }
}

namespace VLabFramework.Mechanic
{
    internal static class Namespace
    {
    }
}

// The lab framework's system and transaction layers and its feature set, and the older highlighting
// namespace (the HighlightingSystem stand-in is elsewhere); JieXianZhu.cs imports them.
namespace LY.VLab.System
{
    internal static class Namespace
    {
    }
}

namespace LY.VLab.Transaction
{
    internal static class Namespace
    {
    }
}

namespace VLabFeatures
{
    internal static class Namespace
    {
    }
}

namespace Highlighting
{
    internal static class Namespace
    {
    }
}
