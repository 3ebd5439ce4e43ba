// Stand-in for SRDebugger's names the game's SROptions uses: the global property-changed delegate, and the
// SRDebugger namespace the file imports but uses nothing from (one empty type, so the using compiles).
public delegate void SROptionsPropertyChanged(object sender, string propertyName);

namespace SRDebugger { internal static class Namespace { } }
