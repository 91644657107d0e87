// Stand-in for PhaseSpace OWL tracking: the code imports the namespace and uses none of its types.
namespace OWLTracking { internal static class OWLTrackingPlaceholder { } }
