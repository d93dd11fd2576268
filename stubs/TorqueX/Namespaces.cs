// Plain stand-in for the Torque X engine (not rebuilt).
// The project's files name these namespaces in using-directives but use no type from them. A
// namespace is seen by another assembly only if it holds a type, so each holds one empty
// internal class.

namespace GarageGames.Torque.Core.Xml { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.GUI { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.Math { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.MathUtil { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.Platform { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.Platform.Xna { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.Serialization { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.T3D { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.Util { internal static class NamespaceMarker { } }
namespace GarageGames.Torque.Sim { internal static class NamespaceMarker { } }
