// Stand-in anchors for Silverlight namespaces that src/ names in using lines but whose types it
// does not call, and that .NET 10 does not have: System.Windows.Ink, System.ServiceModel.Web,
// System.Net.Configuration, System.Windows.Controls.Data.DataForm, System.Windows.Resources,
// System.Windows.Documents. One internal type each, so that the namespace exists.
namespace System.Windows.Ink
{
    internal static class NamespaceAnchor
    {
    }
}

namespace System.ServiceModel.Web
{
    internal static class NamespaceAnchor
    {
    }
}

namespace System.Net.Configuration
{
    internal static class NamespaceAnchor
    {
    }
}

namespace System.Windows.Controls.Data.DataForm
{
    internal static class NamespaceAnchor
    {
    }
}

namespace System.Windows.Resources
{
    internal static class NamespaceAnchor
    {
    }
}

namespace System.Windows.Documents
{
    internal static class NamespaceAnchor
    {
    }
}

namespace System.Windows.Media.Animation
{
    internal class NamespaceAnchor { }
}
