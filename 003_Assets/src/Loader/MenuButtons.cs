// The buttons and sliders of a menu prefab as its inspector wires them to the menu's controller: each on the template's child
// named after its method without "On" and "Clicked" ("OnConfirmButtonClicked": "ConfirmButton"); "Method/N" is one button an
// item, the item's index the inspector's argument ("AvatarHeadButton0" to N-1); "Method~" a slider whose value it gets.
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
            foreach (string entry in methods)
            {
                string method = entry.Split('/')[0].TrimEnd('~');
                string name = method.Substring(2).Replace("Clicked", "").Replace("Changed", "");
                Component target = Array.Find(template.GetComponents<Component>(), c => c.GetType().GetMethod(method) != null);
                if (entry.EndsWith("~"))
                {
                    if (template.transform.Find(name) == null)
                        UnityEventTools.AddPersistentListener(PrefabTemplates.Child(template.transform, name).AddComponent<Slider>().onValueChanged,
                            (UnityAction<float>)Delegate.CreateDelegate(typeof(UnityAction<float>), target, method));
                    continue;
                }
                int count = entry.Contains("/") ? int.Parse(entry.Split('/')[1]) : 0;
                for (int i = 0; i < Math.Max(count, 1); i++)
                {
                    if (count == 0)
                        Press(PrefabTemplates.Child(template.transform, name), target, method);
                    else
                        Press(PrefabTemplates.Child(template.transform, name + i), target, method, i);
                }
            }
            return template;
        }

        // The object's button calls the method of the target (an item's button: with its index).
        public static void Press(GameObject holder, Component target, string method, int? index = null)
        {
            if (holder.GetComponent<Button>() != null)
                return;
            Button button = holder.AddComponent<Button>();
            if (index.HasValue)
                UnityEventTools.AddIntPersistentListener(button.onClick,
                    (UnityAction<int>)Delegate.CreateDelegate(typeof(UnityAction<int>), target, method), index.Value);
            else
                UnityEventTools.AddPersistentListener(button.onClick, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method));
        }
    }
}
