// Stand-in for the HybridWebView package: the code imports the namespace and uses none of its types.
namespace HybridWebView { internal static class HybridWebViewPlaceholder { } }
