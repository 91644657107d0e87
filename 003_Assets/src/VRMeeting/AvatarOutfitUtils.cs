using System;

namespace VRMeeting
{
    /// <summary>
    /// Maps the avatar clothing ids (upper body, lower body, feet) to the outfit types, outfit colors and feet types
    /// shown in the avatar selection menus, and back.
    /// </summary>
    public static class AvatarOutfitUtils
    {
        /// <summary>
        /// Male values come before female ones. GetCorrespondingOutfitIds treats everything up to
        /// MaleCasual as male, so a new type must go into its own gender's half.
        /// </summary>
        public enum OutfitType
        {
            None = -1,
            MaleBlazerWithTie,
            MaleBlazerWithoutTie,
            MaleShirt,
            MaleCasual,
            FemaleBlazerWithTie,
            FemaleBlazerWithoutTie,
            FemaleShirt,
            FemaleCasual,
        }

        // One color a suit: the lower body of a color and the blazers that go with it.
        public enum OutfitColor
        {
            /// <summary>
            /// These values are indexes into the per-color arrays below. They must run 0, 1, 2 with
            /// no gaps and match the length of those arrays.
            /// </summary>
            None = -1,
            Color0,
            Color1,
            Color2,
        }

        /// <summary>
        /// The three male values and then the three female values must stay contiguous. GetFeetType
        /// and GetCorrespondingFeetId turn them into an index by subtracting MaleFeet0 or
        /// FemaleFeet0.
        /// </summary>
        public enum FeetType
        {
            None = -1,
            MaleFeet0,
            MaleFeet1,
            MaleFeet2,
            FemaleFeet0,
            FemaleFeet1,
            FemaleFeet2,
        }

        /// <summary>
        /// Ids are built as part + prefix + index, e.g. "lowerbody_female_id_4". A male id never
        /// starts with part + FemalePrefix, nor the reverse, so the order of the checks in
        /// TryParseId does not matter.
        /// </summary>
        private const string MalePrefix = "_male_id_";
        private const string FemalePrefix = "_female_id_";
        /// <summary>
        /// Must equal the number of feet values per gender in FeetType. GetFeetType rejects index 3
        /// and up.
        /// </summary>
        private const int FeetCountPerGender = 3;

        // Index: OutfitColor. Formal lower bodies; the casual lower body of a color is the formal one + 3.
        private static readonly int[] maleLowerBodyIndex = { 0, 1, 2 };
        /// <summary>
        /// Both genders use lower bodies 0 to 2 for the formal pieces. So Color2 is lower body 2
        /// when formal and 5 when casual.
        /// </summary>
        private static readonly int[] femaleLowerBodyIndex = { 0, 1, 2 };
        private const int CasualLowerBodyOffset = 3;

        // Index: OutfitColor. Upper bodies of the blazer with tie and without tie of each color.
        private static readonly int[] maleBlazerWithTieIndex = { 2, 4, 6 };
        private static readonly int[] maleBlazerWithoutTieIndex = { 1, 3, 5 };
        /// <summary>
        /// The female order differs from the male one: Color1 is 6 with tie and 5 without, against
        /// 4 and 3 for male. An upper body must sit in at most one array, or
        /// GetCorrespondingOutfitType returns the first match, which is with tie.
        /// </summary>
        private static readonly int[] femaleBlazerWithTieIndex = { 2, 6, 4 };
        private static readonly int[] femaleBlazerWithoutTieIndex = { 1, 5, 3 };
        /// <summary>
        /// Shared by the shirt and casual outfits, so 0 must not appear in the blazer arrays.
        /// </summary>
        private const int ShirtUpperBodyIndex = 0;

        /// <summary>
        /// An upper body alone cannot tell shirt from casual, so 0 always comes back as MaleShirt
        /// or FemaleShirt and the casual types are never returned. Ids that fail to parse, or that
        /// name an unlisted index such as 7, give None.
        /// </summary>
        public static OutfitType GetCorrespondingOutfitType(string upperBodyId)
        {
            bool isMale;
            int index;
            if (!TryParseId(upperBodyId, "upperbody", out isMale, out index))
            {
                return OutfitType.None;
            }

            int[] withTie = isMale ? maleBlazerWithTieIndex : femaleBlazerWithTieIndex;
            int[] withoutTie = isMale ? maleBlazerWithoutTieIndex : femaleBlazerWithoutTieIndex;
            if (Array.IndexOf(withTie, index) >= 0)
            {
                return isMale ? OutfitType.MaleBlazerWithTie : OutfitType.FemaleBlazerWithTie;
            }
            if (Array.IndexOf(withoutTie, index) >= 0)
            {
                return isMale ? OutfitType.MaleBlazerWithoutTie : OutfitType.FemaleBlazerWithoutTie;
            }
            if (index == ShirtUpperBodyIndex)
            {
                return isMale ? OutfitType.MaleShirt : OutfitType.FemaleShirt;
            }
            return OutfitType.None;
        }

        /// <summary>
        /// Tries the formal lower bodies first, then the casual ones by subtracting the offset.
        /// Lower body 4 is not formal, and 4 - 3 = 1 gives Color1. Lower body 6 gives 3, which is
        /// unlisted, so the result is None.
        /// </summary>
        public static OutfitColor GetOutfitColor(string lowerBodyId)
        {
            bool isMale;
            int index;
            if (!TryParseId(lowerBodyId, "lowerbody", out isMale, out index))
            {
                return OutfitColor.None;
            }

            int[] lowerBodies = isMale ? maleLowerBodyIndex : femaleLowerBodyIndex;
            int color = Array.IndexOf(lowerBodies, index);
            if (color < 0)
            {
                color = Array.IndexOf(lowerBodies, index - CasualLowerBodyOffset);
            }
            return color < 0 ? OutfitColor.None : (OutfitColor)color;
        }

        /// <summary>
        /// Gets the upper body and lower body ids of the outfit type in the color of the current lower body.
        /// Both ids are empty when the current lower body is unknown.
        /// </summary>
        public static void GetCorrespondingOutfitIds(string currentLowerBodyId, OutfitType outfitType, out string upperBodyId, out string lowerBodyId)
        {
            // Keeps the color of what is worn now, so changing the outfit type never changes the
            // color. An unparsable id gives None and therefore empty ids.
            GetCorrespondingOutfitIds(outfitType, GetOutfitColor(currentLowerBodyId), out upperBodyId, out lowerBodyId);
        }

        /// <summary>
        /// Gets the upper body and lower body ids of the outfit type in the given color.
        /// Both ids are empty when the type or the color is unknown.
        /// </summary>
        public static void GetCorrespondingOutfitIds(OutfitType outfitType, OutfitColor outfitColor, out string upperBodyId, out string lowerBodyId)
        {
            upperBodyId = string.Empty;
            lowerBodyId = string.Empty;

            int color = (int)outfitColor;
            // Checked against the male array only; this holds because both genders have three
            // colors.
            if (outfitType == OutfitType.None || color < 0 || color >= maleLowerBodyIndex.Length)
            {
                return;
            }

            // Depends on the enum order described at OutfitType.
            bool isMale = outfitType <= OutfitType.MaleCasual;
            int[] lowerBodies = isMale ? maleLowerBodyIndex : femaleLowerBodyIndex;
            int upperBody;
            int lowerBody = lowerBodies[color];
            switch (outfitType)
            {
                case OutfitType.MaleBlazerWithTie:
                    upperBody = maleBlazerWithTieIndex[color];
                    break;
                case OutfitType.MaleBlazerWithoutTie:
                    upperBody = maleBlazerWithoutTieIndex[color];
                    break;
                case OutfitType.FemaleBlazerWithTie:
                    upperBody = femaleBlazerWithTieIndex[color];
                    break;
                case OutfitType.FemaleBlazerWithoutTie:
                    upperBody = femaleBlazerWithoutTieIndex[color];
                    break;
                case OutfitType.MaleCasual:
                case OutfitType.FemaleCasual:
                    upperBody = ShirtUpperBodyIndex;
                    // Casual is the shirt over the casual lower body. FemaleCasual in Color1 gives
                    // "upperbody_female_id_0" and "lowerbody_female_id_4".
                    lowerBody += CasualLowerBodyOffset;
                    break;
                default:
                    // The shirt types: the shirt upper body over the formal lower body of the
                    // color.
                    upperBody = ShirtUpperBodyIndex;
                    break;
            }

            string gender = isMale ? MalePrefix : FemalePrefix;
            // MaleBlazerWithTie in Color2 gives "upperbody_male_id_6" and "lowerbody_male_id_2".
            upperBodyId = "upperbody" + gender + upperBody;
            lowerBodyId = "lowerbody" + gender + lowerBody;
        }

        public static FeetType GetFeetType(string feetId)
        {
            bool isMale;
            int index;
            if (!TryParseId(feetId, "feet", out isMale, out index) || index >= FeetCountPerGender)
            {
                return FeetType.None;
            }
            // "feet_female_id_2" gives FemaleFeet2. "feet_male_id_3" is out of range and gives
            // None.
            return isMale ? (FeetType)((int)FeetType.MaleFeet0 + index) : (FeetType)((int)FeetType.FemaleFeet0 + index);
        }

        public static string GetCorrespondingFeetId(FeetType feetType)
        {
            if (feetType == FeetType.None)
            {
                return string.Empty;
            }

            // Relies on the enum order: FemaleFeet1 gives index 1 and "feet_female_id_1".
            bool isMale = feetType < FeetType.FemaleFeet0;
            int index = isMale ? feetType - FeetType.MaleFeet0 : feetType - FeetType.FemaleFeet0;
            return "feet" + (isMale ? MalePrefix : FemalePrefix) + index;
        }

        // Parses ids like "upperbody_male_id_3" into gender and index.
        private static bool TryParseId(string id, string part, out bool isMale, out int index)
        {
            // On any failure the method returns false, and callers ignore isMale and index.
            isMale = false;
            index = -1;
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            string rest;
            // The comparison is ordinal, so case counts: "UpperBody_male_id_1" does not match.
            if (id.StartsWith(part + MalePrefix, StringComparison.Ordinal))
            {
                isMale = true;
                rest = id.Substring(part.Length + MalePrefix.Length);
            }
            else if (id.StartsWith(part + FemalePrefix, StringComparison.Ordinal))
            {
                rest = id.Substring(part.Length + FemalePrefix.Length);
            }
            else
            {
                return false;
            }

            // int.TryParse also accepts surrounding whitespace and a leading sign, so "+3" parses
            // as 3. Negative results are refused.
            return int.TryParse(rest, out index) && index >= 0;
        }
    }
}
