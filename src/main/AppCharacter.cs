namespace main
{
    // characters_ のID
    public class AppCharacter
    {
        public enum CHARACTERS
        {
            FREETER = 1,
            HYBRIDIST = 2,
        }
    }

    // chipModels_ のID
    public class AppChipModel
    {
        public enum CHIP_MODEL
        {
            CAMPING_SITE = 1,
            WANWAN_PARK = 25,
        }
    }
}
