// Stand-in for the Procedural UI Image asset (UnityEngine.UI.ProceduralImage): the code imports the namespace and uses none of its types.
namespace UnityEngine.UI.ProceduralImage { internal static class ProceduralImageImportPlaceholder { } }
