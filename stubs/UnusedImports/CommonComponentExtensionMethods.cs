// Stand-in for the CommonComponent.ExtensionMethods namespace: a file imports it and uses none of its types.
namespace CommonComponent.ExtensionMethods { internal static class CommonComponentExtensionMethodsPlaceholder { } }
