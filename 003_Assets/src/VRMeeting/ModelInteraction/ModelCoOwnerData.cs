/*
 * Keeps a model's co-owner ids as one comma-terminated string, such as "a,b,", with helpers to
 * test for, add and remove an id and to check whether any id is left.
 */
using System;
using UnityEngine;

namespace VRMeeting.ModelInteraction
{
    public class ModelCoOwnerData
    {
        public bool HasCoOwnerId(string inCoOwnerId)
        {
            if (string.IsNullOrEmpty(inCoOwnerId))
                return false;

            return Array.IndexOf(coOwnerIds.Split(','), inCoOwnerId) >= 0;
        }


        public void RemoveCoOwnerId(string inCoOwnerId)
        {
            // Rebuilds the string without the id but keeps empty segments, so removing "b" from
            // "a,b," gives "a,,"; this is why IsCoOwnerEmpty strips commas before testing.
            string[] ids = coOwnerIds.Split(',');

            coOwnerIds = "";

            for (int i=0; i< ids.Length; i++)
            {
                if (ids[i] != inCoOwnerId)
                {
                    coOwnerIds += ids[i] + ",";
                }
            }
        }

        public void AddCoOwnerId(string inCoOwnerId)
        {

            if (!HasCoOwnerId(inCoOwnerId))
            {
                coOwnerIds += inCoOwnerId + ",";
            }

        }

        public bool IsCoOwnerEmpty()
        {
            return string.IsNullOrEmpty(coOwnerIds.Replace(",", ""));
        }

        public string requestingUser { get; set; } = string.Empty;
        public string coOwnerIds = string.Empty;

    }
}
