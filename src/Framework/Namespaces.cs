// Namespaces of the lab framework that files import for types outside this library.
namespace LY.VLab.VirtualLab
{
}

namespace VLab
{
}

namespace VLab.Common
{
}

namespace VLabFramework
{
}

namespace VLabFramework.Vml
{
}

namespace VLabFramework.ElementsLib
{
}

namespace AssetBundles
{
}

namespace VLabMechanicEngine
{
}

namespace VLabFactory
{
}

namespace LabFramework
{
}

namespace LabFramework.Algorithm
{
}

namespace ObjectComponentMechanicRuntime
{
}

namespace CepTool
{
}

// Three light-tracer files import "LitEngine" for the classes nested in VLabGeneralAbility.LitComp.LitEngine
// (LineInfo, PointContainer); GlobalUsings.cs brings those in.
namespace LitEngine
{
}

// The maker's maths namespace, imported by ScrollBarRotateDisPlay for no type it uses.
namespace Dvtb.Math
{
}

// PhoneScreenComp imports DOTween's easing namespace and uses nothing from it.
namespace DG.Tweening.Core.Easing
{
}
