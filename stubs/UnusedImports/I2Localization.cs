// Stand-in for I2 Localization (I2.Loc): the code imports the namespace and uses none of its types.
namespace I2.Loc { internal static class I2LocPlaceholder { } }
