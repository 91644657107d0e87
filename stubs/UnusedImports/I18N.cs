// Stand-in for Mono's I18N encodings (I18N.West): the code imports the namespace and uses none of its types.
namespace I18N.West { internal static class I18NWestPlaceholder { } }
