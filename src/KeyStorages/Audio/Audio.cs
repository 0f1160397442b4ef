/*
 * Static catalogue of string keys for sounds and video clips, grouped through nested classes by
 * screen, location and purpose, so callers write Locations.Forest.TraderBuy instead of a literal.
 * Values are slash-separated paths: audio keys under the UI, SFX, Actors and Test roots, and video
 * keys under VideoClips, usually with a language folder. Every member is a const string, so the
 * compiler copies each value into the code that uses it, and changing one means rebuilding those
 * users. No logic or state lives here.
 */
using System;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace KeyStorages.Audio
{
    /// <summary>
    /// Keys for menu, window, inventory and quest feedback sounds. Several sit under UI/Main_menu
    /// even when another screen uses them.
    /// </summary>
    public class UI
    {
        /// <summary>
        /// Basic control sounds: switch, click, toggle change, pointer hover and slider.
        /// </summary>
        public const string ButtonSwitch = "UI/Main_menu/Button_switch";
        public const string ButtonClick = "UI/Main_menu/Button_click";
        public const string ToggleChange = "UI/Main_menu/ToggleChange";
        public const string ButtonPointerEnter = "UI/Main_menu/MouseIn";
        public const string Slider = "UI/Main_menu/Slider";
        
        /// <summary>
        /// Window open and close share the Action_menu folder.
        /// </summary>
        public const string WindowClose = "UI/Action_menu/Window_close";
        public const string WindowOpen = "UI/Action_menu/Window_open";
        /// <summary>
        /// SaveSlotApply also lives under Main_menu.
        /// </summary>
        public const string SaveSlotApply = "UI/Main_menu/SaveSlotApply";

        /// <summary>
        /// Back uses the Button_esc entry; the location choice has its own LocationChoose folder.
        /// </summary>
        public const string MainMenuBack = "UI/Main_menu/Button_esc";
        public const string LocationSelected = "UI/LocationChoose/LocationSelected";
        /// <summary>
        /// Pause open and close pair under UI/PauseWindow.
        /// </summary>
        public const string PauseWindowOpen = "UI/PauseWindow/PauseOpen";
        public const string PauseWindowClose = "UI/PauseWindow/PauseClose";

        /// <summary>
        /// Inventory open and close pair under UI/Inventory.
        /// </summary>
        public const string InventoryOpen = "UI/Inventory/InventoryOpen";
        public const string InventoryClose = "UI/Inventory/InventoryClose";
        /// <summary>
        /// Holds the same string as ButtonSwitch, so inventory element sounds and button switches
        /// resolve to one key.
        /// </summary>
        public const string InventoryElement = "UI/Main_menu/Button_switch";
        /// <summary>
        /// Quest feedback keys: side quests have open, failed and completed, and main quests have
        /// open and completed.
        /// </summary>
        public const string SideQuestOpen = "UI/Quests/SideQuestOpen";
        public const string SideQuestFailed = "UI/Quests/SideQuestFailed";
        public const string SideQuestCompleted = "UI/Quests/SideQuestCompleted";
        public const string MainQuestOpen = "UI/Quests/MainQuestOpen";
        public const string MainQuestCompleted = "UI/Quests/MainQuestCompleted";
        /// <summary>
        /// The four talent window keys hold quest key strings: open line equals SideQuestOpen, hide
        /// equals SideQuestFailed, glove equals SideQuestCompleted and show equals MainQuestOpen.
        /// </summary>
        public const string TalentWindowOpenLine = "UI/Quests/SideQuestOpen";
        public const string TalentWindowHide = "UI/Quests/SideQuestFailed";
        public const string TalentWindowGlove = "UI/Quests/SideQuestCompleted";
        public const string TalentWindowShow = "UI/Quests/MainQuestOpen";
    }

    /// <summary>
    /// Per-location keys, one nested class per area. Generated locations and their hub classes
    /// ending in Base are kept apart.
    /// </summary>
    public class Locations
    {
        /// <summary>
        /// Beach keys: ambience, campfire, NPC voice lines and training-dummy sounds.
        /// </summary>
        public class Beach
        {
            /// <summary>
            /// Environment holds each location's ambience loop key.
            /// </summary>
            public const string Environment = "SFX/Beach_Ambient/beach_ambience";
            public const string Campfire = "SFX/Beach_Ambient/campfire";
            
            /// <summary>
            /// In and out voice pairs for the dealer and the fisher.
            /// </summary>
            public const string DealerActionIn = "Actors/NPC/Voice/DealerActionIn";
            public const string DealerActionOut = "Actors/NPC/Voice/DealerActionOut";
            public const string FisherActionIn = "Actors/NPC/Voice/FisherActionIn";
            public const string FisherActionOut = "Actors/NPC/Voice/FisherActionOut";
            /// <summary>
            /// Training sequence keys. TrainingComplete holds the same string as Test.OneShot2D.
            /// </summary>
            public const string TrainingStart = "Actors/NPC/Voice/TrainingStart";
            public const string TrainingPhase = "Actors/NPC/Voice/TrainingPhase";
            public const string TrainingComplete = "Test/test_oneshot_2d";
            /// <summary>
            /// Dummy enemy keys live under Actors/Enemies rather than Actors/NPC.
            /// </summary>
            public const string PrepareDummy = "Actors/Enemies/Dummy/Prepare";
            public const string AttackDummy = "Actors/Enemies/Dummy/Attack";
        }
        
        /// <summary>
        /// Forest location keys. Each merchant has a loop, a seen voice, an action voice and a
        /// purchase or upgrade effect.
        /// </summary>
        public class Forest
        {
            /// <summary>
            /// The ambience loop sits under SFX/Ambience_Locations, apart from the merchant loops.
            /// </summary>
            public const string Environment = "SFX/Ambience_Locations/Forest_loop";
            
            /// <summary>
            /// Blacksmith group: ambient loop, voices on seen and on action, and the upgrade
            /// effect.
            /// </summary>
            public const string Blacksmith = "SFX/Forest_location/Blacksmith/Blacksmith_loop";
            public const string BlacksmithSeen = "Actors/NPC/ForestGeneration/FO_Blacksmith/BlacksmithSeen";
            public const string BlacksmithAct = "Actors/NPC/ForestGeneration/FO_Blacksmith/BlacksmithAction";
            public const string BlacksmithUpgrade = "SFX/Forest_location/Blacksmith/Blacksmith_upgrade";
            
            /// <summary>
            /// Gunsmith voice keys point into the FO_Ultimater folder.
            /// </summary>
            public const string Gunsmith = "SFX/Forest_location/Gunsmith/Gunsmith_loop";
            public const string GunsmithSeen = "Actors/NPC/ForestGeneration/FO_Ultimater/UltimaterSeen";
            public const string GunsmithAct = "Actors/NPC/ForestGeneration/FO_Ultimater/UltimaterAction";
            public const string GunsmithUltimateUpgraded = "SFX/Forest_location/Gunsmith/Gunsmith_buy";
            
            /// <summary>
            /// TraderBuy is the trader's action voice, and ItemBought is the separate purchase
            /// effect.
            /// </summary>
            public const string Trader = "SFX/Forest_location/Trader/Trader_loop";
            public const string TraderSeen = "Actors/NPC/ForestGeneration/FO_Trader/TraderSeen";
            public const string TraderBuy = "Actors/NPC/ForestGeneration/FO_Trader/TraderAction";
            public const string ItemBought = "SFX/Forest_location/Trader/Trader_buy";
            
            /// <summary>
            /// The shaman group has the same layout as the trader: loop, seen, action voice and
            /// RuneBought.
            /// </summary>
            public const string Shaman = "SFX/Forest_location/Shaman/Shaman_loop";
            public const string ShamanSeen = "Actors/NPC/ForestGeneration/FO_Shaman/ShamanSeen";
            public const string ShamanBuy = "Actors/NPC/ForestGeneration/FO_Shaman/ShamanAction";
            public const string RuneBought = "SFX/Forest_location/Shaman/Shaman_buy";
            
            /// <summary>
            /// Alchemist group, ending with the PotionBought effect.
            /// </summary>
            public const string Alchemist = "SFX/Forest_location/Alchemist/Alchemist_loop";
            public const string AlchemistSeen = "Actors/NPC/ForestGeneration/FO_Alchemist/AlchemistSeen";
            public const string AlchemistBuy = "Actors/NPC/ForestGeneration/FO_Alchemist/AlchemistAction";
            public const string PotionBought  = "SFX/Forest_location/Alchemist/Alchemist_buy";
        }

        /// <summary>
        /// Forest hub NPC keys: each of four NPCs has an Act voice and an Applyed effect under
        /// SFX/Forest_Hub.
        /// </summary>
        public class ForestBase
        {
            public const string MotherForgeAct = "Actors/NPC/ForestBase/MotherForge/MotherForgeAct";
            public const string MotherForgeApplyed = "SFX/Forest_Hub/MotherForgeApplyed";
            public const string SirinAct = "Actors/NPC/ForestBase/Sirin/SirinAct";
            public const string SirinApplyed = "SFX/Forest_Hub/SirinApplyed";
            public const string BrowniesAct = "Actors/NPC/ForestBase/Brownies/BrowniesAct";
            public const string BrowniesApplyed = "SFX/Forest_Hub/BrowniesApplyed";
            public const string SilvanAct = "Actors/NPC/ForestBase/Silvan/SilvanAct";
            public const string SilvanApply= "SFX/Forest_Hub/SilvanApply";
            
            /// <summary>
            /// Cat in and out voice keys, with no Applyed counterpart.
            /// </summary>
            public const string CatIn = "Actors/NPC/ForestBase/Cat/CatIn";
            public const string CatOut = "Actors/NPC/ForestBase/Cat/CatOut";
        }

        /// <summary>
        /// Swamp location keys with the same member names as Forest. The loop and purchase effect
        /// keys hold the same Forest_location strings, while voice keys point into SwampGeneration.
        /// </summary>
        public class Swamp
        {
            /// <summary>
            /// Swamp ambience under the shared Ambience_Locations folder.
            /// </summary>
            public const string Environment = "SFX/Ambience_Locations/Swamp_loop";
            
            public const string Blacksmith = "SFX/Forest_location/Blacksmith/Blacksmith_loop";
            public const string BlacksmithSeen = "Actors/NPC/SwampGeneration/SW_Blacksmith/BlacksmithSeen";
            public const string BlacksmithAct = "Actors/NPC/SwampGeneration/SW_Blacksmith/BlacksmithAction";
            public const string BlacksmithUpgrade = "SFX/Forest_location/Blacksmith/Blacksmith_upgrade";
            
            public const string Gunsmith = "SFX/Forest_location/Gunsmith/Gunsmith_loop";
            public const string GunsmithSeen = "Actors/NPC/SwampGeneration/SW_Ultimater/UltimaterSeen";
            public const string GunsmithAct = "Actors/NPC/SwampGeneration/SW_Ultimater/UltimaterAction";
            public const string GunsmithUltimateUpgraded = "SFX/Forest_location/Gunsmith/Gunsmith_buy";
            
            public const string Trader = "SFX/Forest_location/Trader/Trader_loop";
            public const string TraderSeen = "Actors/NPC/SwampGeneration/SW_Trader/TraderSeen";
            public const string TraderBuy = "Actors/NPC/SwampGeneration/SW_Trader/TraderAction";
            public const string ItemBought = "SFX/Forest_location/Trader/Trader_buy";
            
            public const string Shaman = "SFX/Forest_location/Shaman/Shaman_loop";
            /// <summary>
            /// ShamanSeen and ShamanBuy hold the same ShamanAction string.
            /// </summary>
            public const string ShamanSeen = "Actors/NPC/SwampGeneration/SW_Shaman/ShamanAction";
            public const string ShamanBuy = "Actors/NPC/SwampGeneration/SW_Shaman/ShamanAction";
            public const string RuneBought = "SFX/Forest_location/Shaman/Shaman_buy";
            
            public const string Alchemist = "SFX/Forest_location/Alchemist/Alchemist_loop";
            public const string AlchemistSeen = "Actors/NPC/SwampGeneration/SW_Alchemist/AlchemistSeen";
            public const string AlchemistBuy = "Actors/NPC/SwampGeneration/SW_Alchemist/AlchemistAction";
            public const string PotionBought  = "SFX/Forest_location/Alchemist/Alchemist_buy";
        }

        /// <summary>
        /// Swamp hub keys: four NPCs, each with an Act voice and an Applyed effect under
        /// SFX/Swamp_Hub.
        /// </summary>
        public class SwampBase
        {
            public const string YagaAct = "Actors/NPC/SwampBase/BabaYaga/Act";
            public const string YagaApplyed = "SFX/Swamp_Hub/YagaApplyed";
            public const string KikimoraAct = "Actors/NPC/SwampBase/Kikimora/Act";
            public const string KikimoraApplyed = "SFX/Swamp_Hub/KikimoraApplyed";
            public const string MermaidAct = "Actors/NPC/SwampBase/Mermaid/Act";
            public const string MermaidApplyed = "SFX/Swamp_Hub/MermaidApplyed";
            public const string PolkanAct = "Actors/NPC/SwampBase/Polkan/Act";
            public const string PolkanApplyed = "SFX/Swamp_Hub/PolkanApplyed";
        }
        
        /// <summary>
        /// Wasteland location keys, laid out like Swamp: Forest_location effect strings and voice
        /// keys under WastelandGeneration.
        /// </summary>
        public class Wasteland
        {
            public const string Environment = "SFX/Ambience_Locations/Wasteland_loop";
            
            public const string Blacksmith = "SFX/Forest_location/Blacksmith/Blacksmith_loop";
            /// <summary>
            /// BlacksmithSeen and BlacksmithAct hold the same BlacksmithAction string.
            /// </summary>
            public const string BlacksmithSeen = "Actors/NPC/WastelandGeneration/WA_Blacksmith/BlacksmithAction";
            public const string BlacksmithAct = "Actors/NPC/WastelandGeneration/WA_Blacksmith/BlacksmithAction";
            public const string BlacksmithUpgrade = "SFX/Forest_location/Blacksmith/Blacksmith_upgrade";
            
            public const string Gunsmith = "SFX/Forest_location/Gunsmith/Gunsmith_loop";
            public const string GunsmithSeen = "Actors/NPC/WastelandGeneration/WA_Ultimater/UltimaterSeen";
            public const string GunsmithAct = "Actors/NPC/WastelandGeneration/WA_Ultimater/UltimaterAction";
            public const string GunsmithUltimateUpgraded = "SFX/Forest_location/Gunsmith/Gunsmith_buy";
            
            public const string Trader = "SFX/Forest_location/Trader/Trader_loop";
            public const string TraderSeen = "Actors/NPC/WastelandGeneration/WA_Trader/TraderSeen";
            public const string TraderBuy = "Actors/NPC/WastelandGeneration/WA_Trader/TraderAction";
            public const string ItemBought = "SFX/Forest_location/Trader/Trader_buy";
            
            public const string Shaman = "SFX/Forest_location/Shaman/Shaman_loop";
            public const string ShamanSeen = "Actors/NPC/WastelandGeneration/WA_Shaman/ShamanSeen";
            public const string ShamanBuy = "Actors/NPC/WastelandGeneration/WA_Shaman/ShamanAction";
            public const string RuneBought = "SFX/Forest_location/Shaman/Shaman_buy";
            
            public const string Alchemist = "SFX/Forest_location/Alchemist/Alchemist_loop";
            public const string AlchemistSeen = "Actors/NPC/WastelandGeneration/WA_Alchemist/AlchemistSeen";
            public const string AlchemistBuy = "Actors/NPC/WastelandGeneration/WA_Alchemist/AlchemistAction";
            public const string PotionBought  = "SFX/Forest_location/Alchemist/Alchemist_buy";

        }

        /// <summary>
        /// Wasteland hub keys: three NPCs with Act and Applyed pairs, plus GorunichIn, GorunichOut
        /// and GorunichHungry voice lines.
        /// </summary>
        public class WastelandBase
        {
            /// <summary>
            /// Environment points to a Cave_loop key.
            /// </summary>
            public const string Environment = "SFX/Ambience_Locations/Cave_loop";
            public const string ViyAct = "Actors/NPC/WastelandBase/Viy/Act";
            public const string ViyApplyed = "SFX/Wasteland_Hub/ViyApplyed";
            public const string FirebirdAct = "Actors/NPC/WastelandBase/Firebird/Act";
            public const string FirebirdApplyed = "SFX/Wasteland_Hub/FirebirdApplyed";
            public const string TugarinAct = "Actors/NPC/WastelandBase/Tugarin/Act";
            public const string TugarinApplyed = "SFX/Wasteland_Hub/TugarinApplyed";

            public const string GorunichIn = "Actors/NPC/WastelandBase/Gorynich/ActIn";
            public const string GorunichOut = "Actors/NPC/WastelandBase/Gorynich/ActOut";
            public const string GorunichHungry = "Actors/NPC/WastelandBase/Gorynich/Hungry";
        }

        /// <summary>
        /// Castle keys have no Seen voices and use their own Castle_location effect strings. The
        /// castle also adds Reroll.
        /// </summary>
        public class Castle
        {
            public const string Environment = "SFX/Ambience_Locations/Castle_loop";

            public const string Blacksmith = "SFX/Castle_location/Blacksmith/Blacksmith_loop";
            /// <summary>
            /// BlacksmithAct holds the same string as AlchemistBuy, under the CA_Alchemist folder.
            /// </summary>
            public const string BlacksmithAct = "Actors/NPC/CastleGeneration/CA_Alchemist/AlchemistAction";
            public const string BlacksmithUpgrade = "SFX/Castle_location/Blacksmith/Blacksmith_upgrade";

            public const string Gunsmith = "SFX/Castle_Location/Gunsmith/Gunsmith_loop";
            public const string GunsmithAct = "Actors/NPC/CastleGeneration/CA_Ultimater/UltimaterAction";
            public const string GunsmithUltimateUpgraded = "SFX/Castle_location/Gunsmith/Gunsmith_buy";

            public const string Trader = "SFX/Castle_location/Trader/Trader_loop";
            public const string TraderBuy = "Actors/NPC/CastleGeneration/CA_Trader/TraderAction";
            public const string ItemBought = "SFX/Castle_location/Trader/Trader_buy";

            public const string Shaman = "SFX/Castle_location/Shaman/Shaman_loop";
            public const string ShamanBuy = "Actors/NPC/CastleGeneration/CA_Shaman/ShamanAction";
            public const string RuneBought = "SFX/Castle_location/Shaman/Shaman_buy";
            /// <summary>
            /// Reroll sits directly under Castle_location rather than in a merchant folder.
            /// </summary>
            public const string Reroll = "SFX/Castle_location/RerollBlessing";

            public const string Alchemist = "SFX/Castle_location/Alchemist/Alchemist_loop";
            public const string AlchemistBuy = "Actors/NPC/CastleGeneration/CA_Alchemist/AlchemistAction";
            public const string PotionBought = "SFX/Castle_location/Alchemist/Alchemist_buy";

        }
    }

    /// <summary>
    /// Video clip keys in Rus and Eng pairs. The Rus path is under VideoClips/rus and the Eng path
    /// under VideoClips/eng, with the same clip name.
    /// </summary>
    public class Video
    {
        /// <summary>
        /// Intro, first save slot, second save slot and first cat clip pairs.
        /// </summary>
        public const string IntroRus = "VideoClips/rus/Intro";
        public const string IntroEng = "VideoClips/eng/Intro";
        public const string FirstSlotRus = "VideoClips/rus/FirstSlot";
        public const string FirstSlotEng = "VideoClips/eng/FirstSlot";
        /// <summary>
        /// Both second slot keys end in SecondSlotRus; only the language folder differs.
        /// </summary>
        public const string SecondSlotRus = "VideoClips/rus/SecondSlotRus";
        public const string SecondSlotEng = "VideoClips/eng/SecondSlotRus";
        public const string CatFirstVideoRus = "VideoClips/rus/CatFirstVideo";
        public const string CatFirstVideoEng = "VideoClips/eng/CatFirstVideo";


        public const string DieBySwordRus = "VideoClips/rus/DieBySword";
        public const string DieBySwordEng = "VideoClips/eng/DieBySword";

        /// <summary>
        /// Ending clip pairs follow the same Rus and Eng scheme, each named after its ending.
        /// </summary>
        public const string FinalTreeDieBySwordRus = "VideoClips/rus/FinalTreeDieBySword";
        public const string FinalTreeDieBySwordEng = "VideoClips/eng/FinalTreeDieBySword";
        public const string FinalTreeDieByGodsRus = "VideoClips/rus/FinalTreeDieByGods";
        public const string FinalTreeDieByGodsEng = "VideoClips/eng/FinalTreeDieByGods";

        public const string FinalCatNewMasterRus = "VideoClips/rus/FinalCatNewMaster";
        public const string FinalCatNewMasterEng = "VideoClips/eng/FinalCatNewMaster";
        public const string FinalCatDieByPowsRus = "VideoClips/rus/FinalCatDieByPows";
        public const string FinalCatDieByPowsEng = "VideoClips/eng/FinalCatDieByPows";

        public const string FinalTrueEndRus = "VideoClips/rus/FinalTrueEnd";
        public const string FinalTrueEndEng = "VideoClips/eng/FinalTrueEnd";

        public const string FinalReturnHomeRus = "VideoClips/rus/FinalReturnHome";
        public const string FinalReturnHomeEng = "VideoClips/eng/FinalReturnHome";

        /// <summary>
        /// YagaClip sits directly under VideoClips, with no language folder and no pair.
        /// </summary>
        public const string YagaClip = "VideoClips/YagaClip";
    }

    /// <summary>
    /// Test keys for looping and one-shot sounds in 2D and 3D.
    /// </summary>
    public class Test
    {
        public const string Loop2D = "Test/test_loop_2d";
        public const string Loop3D = "Test/test_loop_3d";
        public const string OneShot2D = "Test/test_oneshot_2d";
        public const string OneShot3D = "Test/test_oneshot_3d";
    }
}
