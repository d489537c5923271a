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

namespace AssetBundles
{
}
