// Stand-in for an unidentified plug-in namespace (003_Core IAnimatedObject.cs has `using MonoMgr;`).
// Nothing from it is used. An empty namespace does not reach other assemblies, so it holds one
// internal class that nobody sees.
namespace MonoMgr { internal static class MonoMgr {} }
