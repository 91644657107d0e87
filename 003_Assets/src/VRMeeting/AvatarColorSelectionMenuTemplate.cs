// The avatar colour menu's prefab in its plainest working form: its view holds one group of outfit colour items for each
// outfit type (the upper and lower body of each of the type's colours, as AvatarOutfitUtils pairs them), the avatar
// palette's colours as the shirt colours and the shirt patterns, each item with its selected mark, hidden.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting
{
    public static class AvatarColorSelectionMenuTemplate
    {
        private const string ShirtPatternPrefix = "upperbody_pattern_id_";
        /// <summary>
        /// Patterns are numbered from 1: keys upperbody_pattern_id_1 to _3, objects Pattern1 to
        /// Pattern3.
        /// </summary>
        private const int ShirtPatternCount = 3;

        /// <summary>
        /// Builds the view's contents on the template itself and returns it. If outfitGroups
        /// already has entries, nothing is added, so calling it again is harmless.
        /// </summary>
        public static GameObject Fill(GameObject template)
        {
            var view = template.GetComponent<AvatarColorSelectionMenuView>();
            if (Field("outfitGroups").GetValue(view) is Array groups && groups.Length > 0)
            {
                return template;
            }
            // Each outfit group gets one item per colour, in this order, and that order is the
            // item's index.
            var colors = new[] { AvatarOutfitUtils.OutfitColor.Color0, AvatarOutfitUtils.OutfitColor.Color1, AvatarOutfitUtils.OutfitColor.Color2 };
            // OutfitType.None gets no group; every other type gets one, in enum order.
            Field("outfitGroups").SetValue(view, Enum.GetValues(typeof(AvatarOutfitUtils.OutfitType)).Cast<AvatarOutfitUtils.OutfitType>()
                .Where(type => type != AvatarOutfitUtils.OutfitType.None).Select(type =>
                {
                    var root = Child(template.transform, type.ToString(), true);
                    return new AvatarColorSelectionMenuView.OutfitGroup
                    {
                        root = root,
                        items = colors.Select(color =>
                        {
                            AvatarOutfitUtils.GetCorrespondingOutfitIds(type, color, out string upperBodyId, out string lowerBodyId);
                            return new AvatarColorSelectionMenuView.OutfitColorItem { upperBodyId = upperBodyId, lowerBodyId = lowerBodyId, selectedMark = Mark(root, color.ToString()) };
                        }).ToArray(),
                    };
                }).ToArray());
            var shirts = Child(template.transform, "shirtColorItems", true);
            // One shirt item per palette colour, named Color0, Color1 and so on, by palette index.
            Field("shirtColorItems").SetValue(view, new AvatarSelectionMenuModel().AvatarClothColors
                .Select((color, i) => new AvatarColorSelectionMenuView.ShirtColorItem { color = color, selectedMark = Mark(shirts, "Color" + i) }).ToArray());
            var patterns = Child(template.transform, "shirtPatternItems", true);
            Field("shirtPatternItems").SetValue(view, Enumerable.Range(1, ShirtPatternCount)
                .Select(i => new AvatarColorSelectionMenuView.ShirtPatternItem { patternKey = ShirtPatternPrefix + i, selectedMark = Mark(patterns, "Pattern" + i) }).ToArray());
            // each item's button gives the controller its index in its list
            var controller = template.GetComponent<AvatarColorSelectionMenuController>();
            // Each button's index is its child position. This matches the item arrays because each
            // list's children are created by Mark, in item order.
            foreach (var (items, method) in ((AvatarColorSelectionMenuView.OutfitGroup[])Field("outfitGroups").GetValue(view))
                .Select(group => (group.root, "OnOutfitColorItemClicked")).Append((shirts, "OnShirtColorItemClicked")).Append((patterns, "OnShirtPatternItemClicked")))
            {
                for (int i = 0; i < items.transform.childCount; i++)
                    MenuButtons.Press(items.transform.GetChild(i).gameObject, controller, method, i);
            }
            MenuButtons.Wire(template, "OnThinFatSliderChanged~", "OnMuscleSliderChanged~", "OnOutfitSelectionButtonClicked", "OnHeadSelectionButtonClicked",
                "OnConfirmButtonClicked", "OnBackButtonClicked");
            return template;
        }

        /// <summary>
        /// The names must match private instance fields of the view. An unknown name gives null and
        /// the next GetValue or SetValue throws.
        /// </summary>
        private static FieldInfo Field(string name)
        {
            return typeof(AvatarColorSelectionMenuView).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        // An item's selected mark: a hidden child of the item's object.
        private static GameObject Mark(GameObject parent, string itemName)
        {
            // The item object is left active; only its Selected child starts hidden.
            return Child(Child(parent.transform, itemName, true).transform, "Selected", false);
        }

        private static GameObject Child(Transform parent, string name, bool active)
        {
            var child = new GameObject(name);
            // Passing false keeps the child at the parent's local origin instead of preserving a
            // world position.
            child.transform.SetParent(parent, false);
            child.SetActive(active);
            return child;
        }
    }
}
