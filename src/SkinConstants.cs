/*
 * Maps skin resource names to display descriptions, and every query rebuilds the
 * name-to-description dictionary and reads from it. Adding a skin therefore takes a name constant,
 * a description constant and one Add line in GetSkinDictionary. Only GetPlayerSkin falls back to
 * the basic male skin for an unknown name; the description lookup has no fallback.
 */
using System.Collections.Generic;

namespace chat
{
    public static class SkinConstants {

 
        public static readonly string SKINSDIR = "Prefabs/Skins";
        public static readonly string PLAYERSHADOW = "Prefabs/Characters/Shadow";
        public const string BANANA = "Banana";
        public const string BANANA_DESCRIPTION = "Peanut Butter Jelly Time";

        public static readonly string BEAR = "Bear";
        public static readonly string WIZARDMALE = "WizardMale";
        public static readonly string WATERMELONZOMBIEMALE = "WatermelonZombieMale";
        public static readonly string WIZARDFEMALE = "WizardFemale";
        public static readonly string BASICMALE = "BasicMale";
        public static readonly string BASICMALE_2 = "BasicMale2";

        public static readonly string BASICFEMALE = "BasicFemale";

        public static readonly string FEMALE_SCHOOL = "FemaleSchoolOutfit";

        public static readonly string ALIENMALE = "AlienMale";
        public static readonly string ELFPRINCESS = "ElfPrincess";

        /* Associated descriptions for skins */
        public static readonly string BEARDESCRIPTION = "Teddy Bear Costume";
        public static readonly string WIZARDMALEDESCRIPTION = "Wizard";
        public static readonly string WATERMELONZOMBIEMALEDESCRIPTION = "Watermelon Zombie";
        public static readonly string WIZARDFEMALEDESCRIPTION = "Wizard";
        public static readonly string BASICMALEDESCRIPTION = "Pedestrian";
        public static readonly string BASICMALEDESCRIPTION2 = "Pedestrian";

        public static readonly string BASICFEMALEDESCRIPTION = "Pedestrian";

        public static readonly string FEMALE_SCHOOL_DESCRIPTION = "School";

        public static readonly string ALIENMALEDESCRIPTION = "Alien";
        public static readonly string ELFPRINCESSDESCRIPTION = "Elf Princess";

        /// <summary>
        /// The returned list is a new copy of the dictionary keys, so callers may change it without
        /// affecting later calls.
        /// </summary>
        public static List<string> GetAvailableSkins() {
            var descriptionDictionary = GetSkinDictionary();
            return new List<string>(descriptionDictionary.Keys);
        }

        private static Dictionary<string, string> GetSkinDictionary() {
            // Built fresh on each call. Add throws ArgumentException on a repeated key, so each
            // skin name must be distinct, while descriptions may repeat: three entries share
            // "Pedestrian".
            Dictionary<string, string> descriptionDictionary = new Dictionary<string, string>();

            descriptionDictionary.Add(BASICMALE, BASICMALEDESCRIPTION);
            descriptionDictionary.Add(BASICMALE_2, BASICMALEDESCRIPTION2);
            descriptionDictionary.Add(BASICFEMALE, BASICFEMALEDESCRIPTION);
            descriptionDictionary.Add(FEMALE_SCHOOL, FEMALE_SCHOOL_DESCRIPTION);
            descriptionDictionary.Add(WIZARDMALE, WIZARDMALEDESCRIPTION);
            descriptionDictionary.Add(WIZARDFEMALE, WIZARDFEMALEDESCRIPTION);
            descriptionDictionary.Add(BEAR, BEARDESCRIPTION);
            descriptionDictionary.Add(BANANA, BANANA_DESCRIPTION);
            descriptionDictionary.Add(ALIENMALE, ALIENMALEDESCRIPTION);
            descriptionDictionary.Add(WATERMELONZOMBIEMALE, WATERMELONZOMBIEMALEDESCRIPTION);
            descriptionDictionary.Add(ELFPRINCESS, ELFPRINCESSDESCRIPTION);
            return descriptionDictionary;
        }



        public static string GetSkinDescription(string skinName) {
            var descriptionDictionary = GetSkinDictionary();
            // The indexer throws KeyNotFoundException for a name not registered in
            // GetSkinDictionary.
            return descriptionDictionary[skinName];
        }

        public static string GetRandomSkin() {
            List<string> descriptions = GetAvailableSkins();
            // The integer overload of Range excludes its upper bound, so with the 11 registered
            // skins the index runs from 0 to 10.
            int chosenIndex = UnityEngine.Random.Range(0, descriptions.Count);
            return descriptions[chosenIndex];
        }

        // Right now we hard-code playerName in code but could easier be figured out
        public static string GetPlayerSkin(string skinName) {
            var descriptionDictionary = GetSkinDictionary();
            if (descriptionDictionary.ContainsKey(skinName)) {
                return skinName;
            }
            return BASICMALE;
        }
    }

}
