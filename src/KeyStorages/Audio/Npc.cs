/*
 * Groups NPC sound event paths in nested classes, one per character, so a caller writes a path
 * such as Npc.Kikimora.Act. The nesting follows the paths: Sirin, Brownie and Silvan sit under
 * ForestGeneration; Kikimora, Mermaid and Polkan under SwampGeneration; and Viy, Tugarin and
 * Firebird under WastelandGeneration. Most characters have an Act entry, a Seen entry, and an
 * entry for finishing their task. Civilian nests one class per area, each holding the same set of
 * twelve names, and keeps two door sounds at its own level.
 */
namespace KeyStorages.Audio
{
    public class Npc
    {
       /// <summary>
       /// Sirin's entries cover her act, her release from a cage, and being seen.
       /// </summary>
       public class Sirin
        {
            public const string Act = "Actors/NPC/ForestGeneration/Sirin/SirinAct";
            public const string CageOut = "Actors/NPC/ForestGeneration/Sirin/CageOut";
            public const string Seen = "Actors/NPC/ForestGeneration/Sirin/Seen";
        }
        
        /// <summary>
        /// The brownie has entries for its steps, being caught, and being seen.
        /// </summary>
        public class Brownie
        {
            /// <summary>
            /// Step reuses the players' walking event instead of a brownie path, so changing that
            /// event also changes the player's footsteps.
            /// </summary>
            public const string Step = "Actors/Players/Walking";
            public const string Caught = "Actors/NPC/ForestGeneration/Brownies/Caught";
            public const string Seen = "Actors/NPC/ForestGeneration/Brownies/Seen";
        }
        
        /// <summary>
        /// Silvan has separate act entries for a completed and an uncompleted task, plus one for
        /// being seen.
        /// </summary>
        public class Silvan
        {
            public const string ActComplete = "Actors/NPC/ForestGeneration/Silvan/ActComplete";
            public const string ActNonComplete = "Actors/NPC/ForestGeneration/Silvan/ActNonComplete";
            public const string Seen = "Actors/NPC/ForestGeneration/Silvan/Seen";
        }
        
        /// <summary>
        /// Kikimora's entries cover task completion, her act, and being seen.
        /// </summary>
        public class Kikimora
        {
            public const string QuestComplete = "Actors/NPC/SwampGeneration/Kikimora/QuestComplete";
            public const string Act = "Actors/NPC/SwampGeneration/Kikimora/Act";
            public const string Seen = "Actors/NPC/SwampGeneration/Kikimora/Seen";
        }
        
        /// <summary>
        /// From here on, member names repeat the character's name, as in MermaidAct, unlike the
        /// shorter names above, so callers must use the exact member name.
        /// </summary>
        public class Mermaid
        {
            public const string MermaidAct = "Actors/NPC/SwampGeneration/Mermaid/Act";
            public const string MermaidQuestComplete = "Actors/NPC/SwampGeneration/Mermaid/QuestComplete";
            public const string MermaidSee = "Actors/NPC/SwampGeneration/Mermaid/Seen";
        }
        
        /// <summary>
        /// Polkan follows the same act, quest complete and seen pattern as Mermaid.
        /// </summary>
        public class Polkan
        {
            public const string PolkanAct = "Actors/NPC/SwampGeneration/Polkan/Act";
            public const string PolkanQuestComplete = "Actors/NPC/SwampGeneration/Polkan/QuestComplete";
            public const string PolkanSee = "Actors/NPC/SwampGeneration/Polkan/Seen";
        }
        
        /// <summary>
        /// Viy adds LeverSound to the usual set, and it sits in Viy's folder.
        /// </summary>
        public class Viy
        {
            public const string ViyAct = "Actors/NPC/WastelandGeneration/Viy/Act";
            public const string ViyQuestComplete = "Actors/NPC/WastelandGeneration/Viy/QuestComplete";
            public const string LeverSound = "Actors/NPC/WastelandGeneration/Viy/LeverSound";
            public const string ViySee = "Actors/NPC/WastelandGeneration/Viy/Seen";
        }
        
        /// <summary>
        /// Tugarin's completion entry is named TugarinComplete, even though its path ends in
        /// QuestComplete.
        /// </summary>
        public class Tugarin
        {
            public const string TugarinAct = "Actors/NPC/WastelandGeneration/Tugarin/Act";
            public const string TugarinComplete = "Actors/NPC/WastelandGeneration/Tugarin/QuestComplete";
            public const string TugarinSee = "Actors/NPC/WastelandGeneration/Tugarin/Seen";
        }
        
        /// <summary>
        /// Besides the usual entries, Firebird has entries for catching and missing a grain, stored
        /// in the Firebird NPC folder.
        /// </summary>
        public class Firebird
        {
            public const string FirebirdAct = "Actors/NPC/WastelandGeneration/Firebird/Act";
            public const string FirebirdComplete = "Actors/NPC/WastelandGeneration/Firebird/QuestComplete";
            public const string FirebirdSee = "Actors/NPC/WastelandGeneration/Firebird/Seen";
            /// <summary>
            /// SFX also declares GrainCatch and GrainFail, but those point at a different folder,
            /// so SFX.GrainCatch and Npc.Firebird.GrainCatch play different events.
            /// </summary>
            public const string GrainCatch = "Actors/NPC/WastelandGeneration/Firebird/GrainCatch";
            public const string GrainFail = "Actors/NPC/WastelandGeneration/Firebird/GrainFail";
        }
        
        /// <summary>
        /// Civilian nests one class per area; each holds four numbered civilians with Act, SeeEnemy
        /// and Damage entries, reached through a path such as Npc.Civilian.Swamp.Civilian2Damage.
        /// </summary>
        public class Civilian
        {
            /// <summary>
            /// Forest civilian paths sit under the Forest folder; the Swamp and Wasteland classes
            /// repeat the same member names with only the area folder changed.
            /// </summary>
            public class Forest
            {
                public const string Civilian1Act = "Actors/NPC/Civillian/Forest/Civillian1/Act";
                public const string Civilian1SeeEnemy = "Actors/NPC/Civillian/Forest/Civillian1/SeeEnemy";
                public const string Civilian1Damage = "Actors/NPC/Civillian/Forest/Civillian1/Damage";
                
                public const string Civilian2Act = "Actors/NPC/Civillian/Forest/Civillian2/Act";
                public const string Civilian2SeeEnemy = "Actors/NPC/Civillian/Forest/Civillian2/SeeEnemy";
                public const string Civilian2Damage = "Actors/NPC/Civillian/Forest/Civillian2/Damage";
                
                public const string Civilian3Act = "Actors/NPC/Civillian/Forest/Civillian3/Act";
                public const string Civilian3SeeEnemy = "Actors/NPC/Civillian/Forest/Civillian3/SeeEnemy";
                public const string Civilian3Damage = "Actors/NPC/Civillian/Forest/Civillian3/Damage";
                
                public const string Civilian4Act = "Actors/NPC/Civillian/Forest/Civillian4/Act";
                public const string Civilian4SeeEnemy = "Actors/NPC/Civillian/Forest/Civillian4/SeeEnemy";
                public const string Civilian4Damage = "Actors/NPC/Civillian/Forest/Civillian4/Damage";
            }
            
            /// <summary>
            /// Same twelve names as Forest, with paths in the Swamp folder.
            /// </summary>
            public class Swamp
            {
                public const string Civilian1Act = "Actors/NPC/Civillian/Swamp/Civillian1/Act";
                public const string Civilian1SeeEnemy = "Actors/NPC/Civillian/Swamp/Civillian1/SeeEnemy";
                public const string Civilian1Damage = "Actors/NPC/Civillian/Swamp/Civillian1/Damage";
                
                public const string Civilian2Act = "Actors/NPC/Civillian/Swamp/Civillian2/Act";
                public const string Civilian2SeeEnemy = "Actors/NPC/Civillian/Swamp/Civillian2/SeeEnemy";
                public const string Civilian2Damage = "Actors/NPC/Civillian/Swamp/Civillian2/Damage";
                
                public const string Civilian3Act = "Actors/NPC/Civillian/Swamp/Civillian3/Act";
                public const string Civilian3SeeEnemy = "Actors/NPC/Civillian/Swamp/Civillian3/SeeEnemy";
                public const string Civilian3Damage = "Actors/NPC/Civillian/Swamp/Civillian3/Damage";
                
                public const string Civilian4Act = "Actors/NPC/Civillian/Swamp/Civillian4/Act";
                public const string Civilian4SeeEnemy = "Actors/NPC/Civillian/Swamp/Civillian4/SeeEnemy";
                public const string Civilian4Damage = "Actors/NPC/Civillian/Swamp/Civillian4/Damage";
            }

            /// <summary>
            /// Same twelve names again, with paths in the Wasteland folder.
            /// </summary>
            public class Wasteland
            {
                public const string Civilian1Act = "Actors/NPC/Civillian/Wasteland/Civillian1/Act";
                public const string Civilian1SeeEnemy = "Actors/NPC/Civillian/Wasteland/Civillian1/SeeEnemy";
                public const string Civilian1Damage = "Actors/NPC/Civillian/Wasteland/Civillian1/Damage";
                
                public const string Civilian2Act = "Actors/NPC/Civillian/Wasteland/Civillian2/Act";
                public const string Civilian2SeeEnemy = "Actors/NPC/Civillian/Wasteland/Civillian2/SeeEnemy";
                public const string Civilian2Damage = "Actors/NPC/Civillian/Wasteland/Civillian2/Damage";
                
                public const string Civilian3Act = "Actors/NPC/Civillian/Wasteland/Civillian3/Act";
                public const string Civilian3SeeEnemy = "Actors/NPC/Civillian/Wasteland/Civillian3/SeeEnemy";
                public const string Civilian3Damage = "Actors/NPC/Civillian/Wasteland/Civillian3/Damage";
                
                public const string Civilian4Act = "Actors/NPC/Civillian/Wasteland/Civillian4/Act";
                public const string Civilian4SeeEnemy = "Actors/NPC/Civillian/Wasteland/Civillian4/SeeEnemy";
                public const string Civilian4Damage = "Actors/NPC/Civillian/Wasteland/Civillian4/Damage";
            }

            /// <summary>
            /// The door entries belong to Civilian itself rather than to an area, so every area
            /// shares them, and their paths sit in the SFX folder.
            /// </summary>
            public const string DoorsOpen = "SFX/DoorOpen/DoorOpen";
            public const string DoorsClose = "SFX/DoorOpen/DoorClose";
        }
    }
}
