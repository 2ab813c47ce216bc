// Stands in for XNA 3.1 on this machine: namespaces the game imports without using any member.
namespace Microsoft.Xna.Framework.Media { internal static class NamespaceAnchor { } }
namespace Microsoft.Xna.Framework.Net { internal static class NamespaceAnchor { } }
