/*
 * Plain data for one list row: its name, description and background colour, plus a selection flag.
 */
using UnityEngine;

namespace DemoVVHRecyclableScrollRect
{
    public class ItemFileData
    {
        public bool Selected { get; set; }
        public string name { get; set; }

        public string description { get; set; }

        public Color background { get; set; }
    }
}
