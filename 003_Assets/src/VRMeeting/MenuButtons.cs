// The buttons and sliders of a menu prefab as its inspector wires them to the menu's controller: each on the template's child
// named after its method without "On" and "Clicked" ("OnConfirmButtonClicked": "ConfirmButton"); "Method/N" is one button an
// item, the item's index the inspector's argument ("AvatarHeadButton0" to N-1); "Method~" a slider whose value it gets. The
// buttons of a part inside the template (an options root) are on that part's children; an item's button can hold its selected mark.
using System;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VRMeeting
{
    public static class MenuButtons
    {
        public static GameObject Wire(GameObject template, params string[] methods)
        {
            return Wire(template, template.transform, methods);
        }

        // The buttons on the parent's children (an options root inside the template), calling the template's controller.
        public static GameObject Wire(GameObject template, Transform parent, params string[] methods)
        {
            foreach (string entry in methods)
            {
                // "OnAvatarHeadButtonClicked/3" gives the method "OnAvatarHeadButtonClicked". The
                // '~' of a slider entry is stripped the same way.
                string method = entry.Split('/')[0].TrimEnd('~');
                string name = ButtonName(method);
                // Searches the template's own components, never the parent's. GetMethod sees only
                // public methods, and a null target makes CreateDelegate throw.
                Component target = Array.Find(template.GetComponents<Component>(), c => c.GetType().GetMethod(method) != null);
                if (entry.EndsWith("~"))
                {
                    // An existing child of that name gets no slider or listener, so running this a
                    // second time adds nothing.
                    if (parent.Find(name) == null)
                        UnityEventTools.AddPersistentListener(PrefabTemplates.Child(parent, name).AddComponent<Slider>().onValueChanged,
                            (UnityAction<float>)Delegate.CreateDelegate(typeof(UnityAction<float>), target, method));
                    continue;
                }
                // int.Parse throws on a non-number. "/0" yields one unnumbered button with no
                // index, the same as giving no count.
                int count = entry.Contains("/") ? int.Parse(entry.Split('/')[1]) : 0;
                for (int i = 0; i < Math.Max(count, 1); i++)
                {
                    if (count == 0)
                        Press(PrefabTemplates.Child(parent, name), target, method);
                    else
                        Press(PrefabTemplates.Child(parent, name + i), target, method, i);
                }
            }
            return template;
        }

        // The selected marks of an item's buttons ("Method/N" on the parent's children): each button's child "Selected", hidden.
        public static GameObject[] SelectedMarks(Transform parent, string method, int count)
        {
            var marks = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                marks[i] = PrefabTemplates.Child(parent.Find(ButtonName(method) + i), "Selected");
                marks[i].SetActive(false);
            }
            return marks;
        }

        // The name of a method's button: the method without "On" and "Clicked" (a slider's without "Changed").
        private static string ButtonName(string method)
        {
            // Substring(2) throws ArgumentOutOfRangeException on names shorter than two
            // characters. Replace strips every occurrence of the word, not only the one at the
            // end.
            return method.Substring(2).Replace("Clicked", "").Replace("Changed", "");
        }

        // The object's button calls the method of the target (an item's button: with its index), once; a button that the
        // inspector wires to two components' methods of one name (a status bar's view and controller) calls each.
        public static void Press(GameObject holder, Component target, string method, int? index = null)
        {
            Button button = holder.GetComponent<Button>();
            if (button == null)
                button = holder.AddComponent<Button>();
            // The index is not compared, so a button that already calls this method on this
            // target, with any index, is left as it is.
            for (int i = 0; i < button.onClick.GetPersistentEventCount(); i++)
                if (button.onClick.GetPersistentTarget(i) == target && button.onClick.GetPersistentMethodName(i) == method)
                    return;
            if (index.HasValue)
                UnityEventTools.AddIntPersistentListener(button.onClick,
                    (UnityAction<int>)Delegate.CreateDelegate(typeof(UnityAction<int>), target, method), index.Value);
            else
                UnityEventTools.AddPersistentListener(button.onClick, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method));
        }
    }
}
