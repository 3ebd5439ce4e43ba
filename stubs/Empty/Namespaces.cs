// Stand-ins for outside namespaces that the game imports but uses nothing from (JSAM, Vexe, PathologicalGames,
// Odin Inspector, GameSparks, DOTween core): one empty type each, so the usings compile.
namespace JSAM { internal static class Namespace { } }
namespace Vexe.Runtime.Extensions { internal static class Namespace { } }
namespace PathologicalGames { internal static class Namespace { } }
namespace Sirenix.OdinInspector { internal static class Namespace { } }
namespace GameSparks.Core { internal static class Namespace { } }
namespace DG.Tweening.Core { internal static class Namespace { } }
