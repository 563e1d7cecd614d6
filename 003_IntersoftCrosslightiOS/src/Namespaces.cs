// Namespaces that the iOS layer's files import though no type of theirs lives there yet.
namespace Intersoft.Crosslight.Data { internal static class NamespaceDoc { } }
namespace Intersoft.Crosslight.Security { internal static class NamespaceDoc { } }
namespace Intersoft.Crosslight.Mvvm { internal static class NamespaceDoc { } }
namespace Intersoft.Crosslight.Collections.Generic { internal static class NamespaceDoc { } }
namespace Intersoft.Crosslight.Bindings { internal static class NamespaceDoc { } }
namespace Intersoft.Crosslight.UI.iOS { internal static class NamespaceDoc { } }
