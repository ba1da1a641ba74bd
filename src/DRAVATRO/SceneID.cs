/*
 * Numbers each scene the game refers to. Values are set explicitly and leave gaps, so every member
 * keeps its number when others are added or removed.
 */
namespace DRAVATRO
{
	public class SceneID
    {
        public enum ID
        {
            None = 0,
            ApplicationLauncher = 1,
            Gameplay = 2,
            GooglePlayDownloader = 18,
            TestaudioBlend = 24,
            UIEdition = 26,
            AssetViewer = 27,
            AssetDesignInstance = 28,
            Navigation = 29,
            Test_Assetbundle = 30,
            SlotRacerTest = 31,

            CircuitEditor = 32,
            CircuitPlay_00 = 33,
            CircuitPlay_01 = 34,
            CircuitPlay_02 = 35,
            CircuitPlay_03 = 36,
            CircuitPlay_04 = 37,
        }
    }
}
