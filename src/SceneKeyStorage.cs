/*
 * Scene names as constants, plus an array that lists a subset of them. A constant must match its
 * scene's name exactly.
 */
using UnityEngine;

public sealed class SceneKeyStorage
{
	/// <summary>
	/// Lists 16 of the 21 location constants and leaves out GreenForestGeneration, GreenForest,
	/// Graveland, MysteriousSwamp and TestRoom, as well as Common, StartGame, MainMenu and
	/// Laboratory. The constants can be used here before they are declared because const values are
	/// fixed at compile time. The array is public, static and writable, so any caller can replace
	/// its entries. A new scene constant is not included until it is added here too.
	/// </summary>
	public static string[] Scenes =
	{
		SwampGeneration,
		SwampEliteLocation,
		SwampBossLocation,
		ForestBossLocation,
		WastelandBossLocation,
		ForestGeneration,
		ForestEliteLocation,
		ForestBase,
		SwampBase,
		CastleGeneration,
		CastleBossLocation,
		WastelandGeneration,
		WastelandEliteLocation,
		WastelandBase,
		CastleEliteLocation,
		BeachLocation
	};
	
    public const string Common = "Common";
    public const string StartGame = "StartGame";
    public const string MainMenu = "MainMenu";
    public const string Laboratory = "Laboratory";

    public const string SwampGeneration = "SwampGeneration";
    public const string SwampEliteLocation = "SwampEliteLocation";
    public const string GreenForestGeneration = "GreenForestGeneration";
    public const string GreenForest = "GreenForest";
    public const string Graveland = "Graveland";
    public const string MysteriousSwamp = "MysteriousSwamp";
    public const string SwampBossLocation = "SwampBossLocation";
    public const string ForestBossLocation = "ForestBossLocation";
    public const string WastelandBossLocation = "WastelandBossLocation";
    public const string ForestGeneration = "ForestGeneration";
    public const string ForestEliteLocation = "ForestEliteLocation";
    public const string ForestBase = "ForestBase";
    public const string SwampBase = "SwampBase";
    public const string CastleGeneration = "CastleGeneration";
    public const string CastleBossLocation = "CastleBossLocation";
    public const string CastleEliteLocation = "CastleEliteLocation";
    public const string TestRoom = "TestRoom";
    public const string BeachLocation = "BeachLocation";
    public const string WastelandGeneration = "WastelandGeneration";
    public const string WastelandEliteLocation = "WastelandEliteLocation";
    public const string WastelandBase = "WastelandBase";
}
