// Own namespaces that files import without using anything from them; a namespace needs a type to exist.
namespace Bedivere.DelayedFunction { internal static class Anchor { } }
namespace Bedivere.TransitionStrategy { internal static class Anchor { } }
namespace ZenreTra.EventAPI { internal static class Anchor { } }
namespace Ixreria.Localization { internal static class Anchor { } }
namespace Ixreria.Effect { internal static class Anchor { } }
namespace InitializationSystem { internal static class Anchor { } }
namespace Stores { internal static class Anchor { } }
namespace Belvovia.Mechanics { internal static class Anchor { } }
namespace Belvovia.Offices.Talent { internal static class Anchor { } }
namespace Belvovia.Productions { internal static class Anchor { } }
namespace Belvovia.SecretItem { internal static class Anchor { } }
