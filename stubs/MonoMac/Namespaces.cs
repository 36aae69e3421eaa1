// Stand-in for the MonoMac namespaces that the program names in using directives and takes nothing from.
namespace MonoMac.CoreGraphics { static class Namespace { } }
namespace MonoMac.CoreAnimation { static class Namespace { } }
namespace MonoMac.AudioUnit { static class Namespace { } }
namespace MonoMac.AudioToolbox { static class Namespace { } }
