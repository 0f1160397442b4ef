/*
 * Holds the music track paths, one set per area. Forest, Swamp and Wasteland each have a main, a
 * Base and an Elite track, while Castle has a main track, an elite track, a second boss battle
 * track and an escape track.
 */
namespace KeyStorages.Audio
{
    public class Music
    {
        public const string MainMenu = "Music/MainMenu";
        public const string Beach = "Test/test_loop_3d";
        public const string Forest = "Music/Forest";
        public const string ForestBase = "Music/ForestBase";
        public const string ForestElite = "Music/ForestElite";
        public const string Swamp = "Music/Swamp";
        public const string SwampBase = "Music/SwampBase";
        public const string SwampElite = "Music/SwampElite";
        public const string Wasteland = "Music/Wasteland";
        public const string WastelandBase = "Music/WastelandBase";
        public const string WastelandElite= "Music/WastelandElite";
        public const string Castle = "Music/Castle";
        public const string CastleBossBattle2 = "Music/CastleBossBattle2";
        public const string CastleEscape = "Music/CastleEscape";
        public const string CastleElite = "Music/CastleElite";

        /// <summary>
        /// Holds the same path as ForestBase, so both names play one track.
        /// </summary>
        public const string EscapedForestBase = "Music/ForestBase";
        
    }
}
